/*
 * Keeps categories as Row elements of an XML file, each with Id, Name, IsActive and pipe-joined
 * form id lists in Forms and NXForms. The file path is built by joining the RepositoryPath and
 * XmlDataBasePath settings with a file name, and every method reloads the file rather than caching
 * it. The read methods map rows onto new ClsCategoryModel instances or plain lists and strings.
 * The write methods load the file, change or append a row from this instance's properties, then
 * save the whole document back. Inserts take their new Id from maxId, which reloads the file
 * separately.
 */
#nullable disable
using CommonClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    /// <summary>
    /// Serves both as the bound form model, through its annotated properties, and as the gateway to
    /// the category XML file through its methods.
    /// </summary>
    public class ClsCategoryModel : ClsMasterModel
    {
        [DisplayName("Category Id")]
        public int PropPubIntId { get; set; }

        [Required(ErrorMessage = "* Required")]
        [DisplayName("Category Name")]
        public string PropPubStrName { get; set; }

        //Category-Form Selection
        [DisplayName("Forms")]
        public IEnumerable<ClsReturn> PropPubIEForms { get; set; }
        /// <summary>
        /// Not read or written by any method of this class.
        /// </summary>
        public IEnumerable<ClsReturn> PropPubIESelForms { get; set; }
        /// <summary>
        /// Not read or written by any method of this class.
        /// </summary>
        public string[] AvailableSelected { get; set; }
        /// <summary>
        /// Form ids from the Forms attribute, split on '|'; insert and update join them back with
        /// '|'.
        /// </summary>
        public string[] RequestedSelected { get; set; }

        /// <summary>
        /// Not read or written by any method of this class.
        /// </summary>
        public string[] AvailableSelected2 { get; set; }
        /// <summary>
        /// Form ids for the NXForms attribute, kept in step with it the same way RequestedSelected
        /// is kept with Forms.
        /// </summary>
        public string[] RequestedSelected2 { get; set; }

        //EndCategory-Form Selection

        public bool PropPubBoolIsActive { get; set; }

        /// <summary>
        /// Returns every row, active or not. A row whose Forms is "" yields a one-element array
        /// holding "", not an empty array. A row missing any of the four attributes throws a
        /// NullReferenceException on .Value.
        /// </summary>
        public IEnumerable<ClsCategoryModel> GetIECategoryModel()
        {
            var result = (from xForm in (XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml")).Descendants("Row")
                          select xForm);

            List<ClsCategoryModel> listIE = new List<ClsCategoryModel>();

            foreach (XElement obj in result)
            {
                ClsCategoryModel objForm = new ClsCategoryModel();
                objForm.PropPubIntId = Convert.ToInt32(obj.Attribute("Id").Value);
                objForm.PropPubStrName = obj.Attribute("Name").Value;
                objForm.RequestedSelected = obj.Attribute("Forms").Value.Split('|').ToArray();
                objForm.PropPubBoolIsActive = Convert.ToBoolean(obj.Attribute("IsActive").Value);
                listIE.Add(objForm);
            }
            return listIE;
        }

        /// <summary>
        /// Only keeps rows whose IsActive text is exactly "true", compared case-sensitively. This
        /// matches what the insert and update methods write, because XAttribute turns a bool into
        /// lowercase "true" or "false". A hand-edited "True" would be skipped here, even though
        /// Convert.ToBoolean would accept it.
        /// </summary>
        public IEnumerable<ClsCategoryModel> GetActiveIECategoryModel()
        {
            var result = (from xForm in (XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml")).Descendants("Row")
                          where xForm.Attribute("IsActive").Value.ToString() == "true"
                          select xForm);

            List<ClsCategoryModel> listIE = new List<ClsCategoryModel>();

            foreach (XElement obj in result)
            {
                ClsCategoryModel objForm = new ClsCategoryModel();
                objForm.PropPubIntId = Convert.ToInt32(obj.Attribute("Id").Value);
                objForm.PropPubStrName = obj.Attribute("Name").Value;
                objForm.RequestedSelected = obj.Attribute("Forms").Value.Split('|').ToArray();
                objForm.PropPubBoolIsActive = Convert.ToBoolean(obj.Attribute("IsActive").Value);
                listIE.Add(objForm);
            }
            return listIE;
        }

        /// <summary>
        /// Compares the stored Name with the trimmed argument, case-sensitively; the stored value
        /// itself is not trimmed. The row whose Id equals id is excluded, so an existing category
        /// can keep its own name on edit. A null Name throws.
        /// </summary>
        public bool FunPubIsCategoryAlreadyExists(string Name, int id)
        {
            XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");
            var result = (from ex in xdoc.Descendants("Row")
                          where ex.Attribute("Name").Value == Name.Trim() && !(Convert.ToInt32(ex.Attribute("Id").Value) == id)
                          select ex);
            if (result.Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the single row with this Id, and First throws InvalidOperationException when there
        /// is none. When the row has no NXForms attribute, RequestedSelected2 becomes emptyarray,
        /// an array holding one null element, so callers see Length 1 rather than 0.
        /// </summary>
        public ClsCategoryModel GetCategoryMode(int id)
        {
            string[] emptyarray = new string[] { null };
            var result = (from xForm in (XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml")).Descendants("Row")
                          where Convert.ToInt32(xForm.Attribute("Id").Value) == id
                          select xForm);

            return result.Select(xForm => new ClsCategoryModel()
            {
                PropPubIntId = Convert.ToInt32(xForm.Attribute("Id").Value),
                PropPubStrName = xForm.Attribute("Name").Value,
                RequestedSelected = xForm.Attribute("Forms").Value.Split('|').ToArray(),
                RequestedSelected2 = xForm.Attribute("NXForms") != null ? xForm.Attribute("NXForms").Value.Split('|').ToArray() : emptyarray,
                PropPubBoolIsActive = Convert.ToBoolean(xForm.Attribute("IsActive").Value)
            }).First();
        }

        /// <summary>
        /// Ids come back in document order, not sorted.
        /// </summary>
        public List<int> GetIntAllCategoryId()
        {
            var result = (from xForm in (XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml")).Descendants("Row")
                          select xForm);
            List<int> listIE = new List<int>();

            foreach (XElement obj in result)
            {
                listIE.Add(Convert.ToInt32(obj.Attribute("Id").Value));
            }
            return listIE;
        }

        /// <summary>
        /// First throws when no row has this Id.
        /// </summary>
        public List<int> GetIntAllFormIdByCategoryId(int id)
        {
            var result = (from xForm in (XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml")).Descendants("Row")
                          where Convert.ToInt32(xForm.Attribute("Id").Value) == id
                          select xForm).First();
            List<int> listIE = new List<int>();

            // Skips an empty Forms value, because splitting "" yields one empty string and
            // Convert.ToInt32("") would throw FormatException. For example, "3|7" gives [3, 7].
            if (result.Attribute("Forms").Value != "")
            {
                foreach (string str in result.Attribute("Forms").Value.Split('|'))
                {
                    listIE.Add(Convert.ToInt32(str));
                }
            }
            return listIE;
        }

        public List<int> GetIntAllNXFormIdByCategoryId(int id)
        {
            var result = (from xForm in (XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml")).Descendants("Row")
                          where Convert.ToInt32(xForm.Attribute("Id").Value) == id
                          select xForm).First();
            List<int> listIE = new List<int>();

            // Unlike Forms, NXForms may be missing from older rows, so a missing attribute and an
            // empty one both give an empty list.
            if (result.Attribute("NXForms") != null && result.Attribute("NXForms").Value != "")
            {
                foreach (string str in result.Attribute("NXForms").Value.Split('|'))
                {
                    listIE.Add(Convert.ToInt32(str));
                }
            }
            return listIE;
        }

        /// <summary>
        /// Next Id is the largest existing Id plus one, so ids 1001 and 1004 give 1005. Max on an
        /// empty sequence throws InvalidOperationException, as does a non-numeric Id through
        /// int.Parse; both are caught and give 1001. A failure to load the file happens outside the
        /// try and still throws.
        /// </summary>
        public int maxId()
        {
            XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");
            var result = new XElement("Document");
            try
            {
                var result_r = from emp in xdoc.Descendants("Row")
                               select int.Parse(emp.Attribute("Id").Value);

                return (result_r.Max() + 1);
            }
            catch (Exception)
            {
                return 1001;
            }
        }

        /// <summary>
        /// Works like maxId but reads XML_NXCategory.xml. The fallback 1000 plus one also yields
        /// 1001 for an empty file.
        /// </summary>
        public int maxNXId()
        {
            XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_NXCategory.xml");
            var result = new XElement("Document");
            int maxid = 1000;
            try
            {
                var result_r = from emp in xdoc.Descendants("Row")
                               select int.Parse(emp.Attribute("Id").Value);

                maxid = result_r.Max();
            }
            catch (Exception)
            {
                maxid = 1000;
            }
            return maxid = maxid + 1;
        }

        /// <summary>
        /// The Id comes from maxId, which reloads and reads the file as last saved. A null
        /// RequestedSelected or RequestedSelected2 is stored as an empty attribute, so the row
        /// always carries both Forms and NXForms.
        /// </summary>
        public void FunPubVoidInsertCategory()
        {
            XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");

            xdoc.Element("Document").Add(
                   new XElement("Row",
                   new XAttribute("Id", maxId()),
                   new XAttribute("Name", this.PropPubStrName),
                   new XAttribute("IsActive", this.PropPubBoolIsActive),
                   new XAttribute("Forms", RequestedSelected != null ? string.Join("|", RequestedSelected) : ""),
                   new XAttribute("NXForms", RequestedSelected2 != null ? string.Join("|", RequestedSelected2) : "")
                   ));
            xdoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");
        }

        /// <summary>
        /// Writes to XML_Category.xml with the same steps and Id source as
        /// FunPubVoidInsertCategory.
        /// </summary>
        public void FunPubVoidInsertNXCategory()
        {
            XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");

            xdoc.Element("Document").Add(
                   new XElement("Row",
                   new XAttribute("Id", maxId()),
                   new XAttribute("Name", this.PropPubStrName),
                   new XAttribute("IsActive", this.PropPubBoolIsActive),
                   new XAttribute("Forms", RequestedSelected != null ? string.Join("|", RequestedSelected) : ""),
                   new XAttribute("NXForms", RequestedSelected2 != null ? string.Join("|", RequestedSelected2) : "")
                   ));
            xdoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");

        }

        /// <summary>
        /// First throws when no row has this Id. Only Name, Forms, NXForms and IsActive are
        /// rewritten, and the Id is kept.
        /// </summary>
        public void FunPubVoidUpdateCategory(int id)
        {
            XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");

            var result = (from xForm in xdoc.Descendants("Row")
                          where Convert.ToInt32(xForm.Attribute("Id").Value) == id
                          select xForm).First();


            result.SetAttributeValue("Name", this.PropPubStrName);
            // An existing Forms attribute is cleared to "" when RequestedSelected is null. A
            // missing one is only added when there is something to store, so a row without Forms
            // stays without it.
            if (result.Attribute("Forms") != null)
            {
                if (RequestedSelected != null)
                {
                    result.SetAttributeValue("Forms", string.Join("|", RequestedSelected));
                }
                else
                {
                    result.SetAttributeValue("Forms", string.Empty);
                }
            }
            else
            {
                if (RequestedSelected != null)
                {
                    result.Add(new XAttribute("Forms", string.Join("|", RequestedSelected)));
                }

            }
            // Applies the same rule as above to NXForms and RequestedSelected2.
            if (result.Attribute("NXForms") != null)
            {
                if (RequestedSelected2 != null)
                {
                    result.SetAttributeValue("NXForms", string.Join("|", RequestedSelected2));
                }
                else
                {
                    result.SetAttributeValue("NXForms", string.Empty);
                }
            }
            else
            {
                if (RequestedSelected2 != null)
                {
                    result.Add(new XAttribute("NXForms", string.Join("|", RequestedSelected2)));
                }

            }
            // SetAttributeValue writes the bool as "true" or "false", which keeps the row visible
            // to the string test in GetActiveIECategoryModel.
            result.SetAttributeValue("IsActive", this.PropPubBoolIsActive);
            xdoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");
        }

        /// <summary>
        /// Returns the Name of the row with this Id. int.Parse throws on any non-numeric Id met
        /// during the scan, and First throws when no row matches.
        /// </summary>
        public string FunPubStrGetCategoryName(int Id)
        {
            var xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");

            var result = (from xRole in xml.Descendants("Row")
                          where int.Parse(xRole.Attribute("Id").Value) == Id
                          select xRole);

            string strRoleName = result.Select(xRole => xRole.Attribute("Name").Value).First();

            return strRoleName;
        }

        /// <summary>
        /// Reads the same file and attribute as FunPubStrGetCategoryName, so it returns the
        /// category Name for this Id.
        /// </summary>
        public string FunPubStrGetSubcidairyName(int Id)
        {
            var xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Category.xml");

            var result = (from xRole in xml.Descendants("Row")
                          where int.Parse(xRole.Attribute("Id").Value) == Id
                          select xRole);

            string strRoleName = result.Select(xRole => xRole.Attribute("Name").Value).First();

            return strRoleName;
        }

        /// <summary>
        /// Id 0 is a sentinel. Instead of a row's stored Forms id string, it returns the
        /// PropPubStrName values of all active forms from ClsReturn, joined with '|'. Callers
        /// therefore get names for 0 and ids otherwise.
        /// </summary>
        public string FunPubStrGetFormsByCategoryId(int Id)
        {
            XDocument xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "\\XML_Category.xml");
            string FormIds = "";
            if (Id != 0)
            {
                var result = (from xRole in xml.Descendants("Row")
                              where int.Parse(xRole.Attribute("Id").Value) == Id
                              select xRole);

                FormIds = result.Select(xRole => xRole.Attribute("Forms").Value).First();
            }
            else
            {
                FormIds = (string.Join("|", new ClsReturn().FunPubSelectAllActiveForms().Select(s => s.PropPubStrName).ToArray()));
            }
            return FormIds;
        }

        /// <summary>
        /// Returns "" for Id 0 or when the row has no NXForms attribute. For any other Id, First
        /// throws if the row does not exist.
        /// </summary>
        public string FunPubStrGetFormsByNXCategoryId(int Id)
        {
            XDocument xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "\\XML_Category.xml");
            string FormIds = "";
            if (Id != 0)
            {
                var result = from x in xml.Descendants("Row")
                             where int.Parse(x.Attribute("Id").Value) == Id
                             select x;
                if (result.First().Attribute("NXForms") != null)
                    FormIds = result.First().Attribute("NXForms").Value;
            }

            return FormIds;
        }

        /// <summary>
        /// Same as FunPubStrGetFormsByCategoryId, except that for Id 0 it joins the active forms'
        /// PropPubIntId values. Both branches then return pipe-joined ids.
        /// </summary>
        public string FunPubStrGetFormsByCategoryIdForInstance(int Id)
        {
            XDocument xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "\\XML_Category.xml");
            string FormIds = "";
            if (Id != 0)
            {
                var result = (from xRole in xml.Descendants("Row")
                              where int.Parse(xRole.Attribute("Id").Value) == Id
                              select xRole);

                FormIds = result.Select(xRole => xRole.Attribute("Forms").Value).First();
            }
            else
            {
                FormIds = (string.Join("|", new ClsReturn().FunPubSelectAllActiveForms().Select(s => s.PropPubIntId.ToString()).ToArray()));
            }
            return FormIds;
        }

        /// <summary>
        /// Reads the two path settings through ConfigurationSettings.AppSettings instead of
        /// Config.Get. For Id 0 it passes RType on to FunPubSelectAllActiveForms. Otherwise it
        /// returns the stored Forms string exactly as the one-argument overload does.
        /// </summary>
        public string FunPubStrGetFormsByCategoryIdForInstance(int Id, string RType)
        {
            XDocument xml = XDocument.Load(ConfigurationSettings.AppSettings["RepositoryPath"] + ConfigurationSettings.AppSettings["XmlDataBasePath"] + "\\XML_Category.xml");
            string FormIds = "";
            if (Id != 0)
            {
                var result = (from xRole in xml.Descendants("Row")
                              where int.Parse(xRole.Attribute("Id").Value) == Id
                              select xRole);

                FormIds = result.Select(xRole => xRole.Attribute("Forms").Value).First();
            }
            else
            {
                FormIds = (string.Join("|", new ClsReturn().FunPubSelectAllActiveForms(RType).Select(s => s.PropPubIntId.ToString()).ToArray()));
            }
            return FormIds;
        }

        /// <summary>
        /// Gives "" for Id 0 and for a row without NXForms. There is no fallback to all forms,
        /// unlike the Forms version.
        /// </summary>
        public string FunPubStrGetFormsByNXCategoryIdForInstance(int Id)
        {
            XDocument xml = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "\\XML_Category.xml");
            string FormIds = "";
            if (Id != 0)
            {
                var results = (from xRole in xml.Descendants("Row")
                               where int.Parse(xRole.Attribute("Id").Value) == Id
                               select xRole);

                FormIds = results.Select(xRole => xRole.Attribute("NXForms") != null ? xRole.Attribute("NXForms").Value : "").First();
            }
            return FormIds;
        }

        /// <summary>
        /// File.Exists returns false, rather than throwing, for a missing file or an unusable path.
        /// </summary>
        public bool FunPubIsNXReturnsXMLExists()
        {
            return System.IO.File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "\\NonXBRLReturns.xml");
        }
    }
}
