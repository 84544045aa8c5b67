/*
 * One description and value row with its code heading, subsidiary id, date and serial number.
 */
using System;

namespace iDEAL_LODR.Models
{
    public class GeneralInfo
    {
        public string DESCRIPTION { get; set; }
        public string VALUE { get; set; }
        public string CODE_HEADING { get; set; }
        public string SUBSIDARY_ID { get; set; }
        public DateTime RDATE { get; set; }
        public int SR_NO { get; set; }
    }
}
