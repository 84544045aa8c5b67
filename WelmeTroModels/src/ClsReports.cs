/*
 * Reads return and report definitions from XML_Reports.xml under the configured repository path.
 * Return elements become ClsReturn objects, and Row elements become small ClsReports entries.
 * Every method reloads the file with XDocument.Load and keeps no cached state, so changes on disk
 * show up on the next call. FunPubSelect builds one full return and, when it has an XSD path, adds
 * presentation link bases from a per-return folder; the list methods fill fewer properties.
 * FunPubSelectAllActiveReportsByLoginId uses the user's role to choose between a category-filtered
 * list of active returns and FunPubSelectAllActiveReports.
 */
using System;
using System.Linq;
using CommonClass;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using Serilog;
using TaxonomyLoader;

namespace WelmeTro.Models
{
    /// <summary>
    /// Serves both as a small report record (Id, name, role, active flag) and as the reader whose
    /// methods return those records or ClsReturn objects.
    /// </summary>
    public class ClsReports : ClsMasterModel
    {
        //To log
        private readonly ILogger logger = Log.ForContext<ClsReturn>();
    
        //XML Database Path of Returns
        readonly string PriConstStrDataRepoPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");
        /// <summary>
        /// Both paths join RepositoryPath and XmlDataBasePath with no separator added, so the
        /// configured values must carry their own. This one names the shared XML_Reports.xml; the
        /// field above is the folder that per-return subfolders hang from.
        /// </summary>
        readonly string PriConstStrReturnPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Reports.xml";
    
    
        //Properties
        public int PropPubIntId { get; set; }
        public string PropPubStrName { get; set; }
        /// <summary>
        /// Only FunPubSelectAllActiveReports sets this, from the RoleId attribute; the admin branch
        /// of FunPubSelectAllActiveReportsByLoginId leaves it at 0.
        /// </summary>
        public int PropPubRoleId { get; set; }
        public bool PropPubBoolIsActive { get; set; }  

