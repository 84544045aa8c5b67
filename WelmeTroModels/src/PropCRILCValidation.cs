/*
 * Holds one validation error's sheet, column, old and current values, key field and key value,
 * plus a JSON string, with no behaviour of its own.
 */
namespace WelmeTro.Models
{
	#region "Properties"
	public class PropCRILCValidation
	{
		private string _jsonString;

		public string PropPubErrorSheet { get; set; }
		public string PropPubErrorColumn { get; set; }
		public string PropPubOldErrorValue { get; set; }
		public string PropPubErrorValue { get; set; }
		public string PropPubKeyField { get; set; }
		public string PropPubKeyFieldValue { get; set; }
		public string jsonString { get { return _jsonString; } set { _jsonString = value; } }

	}
	#endregion
}
