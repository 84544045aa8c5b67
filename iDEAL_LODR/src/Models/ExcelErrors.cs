/*
 * One spreadsheet error: its row and column, the cell value and the message.
 */
namespace iDEAL_LODR.Models
{
    public class ExcelErrors
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public string Value { get; set; }
        public string Error { get; set; }
    }
}