        /// <summary>
        /// Returns the fully populated return whose Id attribute equals ParamIntId. Every Return's
        /// Id goes through int.Parse, so a Return lacking a numeric Id throws before any match.
        /// Name, namespaces, PeriodId, XSDPath, Version, Href and Status throw when absent. DueDays
        /// defaults to 0, the Is* flags to false, and TblPath, TblGlPath and RepFreq to an empty
        /// string.
        /// </summary>
        public ClsReturn FunPubSelect(int ParamIntId)
        {
            //XML Database
            XDocument OpenXDB = XDocument.Load(PriConstStrReturnPath);

            //Select All the Returns
            var XDBSelect = from xele in OpenXDB.Descendants("Return")
                            where int.Parse(xele.Attribute("Id").Value) == ParamIntId
                            select xele;

            // Count and the later First each enumerate the lazy query, so the Return elements are
            // scanned twice. Zero matches and duplicate Ids both throw here: with Returns 1001,
            // 1002, 1001 in file order, asking for 1001 throws, and the message lists
            // 1001,1002,1001.
            if (XDBSelect.Count() != 1) //Throw Exception if In-Valid Return Id
                throw new Exception("In-valid Return Id! " + ParamIntId.ToString() + ",Possible Returns are: " + string.Join(",",OpenXDB.Descendants("Return").Select(a => a.Attribute("Id").Value).ToArray()));

            else
            {
                //Get the First one max 1, because of Cross Checked in previous code 
                ClsReturn OBJClsReturn = (from b in XDBSelect
                                    select new ClsReturn()
                                    {
                                        //Select Id & Name
                                        PropPubIntId = ParamIntId,
                                        PropPubStrName = b.Attribute("Name").Value,

                                        //Taxonomy
                                        PropPubStrInstanceNameSpace = b.Attribute("InstanceNameSpace").Value,
                                        PropPubStrTaxonomyNameSpace = b.Attribute("TaxonomyNameSpace").Value,
                                        
                                        //Period
                                        PropPubIntPeriodId = int.Parse(b.Attribute("PeriodId").Value),
                                        PropPubIntDueDays = b.Attribute("DueDays") == null ? 0 : int.Parse(b.Attribute("DueDays").Value),

                                        //XSD
                                        PropPubStrXSDPath = b.Attribute("XSDPath").Value,
                                        PropPubStrVersion = b.Attribute("Version").Value,

                                        PropPubStrHref = b.Attribute("Href").Value,

                                        PropPubBoolIsActive = Convert.ToBoolean(b.Attribute("Status").Value),
                                        PropPubBoolIsLargeValidator = (b.Attribute("IsLargeValidator") != null && Convert.ToBoolean(b.Attribute("IsLargeValidator").Value) == true),
                                        PropPubBoolIsRBIValidation = (b.Attribute("IsRBIValidation") != null && Convert.ToBoolean(b.Attribute("IsRBIValidation").Value)),
                                        PropPubBoolIsEncryptionReq = (b.Attribute("IsEncryptionReq") != null && Convert.ToBoolean(b.Attribute("IsEncryptionReq").Value) == true),
                                        PropPubBoolIsSchCalcValidation = (b.Attribute("IsSchCalValidation") != null && Convert.ToBoolean(b.Attribute("IsSchCalValidation").Value) == true),
                                        PropPubBoolIsFormulaValidation = (b.Attribute("IsFormulaValidation") != null && Convert.ToBoolean(b.Attribute("IsFormulaValidation").Value) == true),
                                        
                                        //TBL
                                        PropPubBoolIsTBL = (b.Attribute("IsTBL") != null && Convert.ToBoolean(b.Attribute("IsTBL").Value)),
                                        PropPubStrTLBPath = b.Attribute("TblPath") == null ? "" : b.Attribute("TblPath").Value,
                                        PropPubStrTLBGLPath = b.Attribute("TblGlPath") == null ? "" : b.Attribute("TblGlPath").Value,

                                        //CIMS
                                        PropPubBoolIsCims = (b.Attribute("IsCims") != null && Convert.ToBoolean(b.Attribute("IsCims").Value)),

                                        //Reporting Frequency
                                        PropPubStrReportingFreq = (b.Attribute("RepFreq") == null) ? "" : b.Attribute("RepFreq").Value

                                    }).First();
                //If XSD Path is given then only select Presentation Link Bases
                if (OBJClsReturn.PropPubStrXSDPath != null && OBJClsReturn.PropPubStrXSDPath != string.Empty)
                {
                    //XML Database
                    XDocument OpenXDBPL = XDocument.Load(PriConstStrDataRepoPath + ParamIntId.ToString() + "\\PreLnkBases.xml");
                    //Select all pre link bases
                    OBJClsReturn.PropPubLstPreLnkBase = (from a in OpenXDBPL.Descendants("PreLnkBase")
                                                         select new ClsPreLnkBase()
                                                         {
                                                             //Select PreLnkBase and assign
                                                             PropPubIntId = int.Parse(a.Attribute("Id").Value),
                                                             PropPubStrName = a.Attribute("Name").Value,
                                                             PropPubStrRoleURI = a.Attribute("RoleURI").Value,
                                                             PropPubBoolIsSelected = bool.Parse(a.Attribute("IsSelected").Value),
                                                             PropPubBoolIsPriEleVert = bool.Parse(a.Attribute("IsPriEleVert").Value),
                                                             PropPubLstDimDoms = new ClsDimDoms().FunPubSelectByPreLnkBaseRoleURI(ParamIntId, a.Attribute("RoleURI").Value),
                                                             PropPubBoolIsScenario = bool.Parse(a.Attribute("IsScenario").Value),
                                                             PropPubBoolIsClmnMap = bool.Parse(a.Attribute("IsClmnMap").Value),
                                                             PropPubBoolIsZAxis = a.Attribute("IsZAxis") != null ? bool.Parse(a.Attribute("IsZAxis").Value) : false,
                                                         });
                }
                // When XSDPath is non-empty, link bases come from PreLnkBases.xml in a subfolder
                // named after the Id; Id 1001 reads the data path followed by
                // 1001\PreLnkBases.xml. That projection is lazy, so each ClsPreLnkBase, including
                // its ClsDimDoms lookup by RoleURI, is built only when the sequence is enumerated.
                // An empty XSDPath leaves PropPubLstPreLnkBase unassigned here.
                return OBJClsReturn;
            }
        }

