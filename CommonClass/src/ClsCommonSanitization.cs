/*
 * Checks and cleans user-supplied strings: spreadsheet file names, text to be shown as HTML,
 * PAN-style codes, general input limited by character class, and dates in a few fixed formats. The
 * methods are static and independent, except that approval values are HTML-encoded before they are
 * split into two parts.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web;

namespace CommonClass
{
    public class ClsCommonSanitization
    {
        /// <summary>
        /// Compared case-insensitively, so ".XLSX" passes as well as ".xlsx".
        /// </summary>
        private static readonly HashSet<string> AllowedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".xls", ".xlsx" };

        /// <summary>
        /// A name with more than one dot is rejected before its extension is read, so "a.b.xlsx"
        /// fails while "report.xlsx" passes. A name with no dot has an empty extension and fails.
        /// </summary>
        public static bool IsValidFileExtension(string fileName)
        {
            // Check for double extensions
            if (fileName.Count(c => c == '.') > 1)
            {
                return false;
            }
            string extension = Path.GetExtension(fileName);
            return AllowedExtensions.Contains(extension);
        }

        public static string SanitizeAndEncode(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }
            // Brackets are turned into entities before HtmlEncode runs, so they come out
            // double-encoded. For example, "<" becomes "&amp;lt;".
            input = input.Replace("<", "&lt;").Replace(">", "&gt;");

            return HttpUtility.HtmlEncode(input);
        }
        public static (string actionGetApprovals, string apifile) ProcessAndSplitApprovals(object colValue)
        {
            var approvalResult = SanitizeAndEncode(Convert.ToString(colValue));
            if (!string.IsNullOrEmpty(approvalResult))
            {
                // Splits at the first hyphen only. "Approve-file-v2" gives ("Approve", "file-v2"),
                // and text with no hyphen gives the whole text and an empty second part.
                // HtmlEncode leaves hyphens unchanged, so they survive the encoding.
                var splitVal = approvalResult.Split('-', 2);
                string actionGetApprovals = splitVal.Length > 0 ? splitVal[0] : string.Empty;
                string apifile = splitVal.Length > 1 ? splitVal[1] : string.Empty;
                return (actionGetApprovals, apifile);
            }
            return (string.Empty, string.Empty);
        }
        //Validate PAN of vendor
        public static bool ValidatePAN(string panNumber)
        {
            // Null input throws here. The + in the pattern requires at least one character, so an
            // all-space string, trimmed to empty, fails.
            panNumber = panNumber.Trim();
            var r = new Regex(
            pattern: @"^[\sA-Za-z0-9-]+$");

            return r.IsMatch(panNumber);
        }
        //Method to Validate Input 
        public static bool ValidateInput(string input, bool allowAlpha = false, bool allowNumeric = false, bool allowDecimal = false, bool allowalphaNumeric = false)
        {
            input = input.Trim();
            var pattern = @"^[\sA-Za-z0-9().&-]*$";
            // Branches are tried in order. With allowNumeric and allowDecimal set, the digits-only
            // pattern wins. With allowAlpha and allowNumeric set, control falls through to the
            // decimal test. Every pattern uses *, so empty or all-space input passes.
            if (allowNumeric && !allowAlpha)
            {
                pattern = @"^[\s0-9]*$";
            }
            else if (allowAlpha && !allowNumeric)
            {
                pattern = @"^[\sA-Za-z()-]*$";
            }
            else if (allowDecimal)
            {
                // Accepts digits with at most one dot, such as "12.5" or ".5". Spaces may appear
                // only among the digits before the dot, as in "1 2.5".
                pattern = @"^[\s0-9]*\.?[0-9]*$";
            }
            else if (allowalphaNumeric && !allowNumeric && !allowAlpha)
            {
                pattern = @"^[\sA-Za-z0-9().&\-\/\\]*$";
            }
            var r = new Regex(
            pattern: pattern);
            return r.IsMatch(input);
        }
        private static readonly string[] dateFormats = new[] { "dd/MM/yyyy", "d/M/yyyy h:mm:ss tt", "M/d/yyyy h:mm:ss tt" };
        /// <summary>
        /// Parses exactly in the invariant culture, either as a day-first date without time or as a
        /// day-first or month-first date with a 12-hour time and AM/PM marker. Null or empty input
        /// returns false.
        /// </summary>
        public static bool ValidateDate(string dateString)
        {
            return DateTime.TryParseExact(dateString, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var _);
        }
    }
}
