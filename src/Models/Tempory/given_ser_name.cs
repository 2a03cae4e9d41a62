/*
 * Holds an author's given name and surname as two settable strings.
 */
namespace WindowsFormsApp1.Models.Tempory
{
	public class given_ser_name
	{
		public string givenName { get; set; }
		public string surName { get; set; }
	}
}