        //Select all Returns
        public IEnumerable<ClsReturn> FunPubSelectAll()
            => (from ele in XDocument.Load(PriConstStrReturnPath).Descendants("Return")
                   select new ClsReturn()
                   {
                       // The file loads when FunPubSelectAll is called, but each Return is
                       // converted only as the caller enumerates, so parse errors surface then.
                       // Unlike FunPubSelect, it leaves TblPath, TblGlPath, IsCims, RepFreq and
                       // the link bases unset.
                       PropPubIntId = int.Parse(ele.Attribute("Id").Value),
                       PropPubStrName = ele.Attribute("Name").Value,

                       //Taxonomy
                       PropPubStrInstanceNameSpace = ele.Attribute("InstanceNameSpace").Value,
                       PropPubStrTaxonomyNameSpace = ele.Attribute("TaxonomyNameSpace").Value,

                       //Period
                       PropPubIntPeriodId = int.Parse(ele.Attribute("PeriodId").Value),
                       PropPubIntDueDays = ele.Attribute("DueDays") == null ? 0 : int.Parse(ele.Attribute("DueDays").Value),

                       //XSD
                       PropPubStrXSDPath = ele.Attribute("XSDPath").Value,
                       PropPubStrVersion = ele.Attribute("Version").Value,
                       PropPubStrHref = ele.Attribute("Href").Value,
                       PropPubBoolIsActive = Convert.ToBoolean(ele.Attribute("Status").Value),
                       PropPubBoolIsLargeValidator = (ele.Attribute("IsLargeValidator") != null && Convert.ToBoolean(ele.Attribute("IsLargeValidator").Value) == true),
                       PropPubBoolIsRBIValidation = (ele.Attribute("IsRBIValidation") != null && Convert.ToBoolean(ele.Attribute("IsRBIValidation").Value) == true),
                       PropPubBoolIsEncryptionReq = (ele.Attribute("IsEncryptionReq") != null && Convert.ToBoolean(ele.Attribute("IsEncryptionReq").Value) == true),
                       PropPubBoolIsSchCalcValidation = (ele.Attribute("IsSchCalValidation") != null && Convert.ToBoolean(ele.Attribute("IsSchCalValidation").Value) == true),
                       PropPubBoolIsFormulaValidation = (ele.Attribute("IsFormulaValidation") != null && Convert.ToBoolean(ele.Attribute("IsFormulaValidation").Value) == true),

                       //TBL
                       PropPubBoolIsTBL = (ele.Attribute("IsTBL") != null && Convert.ToBoolean(ele.Attribute("IsTBL").Value))
                   });

        /// <summary>
        /// Returns the highest Return Id, or 1000 when the store has no Return elements; Ids 1001
        /// and 1004 give 1004.
        /// </summary>
        public int MaxReturnId()
        {
            IEnumerable<XElement> XDB = XDocument.Load(PriConstStrReturnPath).Descendants("Return");
            // Count and Max each walk the loaded tree, and a non-numeric Id makes Max throw.
            return XDB.Count() == 0 ? 1000 : XDB.Max(ele => int.Parse(ele.Attribute("Id").Value));
        }


        /// <summary>
        /// Lists active reports for a login id. A user whose role differs from the configured
        /// AdminRoleId gets the Row entries with RPTId 2 through FunPubSelectAllActiveReports. A
        /// user with that role gets the active Returns whose Ids appear in their category's form
        /// list.
        /// </summary>
        public IEnumerable<ClsReports> FunPubSelectAllActiveReportsByLoginId(string LoginId)
        {
            ClsUserModel userModel = new ClsUserModel().FunPubSelectUserByLoginId(LoginId);

            if (int.Parse(Config.Get("AdminRoleId")) != userModel.PropPubIntRoleId)
            {
                return FunPubSelectAllActiveReports(2);
            }
            else
            {
                XDocument openXDB = XDocument.Load(PriConstStrReturnPath);

                // The category's forms string is split on '|' and joined to Return Ids by exact
                // string comparison. "1001|1003" matches only Returns 1001 and 1003, a padded
                // entry such as " 1003" matches nothing, and an Id listed twice yields its Return
                // twice. Only Id and Name are filled, and the query runs when enumerated.
                return from a in new ClsCategoryModel().FunPubStrGetFormsByCategoryId(userModel.PropPubIntCategoryId).Split('|')
                        join Frm in openXDB.Descendants("Return")
                        on a equals Frm.Attribute("Id").Value
                        where bool.Parse(Frm.Attribute("Status").Value) == true
                        select new ClsReports
                        {
                            PropPubIntId = Convert.ToInt32(Frm.Attribute("Id").Value),
                            PropPubStrName = Frm.Attribute("Name").Value
                        };
            }
        }

        //Select only those data who Status is true
        public IEnumerable<ClsReports> FunPubSelectAllActiveReports(int RptId)
        {

            // Filters Row elements rather than Return elements, keeping those whose RPTId equals
            // RptId and whose Status parses as true; bool.Parse throws on text other than true or
            // false.
            IEnumerable<XElement> lstReturns = from xml2 in XDocument.Load(PriConstStrReturnPath).Descendants("Row")
                                   where Convert.ToInt32(xml2.Attribute("RPTId").Value) == RptId && bool.Parse(xml2.Attribute("Status").Value) == true
                                   select xml2;
            // The loop copies matches into a list, so a Row missing Id, Name or RoleId throws
            // inside this method rather than at the caller.
            List<ClsReports> lstReports = new List<ClsReports>();

            foreach (XElement ele in lstReturns)
            {
                ClsReports report = new ClsReports();
                report.PropPubIntId = Convert.ToInt32(ele.Attribute("Id").Value);
                report.PropPubStrName = ele.Attribute("Name").Value;
                report.PropPubRoleId = Convert.ToInt32(ele.Attribute("RoleId").Value);
                report.PropPubBoolIsActive = Convert.ToBoolean(ele.Attribute("Status").Value);
                lstReports.Add(report);
            }

            return lstReports;
        }

