namespace iDEAL_LODR.Models
{
    /// <summary>
    /// ACM exception (approval) master row: the pair of parties and whether the approval applies.
    /// </summary>
    public class ACMExceptionMaster
    {
        public int SR_NO { get; set; }
        public string PARTY_NAME { get; set; }
        public string PARTY_ENTITY_CODE { get; set; }
        public string COUNTERPARTY_NAME { get; set; }
        public string COUNTERPARTY_ENTITY_CODE { get; set; }
        public int RIL_APPROVAL { get; set; }
        public int ISACTIVE { get; set; }
        public string STATUS { get; set; }
    }
}
