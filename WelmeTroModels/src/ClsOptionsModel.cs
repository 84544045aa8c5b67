/*
 * Reads option rows from XML_Option.xml, whose path joins the RepositoryPath and XmlDataBasePath
 * config values, and turns each Row element's attributes into an option with its rights and rank.
 * Every query method loads the file again on each call, so a change to the file is seen by the
 * next call. FunPubGetMenus builds on FunPubSelectAllOptions: it finds the user's role, pairs each
 * option with that role's access rows, and keeps menu options where the option and the role both
 * allow at least one right.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Linq;
using CommonClass;
namespace WelmeTro.Models
{
    public class ClsOptionsModel
    {
        public string OptionId { get; set; }
        public string OptionName { get; set; }
        /// <summary>
        /// FunPubSelectAllChildOptions leaves out every row where this is empty text.
        /// </summary>
        public string ParentOptionId { get; set; }
        /// <summary>
        /// Copied from the file but not used for ordering by any method here, so callers that need
        /// rank order must sort by it themselves.
        /// </summary>
        public int Rank { get; set; }
        /// <summary>
        /// These Can flags state what the option itself permits; FunPubGetMenus ANDs each with the
        /// matching flag of the role's access row.
        /// </summary>
        public bool CanNew { get; set; }
        public bool CanEdit { get; set; }
        public bool CanView { get; set; }
        public bool CanApprove { get; set; }
        public bool IsMenu { get; set; }

        /// <summary>
        /// Returns the first Row whose OptionId attribute equals the argument exactly, as an
        /// ordinal, case-sensitive match; First throws InvalidOperationException when no row
        /// matches, so callers must pass an id that exists in the file.
        /// </summary>
        public ClsOptionsModel FunPubSelectOption(string ParamStrOptionId)
        {
            ClsOptionsModel XDocOption = (from Opt in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Option.xml").Descendants("Row")
                                          where Opt.Attribute("OptionId").Value == ParamStrOptionId
                                          select new ClsOptionsModel
                                          {
                                              // A missing attribute makes .Value throw
                                              // NullReferenceException, and int.Parse or
                                              // bool.Parse throw FormatException on text they
                                              // cannot read; bool.Parse accepts only True or
                                              // False, in any letter case.
                                              OptionId = Opt.Attribute("OptionId").Value,
                                              OptionName = Opt.Attribute("OptionName").Value,
                                              ParentOptionId = Opt.Attribute("ParentOptionId").Value,
                                              Rank = int.Parse(Opt.Attribute("Rank").Value),
                                              CanNew = bool.Parse(Opt.Attribute("CanNew").Value),
                                              CanEdit = bool.Parse(Opt.Attribute("CanEdit").Value),
                                              IsMenu = bool.Parse(Opt.Attribute("IsMenu").Value),
                                              CanView = bool.Parse(Opt.Attribute("CanView").Value),
                                              CanApprove = bool.Parse(Opt.Attribute("CanApprove").Value),
                                          }).First();
            return XDocOption;
        }
        /// <summary>
        /// The file is loaded when this method runs, but rows are parsed only when the result is
        /// enumerated, so format errors surface in the caller's loop and each new enumeration
        /// builds new option objects.
        /// </summary>
        public IEnumerable<ClsOptionsModel> FunPubSelectAllOptions()
        {
            IEnumerable<ClsOptionsModel> XDocOption = from Opt in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Option.xml").Descendants("Row")
                                                      select new ClsOptionsModel
                                                      {
                                                          OptionId = Opt.Attribute("OptionId").Value,
                                                          OptionName = Opt.Attribute("OptionName").Value,
                                                          ParentOptionId = Opt.Attribute("ParentOptionId").Value,
                                                          Rank = int.Parse(Opt.Attribute("Rank").Value),
                                                          CanNew = bool.Parse(Opt.Attribute("CanNew").Value),
                                                          CanEdit = bool.Parse(Opt.Attribute("CanEdit").Value),
                                                          IsMenu = bool.Parse(Opt.Attribute("IsMenu").Value),
                                                          CanView = bool.Parse(Opt.Attribute("CanView").Value),
                                                          CanApprove = bool.Parse(Opt.Attribute("CanApprove").Value),
                                                      };
            return XDocOption;
        }
        /// <summary>
        /// Same projection as FunPubSelectAllOptions, except that rows whose ParentOptionId
        /// attribute is empty text are dropped; a row without that attribute throws during
        /// enumeration rather than being skipped.
        /// </summary>
        public IEnumerable<ClsOptionsModel> FunPubSelectAllChildOptions()
        {
            IEnumerable<ClsOptionsModel> XDocOption = from Opt in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Option.xml").Descendants("Row")
                                                      where Opt.Attribute("ParentOptionId").Value != ""
                                                      select new ClsOptionsModel
                                                      {
                                                          OptionId = Opt.Attribute("OptionId").Value,
                                                          OptionName = Opt.Attribute("OptionName").Value,
                                                          ParentOptionId = Opt.Attribute("ParentOptionId").Value,
                                                          Rank = int.Parse(Opt.Attribute("Rank").Value),
                                                          CanNew = bool.Parse(Opt.Attribute("CanNew").Value),
                                                          CanEdit = bool.Parse(Opt.Attribute("CanEdit").Value),
                                                          IsMenu = bool.Parse(Opt.Attribute("IsMenu").Value),
                                                          CanView = bool.Parse(Opt.Attribute("CanView").Value),
                                                          CanApprove = bool.Parse(Opt.Attribute("CanApprove").Value)
                                                      };
            return XDocOption;
        }
        /// <summary>
        /// Looks up the user by login id to get the role id, then filters every option through that
        /// role's access rights. For example, an option with CanNew and CanEdit true and IsMenu
        /// true, met with an access row that has HasNew false and HasEdit true, passes on edit
        /// alone and comes out with CanNew false and CanEdit true; the same option with IsMenu
        /// false is dropped whatever the rights.
        /// </summary>
        public IEnumerable<ClsOptionsModel> FunPubGetMenus(string ParamLoginId)
        {
            var UserData = new ClsUserModel().FunPubSelectUserByLoginId(ParamLoginId);
            int UserRoleId = UserData.PropPubIntRoleId;
            // This is a left join: an option the role has no access row for gets a default row
            // with the same OptionId and no rights, which the filter drops. If the role has two access rows
            // for one option, that option comes out twice.
            var temp = from vOption in new ClsOptionsModel().FunPubSelectAllOptions()
                       join vRoleAccess in new ClsRoleAccess().FunPubSelectRoleAccess(UserRoleId)
                       on vOption.OptionId equals vRoleAccess.PropPubStrOptionId
                       into joined
                       from vRoleAccess in joined.DefaultIfEmpty(
                           new ClsRoleAccess
                           {
                               PropPubIntRoleId = 0,
                               PropPubStrOptionId = vOption.OptionId,
                               PropPubIntHasEdit = false,
                               PropPubIntHasNew = false,
                               PropPubIntHasView = false
                           })
                       where ((vOption.CanNew && vRoleAccess.PropPubIntHasNew)
                           || (vOption.CanEdit && vRoleAccess.PropPubIntHasEdit)
                           || (vOption.CanView && vRoleAccess.PropPubIntHasView)
                           || (vOption.CanApprove && vRoleAccess.PropPubIntHasApprove))
                       && vOption.IsMenu == true
                       select new ClsOptionsModel
                       {
                           // The default access row copies vOption.OptionId, so this value always
                           // equals the option's own id. The new, edit, view and approve flags below need
                           // both the option and the access row to allow them.
                           OptionId = vRoleAccess.PropPubStrOptionId,
                           OptionName = vOption.OptionName,
                           ParentOptionId = vOption.ParentOptionId,
                           CanNew = vOption.CanNew && vRoleAccess.PropPubIntHasNew,
                           CanEdit = vOption.CanEdit && vRoleAccess.PropPubIntHasEdit,
                           CanView = vOption.CanView && vRoleAccess.PropPubIntHasView,
                           CanApprove = vOption.CanApprove && vRoleAccess.PropPubIntHasApprove,
                           IsMenu = vOption.IsMenu,
                           Rank = vOption.Rank
                       };
            // The filter and projection run only when the caller enumerates the result, and the
            // output keeps the file's row order, because the join keeps the order of the option
            // list rather than sorting by Rank.
            return temp;
        }
    }
}