        /// <summary>
        /// Select all Active Returns
        /// </summary>
        /// <param name="RType">received type of return</param>
        /// <returns type='IEnumerable<ClsReturn>'>IEnumerable<ClsReturn>.</returns>
        internal IEnumerable<ClsReturn> FunPubSelectAllActiveForms(string RType)
        {
            // The list is declared outside the try so the catch path can still return it.
            List<ClsReturn> lstReturn = new List<ClsReturn>();
            //XML Database
            try
            {
                IEnumerable<System.Xml.Linq.XElement> rse = null;
                XDocument OpenXDB = XDocument.Load(PriConstStrReturnPath);
                // RType is compared as exact text. "false" keeps active non-CIMS returns, "true"
                // keeps active CIMS returns, and anything else, including "False" or null, keeps
                // all active returns. A missing IsCims attribute counts as false.
                if (RType == "false")
                {
                    //Select All the Active Returns which are not CIMS
                    rse = from r in OpenXDB.Descendants("Return")
                          where (bool.Parse(r.Attribute("Status").Value) == true && bool.Parse((r.Attribute("IsCims")) == null ? "false" : r.Attribute("IsCims").Value) == false)
                          select r;
                }
                else if (RType == "true")
                {
                    rse = from r in OpenXDB.Descendants("Return")
                          where (bool.Parse(r.Attribute("Status").Value) == true && bool.Parse((r.Attribute("IsCims")) == null ? "false" : r.Attribute("IsCims").Value) == true)
                          select r;
                }
                else
                {
                    //Select All the Active Returns
                    rse = from xForm in OpenXDB.Descendants("Return")
                          where bool.Parse(xForm.Attribute("Status").Value) == true
                          select xForm;
                }




                // Enumerating here runs the chosen filter, so a malformed Status or IsCims value
                // throws inside this loop.
                foreach (XElement ele in rse)
                {
                    // Only these properties are filled; the encryption, schedule calculation and
                    // formula flags and the TBL paths keep their defaults.
                    ClsReturn retrnInfo = new ClsReturn();
                    retrnInfo.PropPubIntId = Convert.ToInt32(ele.Attribute("Id").Value);
                    retrnInfo.PropPubStrName = ele.Attribute("Name").Value;
                    retrnInfo.PropPubIntPeriodId = Convert.ToInt32(ele.Attribute("PeriodId").Value);
                    retrnInfo.PropPubIntDueDays = ele.Attribute("DueDays") == null ? 0 : Convert.ToInt32(ele.Attribute("DueDays").Value);
                    retrnInfo.PropPubStrTaxonomyNameSpace = ele.Attribute("TaxonomyNameSpace").Value;
                    retrnInfo.PropPubStrXSDPath = ele.Attribute("XSDPath").Value;
                    retrnInfo.PropPubStrInstanceNameSpace = ele.Attribute("InstanceNameSpace").Value;
                    retrnInfo.PropPubBoolIsActive = Convert.ToBoolean(ele.Attribute("Status").Value);
                    retrnInfo.PropPubBoolIsLargeValidator = ele.Attribute("IsLargeValidator") != null && Convert.ToBoolean(ele.Attribute("IsLargeValidator").Value);
                    retrnInfo.PropPubBoolIsRBIValidation = (ele.Attribute("IsRBIValidation") != null && Convert.ToBoolean(ele.Attribute("IsRBIValidation").Value));
                    retrnInfo.PropPubBoolIsTBL = ele.Attribute("IsTBL") != null && Convert.ToBoolean(ele.Attribute("IsTBL").Value);
                    retrnInfo.PropPubBoolIsCims = ele.Attribute("IsCims") != null && Convert.ToBoolean(ele.Attribute("IsCims").Value);                    
                    retrnInfo.PropPubStrVersion = ele.Attribute("Version").Value;
                    retrnInfo.PropPubStrHref = ele.Attribute("Href").Value;

                    lstReturn.Add(retrnInfo);
                }
            }

            //Catch Exception
            catch (Exception ex)
            {
                // Any failure, including a missing file, is logged and swallowed; the list then
                // holds the returns converted before the failure, possibly none.
                logger.Error(ex, "Unknow error while processing FunPubSelectAllActiveForms().");
            }

            return lstReturn;
        }
    }
}
