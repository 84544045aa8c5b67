/*
 * Reads one user's history from an XML file and turns each matching row into a ClsUserHistory
 * object. The path joins two config values with a fixed file name. Rows are matched on their
 * UserId attribute; required attributes are parsed and optional ones default to empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsUserHistory
    {
        /// <summary>
        /// Get Set UserId
        /// </summary>
        public int PropPubStrUserId { get; set; }

        /// <summary>
        /// Ge Set Status
        /// </summary>
        public bool PropPubBoolStatus { get; set; }

        /// <summary>
        /// Get Set ActionBy
        /// </summary>
        public string PropPubStrActionBy { get; set; }

        /// <summary>
        /// Get Set ActionDate
        /// </summary>
        public string PropPubStrActionDate { get; set; }

        /// <summary>
        /// Get Set Modified By
        /// </summary>
        public string PropPubStrModifiedBy { get; set; }

        /// <summary>
        /// Get Set Modified Date
        /// </summary>
        public string PropPubStrModifiedDate { get; set; }

        /// <summary>
        /// Get Set Remark
        /// </summary>
        public string PropPubStrRemark { get; set; }

        /// <summary>
        /// Method for User History
        /// </summary>
        /// <returns>List of User History</returns>
        public List<ClsUserHistory> FunPubUserHistory(string Id)
        {
            // The whole file is loaded here, but the Where filter only runs during the foreach
            // below. Matching is an exact string comparison, so an Id of "07" does not match a row
            // whose UserId is "7". A row with no UserId attribute throws a NullReferenceException.
            var objXmlLoaded = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_UserHistory.xml").Descendants("Row").Where(Usr => Usr.Attribute("UserId").Value == Id).Select(xForm => xForm);
            List<ClsUserHistory> objClsUserHistoryList = new List<ClsUserHistory>();
            foreach (var objAttribute in objXmlLoaded)
            {
                ClsUserHistory objClsUserHistoryMod = new ClsUserHistory();
                // UserId, Status, ActionBy and ActionDate are required, and a missing attribute
                // throws. A UserId that is not an integer, or a Status other than true or false in
                // any case, throws a FormatException.
                objClsUserHistoryMod.PropPubStrUserId =Convert.ToInt32(objAttribute.Attribute("UserId").Value);
                objClsUserHistoryMod.PropPubBoolStatus = Convert.ToBoolean(objAttribute.Attribute("Status").Value);
                objClsUserHistoryMod.PropPubStrActionBy = objAttribute.Attribute("ActionBy").Value;
                objClsUserHistoryMod.PropPubStrActionDate = objAttribute.Attribute("ActionDate").Value;
                objClsUserHistoryMod.PropPubStrModifiedBy = objAttribute.Attribute("ModifiedBy") != null ? objAttribute.Attribute("ModifiedBy").Value : string.Empty;
                objClsUserHistoryMod.PropPubStrModifiedDate = objAttribute.Attribute("ModifiedDate") != null ? objAttribute.Attribute("ModifiedDate").Value : string.Empty;
                // The remark is read from the RoleRemark attribute.
                objClsUserHistoryMod.PropPubStrRemark = objAttribute.Attribute("RoleRemark") != null ? objAttribute.Attribute("RoleRemark").Value : string.Empty;
                objClsUserHistoryList.Add(objClsUserHistoryMod);
            }
            // Empty list when no row matches.
            return objClsUserHistoryList;
        }

    }
}
