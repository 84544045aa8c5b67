/*
 * Reads and writes provider rows in XML_Providers.xml under the configured repository and XML
 * database paths. Each row has ProviderId, ProviderName, ProviderType and IsActive attributes and
 * a ConnectionString child element. Every method loads the file again on each call, so nothing is
 * kept between calls except the properties of the instance itself. Connection strings are stored
 * encrypted or plain depending on bCheckEncryptedString. When that flag is true, the reading
 * methods other than FunPubSelectProvidersWithoutEncryption decrypt, and the insert and update
 * methods encrypt. Update and insert copy this instance's properties into the file and save the
 * whole document.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsProviderModel : ClsMasterModel
    {
        /// <summary>
        /// Provider Id
        /// </summary>
        public int PropPubIntProviderId { get; set; }

        /// <summary>
        /// Provider Name
        /// </summary>
        public string? PropPubStrProviderName { get; set; }

        /// <summary>
        /// Connection String
        /// </summary>
        public string? PropPubStrConnectionString { get; set; }

        /// <summary>
        /// Provider Type
        /// </summary>
        public string? PropPubStrProviderType { get; set; }

        /// <summary>
        /// List Provider Types
        /// </summary>
        public IEnumerable<SelectListItem>? PropPubEnProviderType { get; set; }

        /// <summary>
        /// Is Provider Active
        /// </summary>
        public bool PropPubBoolIsActive { get; set; }

        /// <summary>
        /// Returns List of Providers
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ClsProviderModel> FunPubSelectProviders()
        {
            // Takes every child element of the root whatever its name, where the other methods
            // pick Row descendants. The query is deferred: the file is read now, but parsing,
            // decryption and the sort by name run each time the result is enumerated, creating new
            // objects each time. A missing attribute or an unparseable ProviderId therefore throws
            // during enumeration, not here.
            XElement root = XElement.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml");
            // The branch is fixed once per call; both branches project the same fields and sort by
            // provider name, differing only in whether ConnectionString is decrypted.
            if (!bCheckEncryptedString)
            {
                return from dr in root.Elements().AsEnumerable()
                       select new ClsProviderModel
                       {
                           PropPubIntProviderId = int.Parse(dr.Attribute("ProviderId")!.Value),
                           PropPubStrProviderName = dr.Attribute("ProviderName")!.Value,
                           PropPubStrConnectionString = dr.Element("ConnectionString")!.Value,
                           PropPubStrProviderType = dr.Attribute("ProviderType")!.Value,
                           PropPubBoolIsActive = Convert.ToBoolean(dr.Attribute("IsActive")!.Value)
                       } into dr
                       orderby dr.PropPubStrProviderName
                       select dr;
            }
            else
            {
                return from dr in root.Elements().AsEnumerable()
                       select new ClsProviderModel
                       {
                           PropPubIntProviderId = int.Parse(dr.Attribute("ProviderId")!.Value),
                           PropPubStrProviderName = dr.Attribute("ProviderName")!.Value,
                           PropPubStrConnectionString = EncryptDecrypt.Decrypt(dr.Element("ConnectionString")!.Value, "<CONNECTION_STRING_KEY>"),
                           PropPubStrProviderType = dr.Attribute("ProviderType")!.Value,
                           PropPubBoolIsActive = Convert.ToBoolean(dr.Attribute("IsActive")!.Value)
                       } into dr
                       orderby dr.PropPubStrProviderName
                       select dr;
            }
        }

        /// <summary>
        /// Returns Provider by selecting Id
        /// </summary>
        /// <param name="Id">Provider Id</param>
        /// <returns></returns>
        public ClsProviderModel FunPubSelectProviders(string Id)
        {
            // ProviderId is matched as text, so Id must equal the stored attribute exactly: "1001"
            // finds the row but " 1001" does not. First throws InvalidOperationException when no
            // row matches.
            XElement xdata = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml").Descendants("Row").Where(xdoc => xdoc.Attribute("ProviderId")!.Value == Id).First();
            ClsProviderModel clsProviderModel = new();
            clsProviderModel.PropPubIntProviderId = int.Parse(xdata.Attribute("ProviderId")!.Value);
            clsProviderModel.PropPubStrProviderName = xdata.Attribute("ProviderName")!.Value;
            // With encryption on, the stored value is the cipher text written by
            // FunPubInsertProvider or FunPubUpdateProvider, and it is decrypted here.
            if (!bCheckEncryptedString)
            {
                clsProviderModel.PropPubStrConnectionString = xdata.Element("ConnectionString")!.Value;
            }
            else
            {
                clsProviderModel.PropPubStrConnectionString = EncryptDecrypt.Decrypt(xdata.Element("ConnectionString")!.Value, "<CONNECTION_STRING_KEY>");
            }
            clsProviderModel.PropPubStrProviderType = xdata.Attribute("ProviderType")!.Value;
            clsProviderModel.PropPubBoolIsActive = Convert.ToBoolean(xdata.Attribute("IsActive")!.Value);
            return clsProviderModel;
        }

        /// <summary>
        /// Returns Unencrypted Provider string by selecting Id
        /// </summary>
        /// <param name="Id">Provider Id</param>
        /// <returns></returns>
        public ClsProviderModel FunPubSelectProvidersWithoutEncryption(string Id)
        {
            // Returns ConnectionString exactly as stored, whatever bCheckEncryptedString says, so
            // with encryption on the caller receives the encrypted text.
            XElement xdata = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml").Descendants("Row").Where(xdoc => xdoc.Attribute("ProviderId")!.Value == Id).First();
            return new ClsProviderModel
            {
                PropPubIntProviderId = int.Parse(xdata.Attribute("ProviderId")!.Value),
                PropPubStrProviderName = xdata.Attribute("ProviderName")!.Value,
                PropPubStrConnectionString = xdata.Element("ConnectionString")!.Value,
                PropPubStrProviderType = xdata.Attribute("ProviderType")!.Value,
                PropPubBoolIsActive = Convert.ToBoolean(xdata.Attribute("IsActive")!.Value)
            };
        }

        /// <summary>
        /// Updates Provider status based on ProviderId
        /// </summary>
        /// <param name="ProviderId">Provider Id</param>
        public void FunPubUpdateProvider(int ProviderId)
        {
            // Loads the whole file, edits one row in memory and saves the whole document at the
            // end, so an exception before Save leaves the file unchanged. ProviderId is compared
            // as its decimal text, and First throws if no row has it.
            XDocument xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml");
            XElement xml2 = xml.Descendants("Row").Where(xml2 => xml2.Attribute("ProviderId")!.Value == ProviderId.ToString()).First();
            // Values come from this instance's properties, so all of them must be filled before
            // calling. SetAttributeValue or SetElementValue with null removes that attribute or
            // element instead of setting it.
            xml2.SetAttributeValue("ProviderName", PropPubStrProviderName);
            if (!bCheckEncryptedString)
            {
                xml2.SetElementValue("ConnectionString", PropPubStrConnectionString);
            }
            else
            {
                // Encrypts with the same key the read methods pass to Decrypt, so a stored value
                // converts back to the text given here.
                xml2.SetElementValue("ConnectionString", EncryptDecrypt.Encrypt(PropPubStrConnectionString!, "<CONNECTION_STRING_KEY>"));
            }
            xml2.SetAttributeValue("ProviderType", PropPubStrProviderType);
            // The bool is written as "true" or "false", which bool.Parse and Convert.ToBoolean in
            // the read methods accept.
            xml2.SetAttributeValue("IsActive", PropPubBoolIsActive);
            xml.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml");
        }

        /// <summary>
        ///  Inserts Provider Details
        /// </summary>
        public void FunPubInsertProvider()
        {
            XDocument xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml");
            // The new id is one past the largest existing ProviderId, or 1001 when the file has no
            // Row elements. For example, rows 1001 and 1004 give 1005, so gaps are not reused.
            // Every existing ProviderId must parse as an int.
            int ProviderId = (xml.Descendants("Row").Count() > 0) ? xml.Descendants("Row").Select(Pro => int.Parse(Pro.Attribute("ProviderId")!.Value)).Max() : 1000;
            ProviderId += 1;
            // Appends to the root element, which must be named Document or the null-forgiving
            // access throws NullReferenceException. ProviderName and ProviderType must be set,
            // since new XAttribute throws ArgumentNullException on a null value.
            xml.Element("Document")!.Add(new XElement("Row",
                new XAttribute("ProviderId", ProviderId),
                new XAttribute("ProviderName", PropPubStrProviderName!),
                new XElement("ConnectionString", bCheckEncryptedString ? EncryptDecrypt.Encrypt(PropPubStrConnectionString!, "<CONNECTION_STRING_KEY>") : PropPubStrConnectionString),
                new XAttribute("ProviderType", PropPubStrProviderType!),
                new XAttribute("IsActive", PropPubBoolIsActive)
                                    )
                              );
            // Nothing reaches the file until this Save, so an exception above leaves it as it was.
            xml.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml");
        }

        /// <summary>
        /// Returns list of all Active Providers
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ClsProviderModel>? FunPubSelectAllActiveProviders()
        {
            // Filters with bool.Parse, so a row whose IsActive is not "true" or "false" (in any
            // case) throws during enumeration. The result is deferred, and the projection,
            // including any decryption, runs again each time it is enumerated.
            if (!bCheckEncryptedString)
            {
                IEnumerable<ClsProviderModel> objClsProvidersModel1 = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml").Descendants("Row").Where(XDoc => bool.Parse(XDoc.Attribute("IsActive")!.Value)).Select(XDoc => new ClsProviderModel
                {
                    PropPubIntProviderId = int.Parse(XDoc.Attribute("ProviderId")!.Value),
                    PropPubStrProviderName = XDoc.Attribute("ProviderName")!.Value,
                    PropPubStrConnectionString = XDoc.Element("ConnectionString")!.Value,
                    PropPubStrProviderType = XDoc.Attribute("ProviderType")!.Value,
                    PropPubBoolIsActive = bool.Parse(XDoc.Attribute("IsActive")!.Value)
                });
                return objClsProvidersModel1;
            }
            else
            {
                IEnumerable<ClsProviderModel> objClsProvidersModel1 = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml").Descendants("Row").Where(XDoc => bool.Parse(XDoc.Attribute("IsActive")!.Value)).Select(XDoc => new ClsProviderModel
                {
                    PropPubIntProviderId = int.Parse(XDoc.Attribute("ProviderId")!.Value),
                    PropPubStrProviderName = XDoc.Attribute("ProviderName")!.Value,
                    PropPubStrConnectionString = EncryptDecrypt.Decrypt(XDoc.Element("ConnectionString")!.Value, "<CONNECTION_STRING_KEY>"),
                    PropPubStrProviderType = XDoc.Attribute("ProviderType")!.Value,
                    PropPubBoolIsActive = bool.Parse(XDoc.Attribute("IsActive")!.Value)
                });
                return objClsProvidersModel1;
            }
        }

        /// <summary>
        /// Method to Return Bool value with True/False provided the Return is of Excel Provider
        /// </summary>
        /// <param name="ParamIntReturnId">Return Id</param>
        /// <returns></returns>
        public bool FunPubReturnBaseIsExcelProvider(int ParamIntReturnId)
        {
            // Loaded once here, but because the sequence is deferred, each Where below runs the
            // projection again, decrypting every active provider's connection string once per
            // extract checked.
            IEnumerable<ClsProviderModel> dtAllActiveProviders = new ClsProviderModel().FunPubSelectAllActiveProviders()!;
            // Checks the return's extracts in order and stops at the first whose source provider
            // is of type Excel. A return with no extracts gives false.
            foreach (ClsExtractModel extractModel in new ClsExtractModel().FunPubSelectQueryByReturnId(ParamIntReturnId))
            {
                // Convert.ToInt32 turns a null id into 0. First throws InvalidOperationException
                // when the source provider is not among the active ones, so an inactive or unknown
                // provider ends the scan with an exception rather than false. ProviderType must
                // equal "Excel" exactly, including case.
                if (dtAllActiveProviders.Where(x => x.PropPubIntProviderId == Convert.ToInt32(extractModel.PropPubStrSourceProviderId)).First().PropPubStrProviderType == "Excel")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Read from the EncryptedString setting each time a model is constructed.
        /// Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException on
        /// other text, so construction then fails.
        /// </summary>
        private bool bCheckEncryptedString = Convert.ToBoolean(Config.Get("EncryptedString"));
    }
}
