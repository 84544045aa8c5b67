namespace iDEAL_LODR.Models
{
    /// <summary>
    /// Other transaction master row: what is to be considered and what is not.
    /// </summary>
    public class ToBeConsideredMaster
    {
        public int SR_NO { get; set; }
        public string CONSIDER { get; set; }
        public string NOT_CONSIDER { get; set; }
        public int ISACTIVE { get; set; }
        public string STATUS { get; set; }
    }
}
