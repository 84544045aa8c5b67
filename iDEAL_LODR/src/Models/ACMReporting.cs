namespace iDEAL_LODR.Models
{
    /// <summary>
    /// ACM reporting master row, with active flag and display status.
    /// </summary>
    public class ACMReporting
    {
        public int SR_NO { get; set; }
        public string DESCRIPTION { get; set; }
        public int ISACTIVE { get; set; }
        public string UPDATED_DATE { get; set; }
        public string Status { get; set; }
    }
}
