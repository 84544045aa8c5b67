/*
 * Flat data holder for one related-party transaction row: party and counterparty identity and PAN,
 * relation and transaction type, balances, loan terms, approval details, reporting and upload
 * dates, status flags and period figures. It is the fullest of the related-party shapes in these
 * models, and RelatedPartyUploadRequest carries a list of it.
 */
using System;

namespace iDEAL_LODR.Models
{
    public class RelatedParty
    {
        public int SR_NO { get; set; }
        public string PARTY_ENTITY_CODE { get; set; }
        public string NAME_OF_PARTY { get; set; }
        public string PARTY_PAN { get; set; }
        public string COUNTERPARTY_ENTITY_CODE { get; set; }
        public string NAME_OF_COUNTERPARTY { get; set; }
        public string COUNTERPARTY_PAN { get; set; }
        public string RELATION_OF_COUNTERPARTY { get; set; }
        public string TYPE_OF_RELATED_PARTY_TRANSACTION { get; set; }
        public string DETAIL_OF_RELATED_PARTY_TRANSACTION { get; set; }
        public string REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE { get; set; }
        /// <summary>
        /// Balances and amounts are double, so sums of fractional values can carry small binary
        /// rounding errors.
        /// </summary>
        public double OPENING_BAL { get; set; }
        public double CLOSING_BAL { get; set; }
        public string NATURE_OF_INDEBTNESS { get; set; }
        public string DETAILS_OF_OTHER_DEBTNESS { get; set; }
        public string COST { get; set; }
        public string TENURE { get; set; }
        public string DETAILS_OF_LOANS { get; set; }
        public string NATURE { get; set; }
        /// <summary>
        /// Rate, cost and tenure fields are free text, so nothing here checks that they are
        /// numbers.
        /// </summary>
        public string INTREST_RATE { get; set; }
        public string TENURE_LOANS { get; set; }
        public string SECURED_OR_UNSECURED { get; set; }
        public string PURPOSE_OF_FUND_UTILISATION { get; set; }
        public string NOTES { get; set; }
        public string APPROVAL_TYPE { get; set; }
        public string APPROVAL_BY { get; set; }
        public string NATURE_OF_TRANSACTION { get; set; }
        public string BREIF_PARTICULAR_OF_TRANSACTION { get; set; }
        public string BASIC_OF_ALP { get; set; }
        public string APPROVAL_ID { get; set; }
        /// <summary>
        /// Non-nullable DateTime fields read as DateTime.MinValue when unset.
        /// </summary>
        public DateTime APPROVAL_VALID_TILL { get; set; }
        public string REIMBURSEMENT { get; set; }
        public string ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME { get; set; }
        public DateTime REPORTING_DATE { get; set; }
        /// <summary>
        /// Text, unlike REPORTING_DATE and the other dates in this class.
        /// </summary>
        public string UPLOAD_DATE { get; set; }
        /// <summary>
        /// RECORD_STATUS and ISEDITABLE are plain ints, and PAR_CHILD_STATUS further down is a
        /// double, so no range of values is enforced by the type.
        /// </summary>
        public int RECORD_STATUS { get; set; }
        public double RIL_ACM_APPROVAL { get; set; }
        public double VALUE_OF_RELATED_PARTY_TRANSACTION { get; set; }
        public double VALUE_OF_TRANSACTION { get; set; }
        public string REASON_FOR_REJECTION { get; set; }
        public int ISEDITABLE { get; set; }
        public string USER_ID { get; set; }
        public int UNICODE { get; set; }
        public double YTD { get; set; }
        public double H1 { get; set; }
        public double PAR_CHILD_STATUS { get; set; }
        public DateTime TRANSACTION_DATE { get; set; }
        public string SEGMENT_OF_COMPANY1 { get; set; }
        public DateTime APPROVAL_DATE { get; set; } 
        public string JUSTIFICATION_FOR_ALP { get; set; }
    }
}
