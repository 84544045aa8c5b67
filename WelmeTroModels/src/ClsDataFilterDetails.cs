/*
 * Carries a data filter's ReturnId, which is -1 when none applies, and its two option labels.
 */
namespace WelmeTro.Models
{
	public class ClsDataFilterDetails
	{
		public int ReturnId { get; set; }

		public string Option1Label { get; set; }

		public string Option2Label { get; set; }

	}
}
