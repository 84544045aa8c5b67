// Stand-in for the two EPPlus 5 members the web app calls, on the EPPlus 4.5.3.3 that is served:
// ExcelPackage.LicenseContext (EPPlus 4 has no licence setting, so it is only kept) and
// ExcelWorksheet.Columns.AutoFit(), which hands on to EPPlus 4's AutoFitColumns.
namespace OfficeOpenXml
{
    public enum LicenseContext
    {
        Commercial,
        NonCommercial
    }

    public class ExcelWorksheetColumns
    {
        private readonly ExcelWorksheet _worksheet;

        internal ExcelWorksheetColumns(ExcelWorksheet worksheet) => _worksheet = worksheet;

        /// <summary>Fits the width of every used column to its contents.</summary>
        public void AutoFit()
        {
            if (_worksheet.Dimension != null)
            {
                _worksheet.Cells[_worksheet.Dimension.Address].AutoFitColumns();
            }
        }
    }

    public static class EPPlus5Members
    {
        private static LicenseContext? _licenseContext;

        extension(ExcelPackage)
        {
            public static LicenseContext? LicenseContext
            {
                get => _licenseContext;
                set => _licenseContext = value;
            }
        }

        extension(ExcelWorksheet worksheet)
        {
            public ExcelWorksheetColumns Columns => new ExcelWorksheetColumns(worksheet);
        }
    }
}
