/*
 * Data holder for one entity in the subsidiary master: identity and PAN, type, country, currency,
 * year end, listing and segment, parent link, audit fields, lock window, turnover and net worth,
 * plus counterparty fields for rows that describe a relationship.
 */
using System;

namespace iDEAL_LODR.Models
{
    public class SubsidiaryMasterModel
    {
        public string ENTITY_CODE { get; set; }
        public string PAN_NO { get; set; }
        public string NAME_OF_THE_ENTITY { get; set; }
        public string RP_TYPE { get; set; }
        public string ENTITY_TYPE { get; set; }
        public string COUNTRY_OF_INCORPORATION { get; set; }
        public string REPORTING_CURRENCY { get; set; }
        public string ACCOUNTING_YEAR_END { get; set; }
        public string LISTED_ENTITY { get; set; }
        public string SEGMENT { get; set; }
        public string PARENT_ENTITY_CODE { get; set; }
        public string CREATED_BY { get; set; }
        /// <summary>
        /// Audit and reporting dates are nullable, so an unset date stays null instead of reading
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime? CREATION_DATE { get; set; }
        public string UPDATED_BY { get; set; }
        public DateTime? UPDATED_DATE { get; set; }
        public string SUB_LOGIN_ACCESS { get; set; }
        /// <summary>
        /// A bool here, while active flags in the other models are ints.
        /// </summary>
        public bool ISOPEN { get; set; }
        public DateTime? REPORTING_DATE { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Both ends of the lock window are nullable, so either one may be absent.
        /// </summary>
        public DateTime? LockOpenDate { get; set; }
        public DateTime? LockCloseDate { get; set; }
        /// <summary>
        /// Turnover, provisional turnover and net worth are doubles.
        /// </summary>
        public double TURNOVR { get; set; }
        public double TURN_OVER_PROVISINAL {  get; set; }
        public string PARENT_RELATIONSHIP {  get; set; }
        public string COUNTERPARTY_ENTITY_CODE { get; set; }
        public string NAME_OF_COUNTERPARTY { get; set; }
        public string DESCRIPTION { get; set; }
        public string COUNTERPARTY_ENTITY_PAN { get; set; }
        public double NETWORTH { get; set; }
        public int SR_NO { get; set; }
        public string COUNTERPARTY_TYPE { get; set; }
    }
}
