/*
 * Data holder for one subsidiary's general details: exchange codes, financial year and reporting
 * period bounds, rounding level, several yes/no answers and a free-text reason next to
 * IS_COMPLY_WITH_PROVISION.
 */
using System;

namespace iDEAL_LODR.Models
{
    public class GeneralDetails
    {
        public string SUBSIDIARY_ID { get; set; }
        public string NAME_OF_PARTY { get; set; }

        public string BSE_CODE {  get; set; }
        public string NSE_SYMBOL { get; set; }
        public string MSE_SYMBOL { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so an unset value reads as DateTime.MinValue,
        /// not null.
        /// </summary>
        public DateTime FINANCIAL_YEAR_START { get; set; }
        public DateTime FINANCIAL_YEAR_END { get; set; }
        public string REPORTING_PERIOD { get; set; }
        public DateTime REPORTING_PERIOD_START { get; set; }
        public DateTime REPORTING_PERIOD_END { get; set; }
        public string LEVEL_OF_ROUNDING { get; set; }
        public bool IS_RELATED_PARTY { get; set; }
        public bool IS_RELATED_PARTY_TRANSACTION { get; set; }
        public string FIXED_DEPOSIT { get; set; }
        public string ADDITIONAL_INTEREST { get; set; }
        public bool IS_HIGH_VALUE_DEBT { get; set; }
        public bool IS_COMPLY_WITH_PROVISION { get; set; }
        public string REASON_FOR_NOT_COMPLY { get; set; }
        public bool IS_UPLOADED_COMP { get; set; }
        public DateTime LATEST_UPDATED_DATE { get; set; }
        public string WEBSITE_LINK { get; set; }
    }
}
