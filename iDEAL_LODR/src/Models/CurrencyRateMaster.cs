/*
 * Data holder for one currency's rates over a period, with opening, closing and average rates as
 * doubles and the year and update date as text.
 */
using System;

namespace iDEAL_LODR.Models
{
    public class CurrencyRateMaster
    {
        public int SR_NO { get; set; }
        public string CURRENCY_CODE { get; set; }
        public string CURRENCY_NAME { get; set; }
        public string ACCOUNTING_YEAR_END_PERIOD { get; set; }
        public string PERIOD { get; set; }
        public double AVERAGE_RATE { get; set; }
        public double CLOSING_RATE { get; set; }
        public double OPENING_RATE { get; set; }
        public string YEAR { get; set; }
        public int ISACTIVE { get; set; }
        public string UPDATED_DATE { get; set; }
        public string STATUS { get; set; }
        /// <summary>
        /// Nullable, so either end of the date range can stay unset.
        /// </summary>
        public DateTime? FROMDATE { get; set; }
        public DateTime? TODATE { get; set; }

    }
}
