namespace WelmeTro.Models
{
    /// <summary>
    /// One selectable form in a list, with a check flag for the user's choice.
    /// </summary>
    public class ClsFormListModel
    {
        //Form Id
        public int IntFormId { get; set; }

        //Form Name
        public string StrFormName { get; set; }

        //Flag
        public bool IsChecked { get; set; }
    }
}
