/*
 * Dashboard query filter holding entity and counterparty code arrays, dates as strings and a
 * FetchAll switch.
 */
namespace iDEAL_LODR.Models
{
    public class DashboardFilterRequest
    {
        public string[] EntityCode { get; set; }
        public string[] CounterPartyCode { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public bool FetchAll { get; set; }
    }
}
