/*
 * Loads subsidiary records through ClsSqlQuerys stored-procedure calls, maps rows to
 * ClsSubsidiaryModel objects holding code, name and parent code, and builds dropdown option lists
 * from them. CheckUserDetails narrows the head-office list, read with the HOId setting, to parent
 * codes named in a delimited input. FetchAllSubsidiaries writes a selection back through an Oracle
 * stored procedure, and FunPubStrGetSuncidairyName turns pipe-separated codes into comma-separated
 * names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using CommonClass;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Primitives;
using Oracle.ManagedDataAccess.Client;
using Serilog;

namespace WelmeTro.Models
{
    public class ClsSubsidiaryModel
    {
        private readonly Serilog.ILogger logger = Log.ForContext<ClsSubsidiaryModel>();

        public string EntityCode { get; set; }
        public string PanNo { get; set; }
        public string EntityName { get; set; }
        public string RPType { get; set; }
        public string RelationshipWithRP { get; set; }
        public string CountryOfIncorporation { get; set; }
        public string ReportingCurrency { get; set; }
        public string AccountingYearEnd { get; set; }
        public string ListedEntity { get; set; }
        public string Segment { get; set; }
        public string ParentEntityCode { get; set; }
        public bool Isactive { get; set; }
        public bool EntityOff { get; set; }

        /// <summary>
        /// Dropdown options set by getUserRelatedParty and getUserParentRelatedParty, held as a
        /// deferred query over an already loaded list.
        /// </summary>
        public IEnumerable<SelectListItem> lstRelatedParty { get; set; }

        /// <summary>
        /// Runs SP_SELECT_SUBSIDARY_MASTER with the code and copies ENTITY_CODE, NAME_OF_THE_ENTITY
        /// and PARENT_RELATION from each row. Convert.ToString turns DBNull into an empty string,
        /// no rows give an empty list, and other properties keep their defaults.
        /// </summary>
        public List<ClsSubsidiaryModel> getAllRelatedParty(string Sub_Code)
        {
            ClsSqlQuerys csq = new ClsSqlQuerys();
            DataTable dt = csq.GetTable("SP_SELECT_SUBSIDARY_MASTER", Sub_Code);
            List<ClsSubsidiaryModel> Lstsubsidary = new List<ClsSubsidiaryModel>();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ClsSubsidiaryModel subsidary = new ClsSubsidiaryModel();
                    subsidary.EntityCode = Convert.ToString(dr["ENTITY_CODE"]);
                    subsidary.EntityName = Convert.ToString(dr["NAME_OF_THE_ENTITY"]);
                    subsidary.ParentEntityCode = Convert.ToString(dr["PARENT_RELATION"]);

                    Lstsubsidary.Add(subsidary);
                }
            }
            return Lstsubsidary;
        }

        /// <summary>
        /// Same mapping as getAllRelatedParty over SP_SELECT_STEP_DOWN_SUBSIDARY_MASTER, returning
        /// the rows themselves.
        /// </summary>
        public List<ClsSubsidiaryModel> getRelatedPartyCount(string Sub_Code)
        {
            ClsSqlQuerys csq = new ClsSqlQuerys();
            DataTable dt = csq.GetTable("SP_SELECT_STEP_DOWN_SUBSIDARY_MASTER", Sub_Code);
            List<ClsSubsidiaryModel> Lstsubsidary = new List<ClsSubsidiaryModel>();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ClsSubsidiaryModel subsidary = new ClsSubsidiaryModel();
                    subsidary.EntityCode = Convert.ToString(dr["ENTITY_CODE"]);
                    subsidary.EntityName = Convert.ToString(dr["NAME_OF_THE_ENTITY"]);
                    subsidary.ParentEntityCode = Convert.ToString(dr["PARENT_RELATION"]);

                    Lstsubsidary.Add(subsidary);
                }
            }
            return Lstsubsidary;
        }
        public ClsSubsidiaryModel getUserRelatedParty(string UserId, string SubType)
        {
            ClsSubsidiaryModel model = new ClsSubsidiaryModel();
            IEnumerable<ClsSubsidiaryModel> Lstsubsidary = new ClsSubsidiaryModel().getAllRelatedParty(SubType);
            // Keeps the first row per EntityCode, so rows (E1, A), (E1, B), (E2, C) give options
            // E1 to A and E2 to C.
            model.lstRelatedParty = Lstsubsidary.GroupBy(x => x.EntityCode).Select(g => g.First()).Select(x => new SelectListItem
            {
                Value = Convert.ToString(x.EntityCode),
                Text = x.EntityName
            });
            return model;
        }
        public ClsSubsidiaryModel getUserParentRelatedParty(string SubType)
        {
            ClsSubsidiaryModel model = new ClsSubsidiaryModel();
            IEnumerable<ClsSubsidiaryModel> Lstsubsidary = new ClsSubsidiaryModel().getAllRelatedParty(SubType);
            // Unlike getUserRelatedParty, repeated codes stay as separate options.
            model.lstRelatedParty = Lstsubsidary.Select(x => new SelectListItem
            {
                Value = Convert.ToString(x.EntityCode),
                Text = x.EntityName
            });
            return model;
        }

        /// <summary>
        /// Splits the input on | and comma, dropping empty pieces and trimming the rest, then
        /// returns the distinct ParentEntityCode values of head-office parties matching one of
        /// those ids, joined with |. Input "A| B,,C" gives ids A, B, C, and parties with parents A,
        /// A and D give "A". Null or empty input returns an empty string with no database call.
        /// PLINQ without AsOrdered does not keep source order, so the joined order can vary.
        /// </summary>
        public static string CheckUserDetails(string Subtype)
        {
            try
            {
                if (string.IsNullOrEmpty(Subtype))
                    return string.Empty;

                var subtypeArray = Subtype.Split(new[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries)
                                          .Select(id => id.Trim())
                                          .ToArray();

                var relatedParties = new ClsSubsidiaryModel().getAllRelatedParty(Config.Get("HOId"));

                var subIdSet = new HashSet<string>(subtypeArray);

                var parentCodes = relatedParties
                    .AsParallel()
                    .Where(x => subIdSet.Contains(x.ParentEntityCode))
                    .Select(x => x.ParentEntityCode)
                    .Distinct()
                    .ToList();

                return string.Join("|", parentCodes);
            }
            catch (Exception ex)
            {
                // The original exception is rethrown after the console message, so callers still
                // receive it.
                Console.WriteLine("Error in CheckUserDetails: " + ex.Message);
                throw; 
            }
        }

        /// <summary>
        /// Calls SP_Update_Parent_Subsidiary with the step-down selection, requested selection and
        /// user id; returns true once it runs and false on any exception, connection failures
        /// included. OracleCommand binds by position unless BindByName is set, so the three
        /// parameters must stay in the procedure's order.
        /// </summary>
        public bool FetchAllSubsidiaries(string selectedStepDownSubsidiary, string requestedSelected, string userId)
        {
            string connectionString = Config.Get("DBConnection");

            try
            {
                using (OracleConnection conn = new OracleConnection(connectionString))
                {
                    conn.Open();

                    using (OracleCommand cmd = new OracleCommand("SP_Update_Parent_Subsidiary", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.Add("p_SelectedStepDownSubsidiary", OracleDbType.Varchar2).Value = selectedStepDownSubsidiary;
                        
                        OracleParameter pRequestedSelected = new OracleParameter("p_RequestedSelected", OracleDbType.Varchar2)
                        {
                            Value = (object)requestedSelected
                        };
                        cmd.Parameters.Add(pRequestedSelected);

                        cmd.Parameters.Add("p_UserId", OracleDbType.Int32).Value = userId;

                        cmd.ExecuteNonQuery();
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// Turns pipe separators into commas before the lookup and in the returned names, so "A|B"
        /// is sent as "A,B"; EntityCode must not be null.
        /// </summary>
        public string FunPubStrGetSuncidairyName(string EntityCode)
        {

            string stepEntityCode = EntityCode.Replace('|', ',');
            return new ClsSqlQuerys().GetSubsidiaryNames(stepEntityCode).Replace('|', ',');

        }


    }
}
