/*
 * One reporting head row with an integer active flag, update date as text and a status string.
 */
namespace iDEAL_LODR.Models
{
    public class HalfYearReport
    {
        public int SR_NO { get; set; }
        public string REPORTING_HEAD { get; set; }
        public int ISACTIVE { get; set; }
        public string UPDATED_DATE { get; set; }
        public string Status { get; set; }
    }
}
