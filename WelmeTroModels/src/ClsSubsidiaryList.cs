/*
 * Plain data holder for one subsidiary entry: code, name, requested selections and active flag.
 */
namespace WelmeTro.Models
{
    public class ClsSubsidiaryList
    {
        public string EntityCode { get; set; }
        public string EntityName { get; set; }
        public string[] RequestedSelected { get; set; }
        public bool Active { get; set; }
        public string SelectedEntityCode { get; set; }
    }
}
