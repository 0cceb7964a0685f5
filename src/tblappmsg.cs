/*
 * A field-only record for a message with text, a question flag and URL or action strings.
 */
namespace brasaren
{
	public class tblappmsg
	{
     public long id;
     public string title;
     public bool isquestion;
     public string urladdress;
     public string message;
     public string okactionurl;
     public string cancelaction;
	}
}
