namespace iDEAL_LODR.Models
{
    /// <summary>
    /// One ACM data row: the two companies, their relationships and turnovers, and the projected
    /// and estimated amounts of the transaction.
    /// </summary>
    public class ACMData
    {
        public int SR_NO { get; set; }
        public string COMPANY_1_NAME { get; set; }
        public string ENTITY_CODE_1 { get; set; }
        public string COMPANY_2_NAME { get; set; }
        public string ENTITY_CODE_2 { get; set; }
        public string RELATIONSHIP_COMPANY1_SOLLERA { get; set; }
        public string RELATIONSHIP_COMPANY2_SOLLERA { get; set; }
        public decimal TURNOVER_COMPANY1 { get; set; }
        public decimal TURNOVER_COMPANY2 { get; set; }
        public decimal LOWER_TURNOVER_COMP_1 { get; set; }
        public string NATURE_OF_TRANSACTION { get; set; }
        public string BASIS_OF_ALP { get; set; }
        public string CURRENCY { get; set; }
        public decimal PROJECTED_AMOUNT { get; set; }
        public decimal ESTIMATED_AMOUNT { get; set; }
        public string ASSET_LIABILITY_INCOME_EXPENSE { get; set; }
    }

    /// <summary>
    /// An ACM data row with its amounts in INR, aggregates and the approval threshold.
    /// </summary>
    public class ACMApprovalData : ACMData
    {
        public decimal PROJECTED_ACT_AMT_INR { get; set; }
        public decimal ESTIMATED_ACT_AMT_INR { get; set; }
        public decimal CURRENCY_RATE { get; set; }
        public decimal AGGREGATED_PROJECTED_AMOUNT { get; set; }
        public decimal AGGREGATED_ESTIMATED_AMOUNT { get; set; }
        public decimal TURNOVER_ENTITY_1 { get; set; }
        public decimal TURNOVER_ENTITY_2 { get; set; }
        public decimal THRESHOLD_SOLLERA_APPROVAL { get; set; }
        public string WHETH_SOLLERA_APROV_APPLICABLE { get; set; }
    }
}
