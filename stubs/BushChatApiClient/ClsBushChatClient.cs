// Stand-in for the client of BushChat, the outside XBRL validation service (not to be had here).
// Instead of sending the zipped instance to the service, it checks it locally: the instance must
// be well-formed XML, every fact's contextRef and unitRef must name a context and a unit of the
// instance, and a fact with a unit must hold a number. Like the service, it leaves
// "<name>_BushChatOut.zip" beside the input "<name>_Instance.zip", holding XBRL.csv (one line per
// error), XBRL_SCHEMA.csv, FORMULA.csv and FORMULAout.csv (empty) and, when pretty HTMLs are asked
// for, PRETTY/XBRL.html.

using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace BushChatApiClient
{
    /// <summary>The service's answer to a validation request.</summary>
    public class ClsVIResponce
    {
        public bool IsSuccess { get; set; }

        public string requestId { get; set; }

        public int warningCount { get; set; }
    }

    public static class ClsBushChatClient
    {
        private static readonly XNamespace Xbrli = "http://www.xbrl.org/2003/instance";

        /// <summary>
        /// Validates the instance named fileName inside the zip at zipPath. token, returnId,
        /// baseUrl and args (validation levels, taxonomy) are what the real service takes; the
        /// stand-in does not use them.
        /// </summary>
        public static ClsVIResponce ValidateInstace(string token, string zipPath, string fileName, string returnId, string baseUrl, string args, string generatePrettyHtmls)
        {
            List<string> errors = new List<string>();
            using (ZipArchive input = ZipFile.OpenRead(zipPath))
            {
                ZipArchiveEntry entry = input.GetEntry(fileName);
                if (entry == null)
                {
                    return new ClsVIResponce { IsSuccess = false };
                }
                try
                {
                    using (Stream stream = entry.Open())
                    {
                        XElement root = XDocument.Load(stream).Root;
                        HashSet<string> contexts = root.Elements(Xbrli + "context").Select(a => (string)a.Attribute("id")).ToHashSet();
                        HashSet<string> units = root.Elements(Xbrli + "unit").Select(a => (string)a.Attribute("id")).ToHashSet();
                        foreach (XElement fact in root.Descendants().Where(a => a.Attribute("contextRef") != null))
                        {
                            if (!contexts.Contains(fact.Attribute("contextRef").Value))
                            {
                                errors.Add("Fact " + fact.Name.LocalName + ": contextRef '" + fact.Attribute("contextRef").Value + "' names no context of the instance");
                            }
                            if (fact.Attribute("unitRef") != null && !units.Contains(fact.Attribute("unitRef").Value))
                            {
                                errors.Add("Fact " + fact.Name.LocalName + ": unitRef '" + fact.Attribute("unitRef").Value + "' names no unit of the instance");
                            }
                            if (fact.Attribute("unitRef") != null && !decimal.TryParse(fact.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                            {
                                errors.Add("Fact " + fact.Name.LocalName + ": '" + fact.Value + "' is not a number, as a fact with a unit must be");
                            }
                        }
                    }
                }
                catch (XmlException ex)
                {
                    errors.Add("Instance is not well-formed XML: " + ex.Message);
                }
            }

            string name = Path.GetFileNameWithoutExtension(zipPath);
            if (name.EndsWith("_Instance"))
            {
                name = name.Substring(0, name.Length - "_Instance".Length);
            }
            string outPath = Path.Combine(Path.GetDirectoryName(zipPath), name + "_BushChatOut.zip");
            File.Delete(outPath);
            using (ZipArchive output = ZipFile.Open(outPath, ZipArchiveMode.Create))
            {
                WriteEntry(output, "XBRL.csv", string.Concat(errors.Select(a => "\"" + a.Replace("\"", "\"\"").ReplaceLineEndings(" ") + "\"" + Environment.NewLine)));
                WriteEntry(output, "XBRL_SCHEMA.csv", string.Empty);
                WriteEntry(output, "FORMULA.csv", string.Empty);
                WriteEntry(output, "FORMULAout.csv", string.Empty);
                if (string.Equals(generatePrettyHtmls, "true", StringComparison.OrdinalIgnoreCase))
                {
                    WriteEntry(output, "PRETTY/XBRL.html", "<table class=\"table\"><tr><th>XBRL errors: " + errors.Count + "</th></tr>" + string.Concat(errors.Select(a => "<tr><td>" + WebUtility.HtmlEncode(a) + "</td></tr>")) + "</table>");
                }
            }

            return new ClsVIResponce { IsSuccess = true, requestId = Guid.NewGuid().ToString(), warningCount = 0 };
        }

        private static void WriteEntry(ZipArchive archive, string entryName, string content)
        {
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
            {
                writer.Write(content);
            }
        }
    }
}
