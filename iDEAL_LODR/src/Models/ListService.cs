/*
 * Data holders for related-party reporting. RelatedPartyUploadRequest wraps RelatedParty rows with
 * a date range. AcmReportFinal is the only class in this file with key and column attributes.
 * RelatedPartyFinal and DataPreparation repeat the RelatedParty fields to different extents, the
 * three SUBRELATION classes pair an RP_TYPE and reporting head with no amounts, opening and
 * closing amounts, or a transaction value, and FrequencyOption holds a choice with its date range
 * as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace iDEAL_LODR.Models
{
    /// <summary>
    /// Pairs the uploaded rows with the period they belong to; the dates are non-nullable and read
    /// as DateTime.MinValue if left unset.
    /// </summary>
    public class RelatedPartyUploadRequest
    {
        public List<RelatedParty> RelatedPartyList { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class AcmReportFinal 
    {
        /// <summary>
        /// The key column, a long here while SR_NO is an int in the other classes of this file.
        /// </summary>
        [Key]
        [Column("SR_NO")]
        public long SR_NO { get; set; }

        /// <summary>
        /// The string? marks on these text columns allow null; outside a nullable-enabled context
        /// they only raise a compiler warning.
        /// </summary>
        [Column("FIRST_PARTY")]
        public string? FIRST_PARTY { get; set; }

        [Column("FIRST_PARTY_CODE")]
        public string? FIRST_PARTY_CODE { get; set; }

        [Column("SECOND_PARTY")]
        public string? SECOND_PARTY { get; set; }

        [Column("SECOND_PARTY_CODE")]
        public string? SECOND_PARTY_CODE { get; set; }
        [Column("RELATIONSHIP")]
        public string? RELATIONSHIP { get; set; }

        [Column("NATURE_OF_TRANS")]
        public string? NATURE_OF_TRANS { get; set; }

        [Column("ASSET_LIABILITY_INCM_EXPNS")]
        public string? ASSET_LIABILITY_INCM_EXPNS { get; set; }

        [Column("BASIS_ARMS_LENGTH_PRICE")]
        public string? BASIS_ARMS_LENGTH_PRICE { get; set; }

        [Column("APPROVAL_TYPE")]
        public string? APPROVAL_TYPE { get; set; }


        /// <summary>
        /// Not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        [Column("LATEST_APPROVAL_DATE")]
        public DateTime LATEST_APPROVAL_DATE { get; set; }

        /// <summary>
        /// Amounts mix types: this total and the first-quarter actuals are double, the later period
        /// actuals are decimal, so arithmetic across them needs an explicit conversion.
        /// </summary>
        [Column("TOTAL_APPR_AMT")]
        public double TOTAL_APPR_AMT { get; set; }

        /// <summary>
        /// Unlike the numeric period columns around it, this actuals column is text.
        /// </summary>
        [Column("ACTULS_BOOKS_OF_COMP1")]
        public string? ACTULS_BOOKS_OF_COMP1 { get; set; }

        [Column("ACTULS_APR_TO_JUN_Q1")]
        public double ACTULS_APR_TO_JUN_Q1 { get; set; }

        [Column("ACTULS_IN_JUL_SEP_Q2")]
        public decimal ACTULS_IN_JUL_SEP_Q2 { get; set; }

        [Column("ACTULS_APR_SEP_YTD_Q2_H1")]
        public decimal ACTULS_APR_SEP_YTD_Q2_H1 { get; set; }

        [Column("ACTULS_IN_OCT_DEC_Q3")]
        public decimal ACTULS_IN_OCT_DEC_Q3 { get; set; }

        [Column("ACTULS_APR_DEC_YTD_Q3")]
        public decimal ACTULS_APR_DEC_YTD_Q3 { get; set; }

        [Column("ACTULS_JAN_MAR_Q4")]
        public decimal ACTULS_JAN_MAR_Q4 { get; set; }

        [Column("ACTULS_OCT_MAR_H2")]
        public decimal ACTULS_OCT_MAR_H2 { get; set; }

        [Column("ACTULS_IN_APR_MAR_FY")]
        public decimal ACTULS_IN_APR_MAR_FY { get; set; }

        [Column("REPORTING_DATE")]
        public DateTime REPORTING_DATE { get; set; }

        [Column("UPLOAD_DATE")]
        public DateTime UPLOAD_DATE { get; set; }

        /// <summary>
        /// YTD and H1 are the only properties in this class without a Column attribute.
        /// </summary>
        public double YTD { get; set; }
        public double H1 { get; set; }
    }

    /// <summary>
    /// Keeps the party, counterparty, balance and loan fields of RelatedParty but none of its
    /// approval, rejection or record status fields.
    /// </summary>
    public class RelatedPartyFinal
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
        public double OPENING_BAL { get; set; }
        public double CLOSING_BAL { get; set; }
        public string NATURE_OF_INDEBTNESS { get; set; }
        public string DETAILS_OF_OTHER_DEBTNESS { get; set; }
        public string COST { get; set; }
        public string TENURE { get; set; }
        public string DETAILS_OF_LOANS { get; set; }
        public string NATURE { get; set; }
        public string INTREST_RATE { get; set; }
        public string TENURE_LOANS { get; set; }
        public string SECURED_OR_UNSECURED { get; set; }
        public string PURPOSE_OF_FUND_UTILISATION { get; set; }
        public string NOTES { get; set; }
        public double VALUE_OF_RELATED_PARTY_TRANSACTION { get; set; }
        public double VALUE_OF_TRANSACTION { get; set; }
        public DateTime REPORTING_DATE { get; set; }
        /// <summary>
        /// DateTime here, while RelatedParty and DataPreparation hold UPLOAD_DATE as a string, so
        /// copying between them needs a parse or format step.
        /// </summary>
        public DateTime UPLOAD_DATE { get; set; }
        public int ISEDITABLE { get; set; }
        public string USER_ID { get; set; }
        public int UNICODE { get; set; }
        public double YTD { get; set; }
        public double H1 { get; set; }
    }

    /// <summary>
    /// Tracks RelatedParty closely: ACM_APPROVAL stands where RelatedParty has RIL_ACM_APPROVAL,
    /// PAR_CHILD_STATUS, APPROVAL_DATE and JUSTIFICATION_FOR_ALP are absent, and UPDATED_BY plus
    /// the three approval fields at the end are added.
    /// </summary>
    public class DataPreparation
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
        public double OPENING_BAL { get; set; }
        public double CLOSING_BAL { get; set; }
        public string NATURE_OF_INDEBTNESS { get; set; }
        public string DETAILS_OF_OTHER_DEBTNESS { get; set; }
        public string COST { get; set; }
        public string TENURE { get; set; }
        public string DETAILS_OF_LOANS { get; set; }
        public string NATURE { get; set; }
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
        public DateTime APPROVAL_VALID_TILL { get; set; }
        public string REIMBURSEMENT { get; set; }
        public string ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME { get; set; }
        public DateTime REPORTING_DATE { get; set; }
        public string UPLOAD_DATE { get; set; }
        public int RECORD_STATUS { get; set; }
        public double ACM_APPROVAL { get; set; }
        public double VALUE_OF_RELATED_PARTY_TRANSACTION { get; set; }
        public double VALUE_OF_TRANSACTION { get; set; }
        public string REASON_FOR_REJECTION { get; set; }
        public int ISEDITABLE { get; set; }
        public string USER_ID { get; set; }
        public int UNICODE { get; set; }
        public double YTD { get; set; }
        public double H1 { get; set; }
        public DateTime TRANSACTION_DATE { get; set; }
        public string SEGMENT_OF_COMPANY1 { get; set; }
        public string UPDATED_BY { get; set; }

        /// <summary>
        /// An int rather than a bool, so it can carry more than two states.
        /// </summary>
        public int APPROVED_DATA { get; set; }
        public string APPROVED_BY { get; set; }

        public DateTime APPROVEDDATETIME { get; set; }
    }
    /// <summary>
    /// Pairs an RP_TYPE with a reporting head and carries no amounts.
    /// </summary>
    public class SUBRELATION
    {
        public string RP_TYPE { get; set; }
        public string REPORTING_HEAD { get; set; }
    }

    /// <summary>
    /// Decimal opening and closing amounts for one RP_TYPE and reporting head.
    /// </summary>
    public class SUBRELATIONOPNCLS
    {
        public string RP_TYPE { get; set; }
        public string REPORTING_HEAD { get; set; }
        public decimal OPENING { get; set; }
        public decimal CLOSING { get; set; }
    }
    /// <summary>
    /// One decimal transaction value for an RP_TYPE and reporting head.
    /// </summary>
    public class SUBRELATIONTRANSACTION
    {
        public string RP_TYPE { get; set; }
        public string REPORTING_HEAD { get; set; }
        public decimal VALUE_OF_TRANSACTION { get; set; }
    }
    /// <summary>
    /// The dates are strings, so they keep whatever text form they were set with and are not
    /// checked as dates here.
    /// </summary>
    public class FrequencyOption
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
