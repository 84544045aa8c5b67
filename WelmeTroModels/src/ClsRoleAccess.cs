/*
 * Reads and writes role permissions kept in XML files under the configured repository path.
 * XML_RoleAccess.xml holds Rows keyed by RoleId and OptionId with HasNew, HasEdit, HasView and
 * HasApprove flags, XML_User.xml maps a LoginId to a RoleId, and XML_Role.xml maps a role Name to
 * a RoleId and a Status. Instances act both as input to insert and update, through their
 * properties, and as result objects from queries. The role whose id equals the AdminRoleId setting
 * is given New, Edit, View and Approve access whatever XML_RoleAccess.xml stores.
 */
using CommonClass;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsRoleAccess
    {
        /// <summary>
        /// Used only by the two role-lookup methods to record failures before they return false.
        /// </summary>
        private readonly ILogger logger = Log.ForContext<ClsRoleAccess>();
        public string PropPubStrOptionId { get; set; }
        public int PropPubIntRoleId { get; set; }
        public bool PropPubIntHasNew { get; set; }
        public bool PropPubIntHasEdit { get; set; }
        public bool PropPubIntHasView { get; set; }
        public bool PropPubIntHasApprove { get; set; }
		public bool propPubHasDetails { get; set; }

        /// <summary>
        /// Filled only by FunPubSelectRoleAccess, from the optional HasCIMSApprov attribute; the
        /// insert and update methods do not store it.
        /// </summary>
        public bool PropPubIntHasCIMSApprove { get; set; }
        /// <summary>
        /// Filled only by FunPubSelectAllActiveRoles, from a role's Name attribute.
        /// </summary>
        public string PropPubIntRoleName { get; set; }

        #region Method
        /// <summary>
        /// Replaces the whole file with a new document that holds just this instance's row; called
        /// only when the file does not exist yet. XAttribute writes the bools as "true" or "false",
        /// which bool.Parse in the readers accepts.
        /// </summary>
        private void FunPubVoidCreateRoleAccess()
        {
            XDocument XMLDoc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XComment("***** RoleAccess Details ******"),
                new XElement("Document", new XElement("Row"
                    , new XAttribute("OptionId", PropPubStrOptionId)
                    , new XAttribute("RoleId", PropPubIntRoleId)
                    , new XAttribute("HasNew", PropPubIntHasNew)
                    , new XAttribute("HasEdit", PropPubIntHasEdit)
                    , new XAttribute("HasView", PropPubIntHasView)
                    , new XAttribute("HasApprove", PropPubIntHasApprove)))
                );
            XMLDoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
        }
        /// <summary>
        /// Appends a row without checking for one with the same RoleId and OptionId, so duplicates
        /// can build up. Every reader here takes the first match.
        /// </summary>
        public void FunPubVoidInsertRoleAccess()
        {
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml"))
            {
                FunPubVoidCreateRoleAccess();
            }
            else
            {
                XDocument XMLDoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
                // The row goes under the root Document element; if the root has another name,
                // Element returns null and Add throws.
                XMLDoc.Element("Document").Add(new XElement("Row"
                    , new XAttribute("OptionId", PropPubStrOptionId)
                    , new XAttribute("RoleId", PropPubIntRoleId)
                    , new XAttribute("HasNew", PropPubIntHasNew)
                    , new XAttribute("HasEdit", PropPubIntHasEdit)
                    , new XAttribute("HasView", PropPubIntHasView)
                    , new XAttribute("HasApprove", PropPubIntHasApprove)));
                XMLDoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
            }
        }
        /// <summary>
        /// Sets the four flags on the first row matching both RoleId and OptionId, compared as
        /// strings. First throws InvalidOperationException when no row matches, and a missing file
        /// makes Load throw.
        /// </summary>
        public void FunPubVoidUpdateRoleAccess()
        {
            XDocument XMLDoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
            XElement TempRoleAccess = XMLDoc.Descendants("Row").Where(XRoleDoc => XRoleDoc.Attribute("RoleId").Value.ToString() == PropPubIntRoleId.ToString() && XRoleDoc.Attribute("OptionId").Value.ToString() == PropPubStrOptionId.ToString()).First();
            TempRoleAccess.SetAttributeValue("HasNew", PropPubIntHasNew);
            TempRoleAccess.SetAttributeValue("HasEdit", PropPubIntHasEdit);
            TempRoleAccess.SetAttributeValue("HasView", PropPubIntHasView);
            TempRoleAccess.SetAttributeValue("HasApprove", PropPubIntHasApprove);
            XMLDoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
        }
        /// <summary>
        /// The file is loaded at once, but the returned query is deferred, so attribute parsing and
        /// any FormatException from a bad RoleId or flag happen when the caller enumerates. For the
        /// admin role the stored flags are ignored and all five report true, but only options that
        /// have rows for that role come back.
        /// </summary>
        public IEnumerable<ClsRoleAccess> FunPubSelectRoleAccess(int ParamIntRoleId)
        {
            // AdminRoleId is parsed on every call; a non-numeric setting throws FormatException.
            if (ParamIntRoleId == int.Parse(Config.Get("AdminRoleId")))
            {
                var doc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
                return from XDoc in doc.Descendants("Row")
                       where int.Parse(XDoc.Attribute("RoleId").Value) == ParamIntRoleId
                       select new ClsRoleAccess()
                       {
                           PropPubStrOptionId = XDoc.Attribute("OptionId").Value,
                           PropPubIntRoleId = int.Parse(XDoc.Attribute("RoleId").Value),
                           PropPubIntHasNew = true,
                           PropPubIntHasEdit = true,
                           PropPubIntHasView = true,
                           PropPubIntHasApprove = true,
                           PropPubIntHasCIMSApprove = true
                       };
            }
            else
            {
                var doc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml");
                return from XDoc in doc.Descendants("Row")
                       where int.Parse(XDoc.Attribute("RoleId").Value) == ParamIntRoleId
                       select new ClsRoleAccess()
                       {
                           PropPubStrOptionId = XDoc.Attribute("OptionId").Value,
                           PropPubIntRoleId = int.Parse(XDoc.Attribute("RoleId").Value),
                           PropPubIntHasNew = bool.Parse(XDoc.Attribute("HasNew").Value),
                           PropPubIntHasEdit = bool.Parse(XDoc.Attribute("HasEdit").Value),
                           PropPubIntHasView = bool.Parse(XDoc.Attribute("HasView").Value),
                           PropPubIntHasApprove = bool.Parse(XDoc.Attribute("HasApprove").Value),
                           PropPubIntHasCIMSApprove = XDoc.Attribute("HasCIMSApprov") != null ? bool.Parse(XDoc.Attribute("HasCIMSApprov").Value) : false
                       };
            }
        }

        /// <summary>
        /// ParamAction picks the attribute by name, so "View" reads HasView and "Approve" reads
        /// HasApprove. Throws when the login is missing from XML_User.xml, when no access row
        /// exists for the role and option, or when the named attribute is absent. The admin role
        /// returns true before XML_RoleAccess.xml is read.
        /// </summary>
        public bool FunPubIsAccessible(string ParamLoginId, string ParamAction, string ParamOptionId)
        {
            var userXML = ParallalOperations.GetXDocument(@Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_User.xml");
            // First throws when no user row has this LoginId; the comparison is exact and
            // case-sensitive.
            int RopeId = int.Parse(userXML.Descendants("Row").Where(xml2 => xml2.Attribute("LoginId").Value == ParamLoginId).First().Attribute("RoleId").Value);
            if (RopeId == int.Parse(Config.Get("AdminRoleId")))
            {
                return true;
            }
            else
            {
                return bool.Parse((from xRoleAccess in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml").Descendants("Row")
                                   where xRoleAccess.Attribute("OptionId").Value.ToString() == ParamOptionId && int.Parse(xRoleAccess.Attribute("RoleId").Value.ToString()) == RopeId
                                   select xRoleAccess.Attribute("Has" + ParamAction).Value).First().ToString());
            }
        }

        /// <summary>
        /// Unlike the overload above, a missing access row yields an all-false result rather than
        /// an exception, while an unknown login still throws from First. The admin result leaves
        /// HasCIMSApprove false.
        /// </summary>
        public ClsRoleAccess FunPubIsAccessible(string ParamLoginId, string ParamOptionId)
        {
            var userXML = ParallalOperations.GetXDocument(@Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_User.xml");
            int RopeId = int.Parse(userXML.Descendants("Row").Where(xml2 => xml2.Attribute("LoginId").Value == ParamLoginId).First().Attribute("RoleId").Value);
            if (RopeId == int.Parse(Config.Get("AdminRoleId")))
            {
                return new ClsRoleAccess()
                {
                    PropPubStrOptionId = ParamOptionId,
                    PropPubIntRoleId = RopeId,
                    PropPubIntHasNew = true,
                    PropPubIntHasEdit = true,
                    PropPubIntHasView = true,
                    PropPubIntHasApprove = true
                };
            }
            else
            {
                IEnumerable<XElement> Result = from XDoc in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"XML_RoleAccess.xml").Descendants("Row")
                                               where XDoc.Attribute("OptionId").Value == ParamOptionId && int.Parse(XDoc.Attribute("RoleId").Value) == RopeId
                                               select XDoc;
                // Count runs the filter once and First runs it again over the already loaded
                // document. If several rows match, only the first is used.
                if (Result.Count() > 0)
                {
                    return (from XDoc in Result
                            select new ClsRoleAccess()
                            {
                                PropPubStrOptionId = XDoc.Attribute("OptionId").Value
                                ,
                                PropPubIntRoleId = int.Parse(XDoc.Attribute("RoleId").Value)
                                ,
                                PropPubIntHasNew = bool.Parse(XDoc.Attribute("HasNew").Value)
                                ,
                                PropPubIntHasEdit = bool.Parse(XDoc.Attribute("HasEdit").Value)
                                ,
                                PropPubIntHasView = bool.Parse(XDoc.Attribute("HasView").Value)
                                ,
                                PropPubIntHasApprove = bool.Parse(XDoc.Attribute("HasApprove").Value)
                            }).First();
                }
                else
                {
                    return new ClsRoleAccess()
                    {
                        PropPubStrOptionId = ParamOptionId
                        ,
                        PropPubIntRoleId = RopeId
                        ,
                        PropPubIntHasNew = false
                        ,
                        PropPubIntHasEdit = false
                        ,
                        PropPubIntHasView = false
                        ,
                        PropPubIntHasApprove = false
                    };
                }
            }
        }

        /// <summary>
        /// Status must equal the exact string "true"; any other value, "True" included, drops the
        /// role. The query is deferred, and results carry only RoleId and Name.
        /// </summary>
        public IEnumerable<ClsRoleAccess> FunPubSelectAllActiveRoles()
        {
            return from XDoc in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"/XML_Role.xml").Descendants("Row")
                   where XDoc.Attribute("Status").Value.ToString() == "true"
                   select new ClsRoleAccess()
                   {
                       PropPubIntRoleId = int.Parse(XDoc.Attribute("RoleId").Value)
                       ,
                       PropPubIntRoleName = XDoc.Attribute("Name").Value
                   };
        }

        /// <summary>
        /// The load sits outside the try, so a missing or malformed XML_Role.xml throws to the
        /// caller. A name with no matching row makes First throw, which is logged and reported as
        /// false. Name matching is case-sensitive.
        /// </summary>
        public bool FunPubIsRolePresent(string CN)
        {
            XDocument RoleXML = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"/XML_Role.xml");
            try
            {
                XElement matchedElements = RoleXML.Descendants("Row").Where(xele => xele.Attribute("Name").Value == CN).First();
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while checking presence of role.");
                return false;
            }
        }
        /// <summary>
        /// Returns true only when the first role with this Name has a RoleId equal to UserRoleId;
        /// for example, a Name stored with RoleId 3 and UserRoleId 3 gives true. An unknown name or
        /// an unparsable RoleId is logged and gives false.
        /// </summary>
        public bool FunPubRoleIdMatches(int UserRoleId, string CN)
        {
            bool Result = false;
            XDocument RoleXML = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"/XML_Role.xml");
            try
            {
                if (int.Parse(RoleXML.Descendants("Row").Where(xele => xele.Attribute("Name").Value == CN).First().Attribute("RoleId").Value) == UserRoleId)
                {
                    Result = true;
                }
                else
                {
                    Result = false;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while matching role id.");
                Result = false;
            }
            return Result;
        }
        /// <summary>
        /// Same lookup as FunPubRoleIdMatches but without the catch, so an unknown name throws
        /// InvalidOperationException and a bad RoleId throws FormatException.
        /// </summary>
        public int getRoleIdFromCn(string CN)
        {
            XDocument RoleXML = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"/XML_Role.xml");
            return int.Parse(RoleXML.Descendants("Row").Where(xele => xele.Attribute("Name").Value == CN).First().Attribute("RoleId").Value);
        }
        #endregion
    }
}
