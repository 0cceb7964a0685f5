/*
 * A field-only record holding a text description, a DateTime window and an active flag.
 */
using System;

namespace brasaren
{
	public class tbllottry
	{
		public long id;
		public string title;
		public string description;
		public DateTime starttime;
		public DateTime endtime;
		public string gift;
		public string banner;
		public bool isactive;
	}
}
