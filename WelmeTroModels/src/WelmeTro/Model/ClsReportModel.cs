/*
 * Declares an empty internal class with no members.
 */
namespace WelmeTro.Model
{
    class clsReportModel
    {
       
    }
}
