/*
 * Keeps roles in XML_Role.xml and each role's per-option access rows in XML_RoleAccess.xml. Both
 * files sit under a path joined from the RepositoryPath and XmlDataBasePath config values. Every
 * method loads its file from disk, reads or edits "Row" elements with LINQ to XML and saves back,
 * so no document is held between calls. Insert takes its id from FunPubIntmaxId, then writes the
 * role row and its access rows. Update rewrites the role row and, except for the admin role,
 * replaces all of that role's access rows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using System.Linq;

namespace WelmeTro.Models
{
    public class ClsSecuirityShellModel : ClsMasterModel
    {
        public int PropPubIntRoleId { get; set; }

        [DisplayName("Role Description")]
        public string PropPubStrRoleStrName { get; set; }

        [DisplayName("Is Active")]
        public bool PropPubBoolIsActive { get; set; }

        /// <summary>
        /// Entries that insert and update turn into access rows. It must be set before those calls,
        /// because the foreach over a null value throws NullReferenceException.
        /// </summary>
        public IEnumerable<ClsRoleAccess> PropPubEnRoleAccess { get; set; }

        public IEnumerable<ClsOptionsModel> PropPubEnAllOptions { get; set; }

        public ClsSecuirityShellModel()
        {
            // Runs on every construction, including each instance projected by the select queries
            // below, so each returned role carries its own options list.
            PropPubEnAllOptions = new ClsOptionsModel().FunPubSelectAllOptions();
        }

        /// <summary>
        /// Needs a Row whose RoleId equals PropPubIntRoleId, otherwise First throws
        /// InvalidOperationException. Every Row needs an integer RoleId, or int.Parse throws before
        /// the match is found.
        /// </summary>
        public void FunPubUpdateSecShell()
        {
            // Load Role XML Data file 
            XDocument XDocRole = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml");

            // Getting the Role Node by the ID 
            XElement XElementRole = XDocRole.Descendants("Row").First(Rol => int.Parse(Rol.Attribute("RoleId").Value) == PropPubIntRoleId);

            // Updating Role 
            if (PropPubIntRoleId == int.Parse(CommonClass.Config.Get("AdminRoleId")))
            {
                // For the admin role only the name changes: Status is left as stored, and the
                // return skips the access-row rewrite.
                XElementRole.SetAttributeValue("Name", PropPubStrRoleStrName);
                XDocRole.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml");
                return;
            }

            else
            {
                XElementRole.SetAttributeValue("Name", PropPubStrRoleStrName);
                // A bool is written as "true" or "false". bool.Parse reads either, and
                // FunPubSelectAllActiveRoles matches the exact text "true".
                XElementRole.SetAttributeValue("Status", PropPubBoolIsActive);
                // The role file is saved before the access file is loaded, so a failure in the
                // access step keeps the new name and status.
                XDocRole.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml");

            }

            // Load Role Access XML Data file 
            XDocument XDocRoleAccess = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_RoleAccess.xml");

            // Delete Role Access based on role Id 
            XDocRoleAccess.Descendants("Row").Where(XRolAcc => int.Parse(XRolAcc.Attribute("RoleId").Value) == PropPubIntRoleId).Remove();

            // Insert Role Access

            foreach (ClsRoleAccess RoleAcc in PropPubEnRoleAccess)
            {
                // This is a delete-then-insert: the role's old rows were removed above, and one
                // row is appended per entry. An empty PropPubEnRoleAccess leaves the role with no
                // access rows. The root element must be named "Document".
                XDocRoleAccess.Element("Document").Add(new XElement("Row", new XAttribute("OptionId", RoleAcc.PropPubStrOptionId),
                                                                             new XAttribute("RoleId", PropPubIntRoleId),
                                                                             new XAttribute("HasNew", RoleAcc.PropPubIntHasNew),
                                                                             new XAttribute("HasEdit", RoleAcc.PropPubIntHasEdit),
                                                                             new XAttribute("HasView", RoleAcc.PropPubIntHasView),
                                                                             new XAttribute("HasApprove", RoleAcc.PropPubIntHasApprove)));
                                                                             
            }
            XDocRoleAccess.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_RoleAccess.xml");
        }

        /// <summary>
        /// The role row is saved first and the access rows second, in separate files, so an error
        /// between the two saves leaves a role with no access rows.
        /// </summary>
        public void FunPubInsertSecShell()
        {
            // select the next role id 
            int Xint = FunPubIntmaxId();

            // Add new role to the role table 
            XDocument XDocRole = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml");

            // The new id is one above the largest existing id. With ids 1, 2 and 5 it becomes 6,
            // so gaps are never reused.
            XDocRole.Element("Document").Add(new XElement("Row", new XAttribute("RoleId", Xint),
                                                                new XAttribute("Name", PropPubStrRoleStrName),
                                                                new XAttribute("Status", PropPubBoolIsActive)));

            XDocRole.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml");

            // Add new access right to the role access table 
            XDocument XDocRoleAccess = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_RoleAccess.xml");

            // The rows use the generated Xint, not PropPubIntRoleId, which this method leaves
            // unchanged.
            foreach (ClsRoleAccess RoleAcc in PropPubEnRoleAccess)
            {
                XDocRoleAccess.Element("Document").Add(new XElement("Row", new XAttribute("OptionId", RoleAcc.PropPubStrOptionId),
                                                                             new XAttribute("RoleId", Xint),
                                                                             new XAttribute("HasNew", RoleAcc.PropPubIntHasNew),
                                                                             new XAttribute("HasEdit", RoleAcc.PropPubIntHasEdit),
                                                                             new XAttribute("HasView", RoleAcc.PropPubIntHasView),
                                                                             new XAttribute("HasApprove", RoleAcc.PropPubIntHasApprove)));
                                                                             
            }
            XDocRoleAccess.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_RoleAccess.xml");
        }

        /// <summary>
        /// First throws InvalidOperationException when no role has ParamIntRoleId.
        /// PropPubEnAllOptions is already filled by the constructor here and is then filled again
        /// below.
        /// </summary>
        public ClsSecuirityShellModel FunPubSelectSecShell(int ParamIntRoleId)
        {
            // Getting Role name 
            ClsSecuirityShellModel ObjSecShell = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml").Descendants("Row").Where(Role => int.Parse(Role.Attribute("RoleId").Value) == ParamIntRoleId).Select(Role => new ClsSecuirityShellModel
            {
                PropPubIntRoleId = ParamIntRoleId,
                PropPubStrRoleStrName = Role.Attribute("Name").Value,
                PropPubBoolIsActive = bool.Parse(Role.Attribute("Status").Value)
            }).First();

            // get the role access based on role access with options 
            ObjSecShell.PropPubEnRoleAccess = new ClsRoleAccess().FunPubSelectRoleAccess(ParamIntRoleId);

            // get all the options 
            ObjSecShell.PropPubEnAllOptions = new ClsOptionsModel().FunPubSelectAllOptions();

            return ObjSecShell;
        }

        /// <summary>
        /// Max over an empty sequence of int throws InvalidOperationException, so this needs at
        /// least one Row in the role file.
        /// </summary>
        public int FunPubIntmaxId()
        {
            XDocument XDocRole = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml");

            XElement XElementRole = new XElement("Document");

            // With RoleIds 3 and 7 the result is 8.
            int XintCount = XDocRole.Descendants("Row").Select(Role => int.Parse(Role.Attribute("RoleId").Value)).Max() + 1;

            return XintCount;
        }

        public IEnumerable<ClsSecuirityShellModel> FunPubEnSelectRole()
        {
            // The file is loaded when the query is built, but the projection runs on each
            // enumeration. Each pass makes new instances and calls FunPubSelectAllOptions once per
            // role.
            IEnumerable<ClsSecuirityShellModel> EnRole = from Role in XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml").Descendants("Row")
                                                         select new ClsSecuirityShellModel
                                                         {
                                                             PropPubIntRoleId = int.Parse(Role.Attribute("RoleId").Value),
                                                             PropPubStrRoleStrName = Role.Attribute("Name").Value,
                                                             PropPubBoolIsActive = bool.Parse(Role.Attribute("Status").Value),
                                                             
                                                         };
            return EnRole;
        }

        /// <summary>
        /// Looks for a role with the same name, skipping the row whose id is PropPubIntRoleId, so
        /// an update that keeps its own name is not counted. The match is exact and case-sensitive.
        /// </summary>
        public bool FunPubBoolGetRoleExist()
        {
            // Check name exist
            int Xint = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml").Descendants("Row").Where(xRole => xRole.Attribute("Name").Value.ToString() == PropPubStrRoleStrName && (int.Parse(xRole.Attribute("RoleId").Value) != PropPubIntRoleId)).Count();
            if (Xint > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string FunPubStrGetRoleName(int RoleId)
        {
            // First throws InvalidOperationException when RoleId matches no row.
            string Xstr = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml").Descendants("Row").Where(xRole => int.Parse(xRole.Attribute("RoleId").Value) == RoleId).Select(xRole => xRole.Attribute("Name").Value).First();
            return Xstr;
        }

        public IEnumerable<ClsSecuirityShellModel> FunPubSelectAllActiveRoles()
        {
            // Only a Status of exactly "true" passes, so "True" is skipped. The results leave
            // PropPubBoolIsActive at its default false, and the projection runs again on each
            // enumeration.
            IEnumerable<ClsSecuirityShellModel> EnRole = from Rol in XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"/XML_Role.xml").Descendants("Row")
                                                         where Rol.Attribute("Status").Value.ToString() == "true"
                                                         select new ClsSecuirityShellModel
                                                         {
                                                             PropPubIntRoleId = int.Parse(Rol.Attribute("RoleId").Value),
                                                             PropPubStrRoleStrName = Rol.Attribute("Name").Value
                                                         };

            return EnRole;
        }
    }
}
