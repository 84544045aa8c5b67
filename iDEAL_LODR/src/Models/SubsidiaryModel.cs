/*
 * Holds one entity's master data and loads lists of entities through ClsSqlQuerys stored-procedure
 * calls. Each returned row becomes a fresh instance with code, name, login-access flag and parent
 * relation. The first three loaders differ only in the table method and procedure they call.
 * getUserRelatedParty starts from the subtypes selected for a user instead. It expands the code
 * equal to the configured HOID into every master row and resolves each other code to a single
 * ClsSubsidiaryModel entry.
 */
using WelmeTro.Models;
using CommonClass;
using System.Data;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace iDEAL_LODR.Models
{
    public class SubsidiaryModel
    {
        public int SrNo { get; set; }
        public string EntityCode { get; set; }
        public string PanNo { get; set; }
        public string EntityName { get; set; }

        public string COUNTERPARTY_ENTITY_CODE { get; set; }
        public string NAME_OF_COUNTERPARTY { get; set; }
        public string DESCRIPTION { get; set; }

        public string COUNTERPARTY_ENTITY_PAN {  get; set; }
        public string RPType { get; set; }
        public string EntityType { get; set; }
        public string RelationshipWithRP { get; set; }
        public string CountryOfIncorporation { get; set; }
        public string ReportingCurrency { get; set; }
        public string AccountingYearEnd { get; set; }
        public string ListedEntity { get; set; }
        public string Segment { get; set; }

        public string ParentEntityCode { get; set; }

        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Dates are kept as strings, so this class enforces no format; parsing is left to whoever
        /// reads them.
        /// </summary>
        public string OpeningDate { get; set; }
        public string ClosingDate { get; set; }

        public string Sub_Type { get; set; }
        public bool Active { get; set; }
        public bool IsParent { get; set; }
        public string Enabled { get; set; }
        /// <summary>
        /// The loaders below fill this from SUB_LOGIN_ACCESS.
        /// </summary>
        public bool EntityOff { get; set; }

        /// <summary>
        /// Nullable so a missing figure stays distinct from a zero amount.
        /// </summary>
        public decimal? YTD_AUD { get; set; }
        public decimal? YTD_PROV { get; set; }
        public string? Reporting_Date { get; set; }

        public string[] RequestedSelected { get; set; }
        public decimal? TurnOver { get; set; }
        public decimal? NetWorth { get; set; }

        /// <summary>
        /// SubType is passed straight to the procedure. A table with no rows gives an empty list
        /// rather than null.
        /// </summary>
        public List<SubsidiaryModel> getAllRelatedParty(string SubType)
        {
            DataTable dtComp = new ClsSqlQuerys().GetTable("SP_SELECT_SUBSIDARY_MASTER", SubType);
            List<SubsidiaryModel> retItems = new List<SubsidiaryModel>();
            if (dtComp.Rows.Count > 0)
            {
                foreach (DataRow drow in dtComp.Rows)
                {
                    SubsidiaryModel item = new SubsidiaryModel();
                    item.EntityCode = Convert.ToString(drow["ENTITY_CODE"]);
                    item.EntityName = Convert.ToString(drow["NAME_OF_THE_ENTITY"]);
                    // A NULL in SUB_LOGIN_ACCESS makes Convert.ToBoolean throw, and so does text
                    // other than "True" or "False"; NULL text columns become empty strings
                    // instead.
                    item.EntityOff = Convert.ToBoolean(drow["SUB_LOGIN_ACCESS"]);
                    item.ParentEntityCode = Convert.ToString(drow["PARENT_RELATION"]);
                    retItems.Add(item);
                }
            }
            return retItems;
        }
        /// <summary>
        /// Same row mapping as getAllRelatedParty, but rows come from GetSelTable and the stepdown
        /// procedure.
        /// </summary>
        public List<SubsidiaryModel> getSelRelatedParty(string SubType)
        {
            DataTable dtComp = new ClsSqlQuerys().GetSelTable("SP_SELECT_STEPDOWN_SUBSIDARY", SubType);
            List<SubsidiaryModel> retItems = new List<SubsidiaryModel>();
            if (dtComp.Rows.Count > 0)
            {
                foreach (DataRow drow in dtComp.Rows)
                {
                    SubsidiaryModel item = new SubsidiaryModel();
                    item.EntityCode = Convert.ToString(drow["ENTITY_CODE"]);
                    item.EntityName = Convert.ToString(drow["NAME_OF_THE_ENTITY"]);
                    item.EntityOff = Convert.ToBoolean(drow["SUB_LOGIN_ACCESS"]);
                    item.ParentEntityCode = Convert.ToString(drow["PARENT_RELATION"]);
                    retItems.Add(item);
                }
            }
            return retItems;
        }

        /// <summary>
        /// Takes no filter; GetTableAll runs the head-office procedure and every row it returns is
        /// mapped.
        /// </summary>
        public List<SubsidiaryModel> getAllRelatedPartyAll()
        {
            DataTable dtComp = new ClsSqlQuerys().GetTableAll("SP_SELECT_SUBSIDARY_MASTER_HO");
            List<SubsidiaryModel> retItems = new List<SubsidiaryModel>();
            if (dtComp.Rows.Count > 0)
            {
                foreach (DataRow drow in dtComp.Rows)
                {
                    SubsidiaryModel item = new SubsidiaryModel();
                    item.EntityCode = Convert.ToString(drow["ENTITY_CODE"]);
                    item.EntityName = Convert.ToString(drow["NAME_OF_THE_ENTITY"]);
                    item.EntityOff = Convert.ToBoolean(drow["SUB_LOGIN_ACCESS"]);
                    item.ParentEntityCode = Convert.ToString(drow["PARENT_RELATION"]);
                    retItems.Add(item);
                }
            }
            return retItems;
        }

        public IEnumerable<ClsSubsidiaryModel> getUserRelatedParty(string UserId, string subTypes)
        {
            // Only the first list from FunPubEnLiSelectSubType is used. If there is none, the
            // method returns an empty list.
            ClsSubsidiaryList SubsidiaryList = new ClsUserModel().FunPubEnLiSelectSubType(UserId, subTypes).FirstOrDefault();
            List<ClsSubsidiaryModel> retItems = new List<ClsSubsidiaryModel>();
            if (SubsidiaryList != null)
            {
                foreach (var xEle in SubsidiaryList.RequestedSelected)
                {
                    // One item is created per selected code; the head-office rows below get one each.
                    ClsSubsidiaryModel item = new ClsSubsidiaryModel();
                    // Plain string equality, so the match is ordinal and case-sensitive; any other
                    // spelling of the head-office code falls to the else branch.
                    if (xEle == Config.Get("HOID"))
                    {
                        // The head-office code itself is the subtype for the master procedure, so
                        // one code can add many entries.
                        DataTable dtComp = new ClsSqlQuerys().GetTable("SP_SELECT_SUBSIDARY_MASTER", xEle);
                        if (dtComp.Rows.Count > 0)
                        {
                            foreach (DataRow drow in dtComp.Rows)
                            {
                                // Each row gets its own item, so every entity keeps its own
                                // values in the list.
                                item = new ClsSubsidiaryModel();
                                item.EntityCode = Convert.ToString(drow["ENTITY_CODE"]);
                                item.EntityName = Convert.ToString(drow["NAME_OF_THE_ENTITY"]);
                                item.EntityOff = Convert.ToBoolean(drow["SUB_LOGIN_ACCESS"]);
                                retItems.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // The entries are turned into Value/Text pairs so the selected code can be
                        // looked up by Value.
                        var xSubsidiaries = new ClsSubsidiaryModel().getAllRelatedParty(xEle).Select(x => new SelectListItem()
                        {
                            Value = Convert.ToString(x.EntityCode),
                            Text = x.EntityName
                        }).ToList();
                        // First() throws InvalidOperationException when no entry has Value equal
                        // to xEle. For example, selecting "X" with an entry ("X", "Alpha") yields
                        // code "X" and name "Alpha".
                        item.EntityCode = xSubsidiaries.Where(xRole => xRole.Value == xEle).Select(xRole => xRole.Value).First();
                        item.EntityName = xSubsidiaries.Where(xRole => xRole.Value == xEle).Select(xRole => xRole.Text).First();
                        // Non-head-office entries get EntityOff true without reading
                        // SUB_LOGIN_ACCESS, unlike the head-office rows above.
                        item.EntityOff = true;
                        retItems.Add(item);
                    }
                }
            }
            return retItems;
        }
    }
    /// <summary>
    /// A flat row of reporting status per party and counterparty, with the updater and a status
    /// text.
    /// </summary>
    public class SubsidiaryStatus
    {
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime REPORTING_DATE { get; set; }
        public string NAME_OF_PARTY { get; set; }
        public string NAME_OF_COUNTER_PARTY { get; set; }
        public string UPDATED_BY { get; set; }
        public string STATUS { get; set; }
    }

    /// <summary>
    /// Minimal user record carrying only an id, name and email.
    /// </summary>
    public class UserModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
