/*
 * A field-only record with an address, a DateTime window and a default flag.
 */
using System;

namespace brasaren
{
	public class tblwebsiteaddress
	{
		public string mainaddress;
		public DateTime starttime;
		public DateTime endtime;
		public bool settodefault;
	}
}
