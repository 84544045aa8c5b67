/*
 * Carries one row of the ACM exception report as plain settable properties with no behaviour. The
 * UPPER_SNAKE names reach JSON unchanged because Program.cs sets Newtonsoft's
 * DefaultContractResolver, so renaming a property changes what the page receives.
 */
namespace iDEAL_LODR.Models
{
    /// <summary>
    /// One ACM exception report row: a related party transaction with its approvals.
    /// </summary>
    public class ACMException
    {
        /// <summary>
        /// The two entity codes identify the pair of parties; the names and PANs beside them are
        /// separate columns and are not looked up from the codes.
        /// </summary>
        public string ENTITY_CODE_1 { get; set; }
        public string ENTITY_NAME { get; set; }
        public string PARTY_PAN { get; set; }
        public string ENTITY_CODE_2 { get; set; }
        public string COUNTERPARTY_NAME { get; set; }
        public string COUNTERPARTY_PAN { get; set; }
        public string RELATION_COUNTER_PARTY { get; set; }
        public string TYPE_OF_RELATED_PARTY_TRANS { get; set; }
        public string DETAIL_OF_RELATED_PARTY_TRANS { get; set; }
        /// <summary>
        /// Only the five amount columns are decimal; all other columns, approval and alert ones
        /// included, are strings and carry the source text as is.
        /// </summary>
        public decimal RPT_VAL_APPR_AUD_COMM { get; set; }
        public string REMARKS_APPR_AUD_COMMITY { get; set; }
        public decimal VALUE_TRANS_DUR_REP_PERIOD { get; set; }
        public string COMPANY1_RELA_WITH_SOLLERA { get; set; }
        public string COMPANY2_RELA_WITH_SOLLERA { get; set; }
        public string SEGMENT_COMPANY1 { get; set; }
        public string NATURE_TRANSACTION { get; set; }
        public string BRIEF_PARTICULAR_TRANS { get; set; }
        public string BASICS_ALP { get; set; }
        public string METHOD_USED_FOR_ALP { get; set; }
        public string APPROVAL_ACM_2 { get; set; }
        public decimal SOLLERA_ACM_APPROVAL { get; set; }
        public string REIMBURSEMENT { get; set; }
        public string ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME { get; set; }
        public decimal AGGREG_VALUE_TRAN_TWO_ENT { get; set; }
        public decimal THRESHOLD_SEEK_SOLLERA_APPR { get; set; }
        public string APPROVAL_OBTAINED_SOLLERA { get; set; }
        public string ALERT_COLUMN { get; set; }
    }
}
