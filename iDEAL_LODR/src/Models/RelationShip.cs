/*
 * One relationship master row with an integer active flag, update date as text, a status string
 * and a description.
 */
namespace iDEAL_LODR.Models
{
    public class Relationship
    {
        public int SR_NO { get; set; }
        public string RELATIONSHIP { get; set; }
        public int ISACTIVE { get; set; }
        public string UPDATED_DATE { get; set; }
        public string Status { get; set; }
        public string DESCRIPTION { get; set; }
    }
}
