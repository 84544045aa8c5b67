/*
 * Plain data holder for a validation result: error and warning flags plus a report file name.
 */
namespace WelmeTro.Models
{
    public class ClsAPIValidationReturnStatus
    {
        public bool IsHasError { get; set; }
        public bool IsHasWarning { get; set; }
        public string StrErrorFileName { get; set; }
    }
}
