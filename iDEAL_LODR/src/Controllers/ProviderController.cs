/*
 * Serves the provider administration pages: a list view, an edit form with its post handler, a
 * duplicate-name check and a connection test that answers with JSON. Each page action first checks
 * the session login and role access, then loads data through the model classes and an XML
 * repository whose path comes from configuration. The edit post runs its checks in a fixed order:
 * access, the optional rule-driven field validation, connection-string syntax, then name
 * uniqueness. Only when all of these pass does it update the provider and write an audit record.
 * Any unexpected exception is logged and sends the user to the error page.
 */
#region USINGS
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using CommonClass;
using WelmeTro.Models;
using WelmeTro;
#endregion

#region NAMESPACE_INCLUDE
using iDEAL_LODR.Models;
using Serilog;
#endregion
namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// The filter is resolved from dependency injection per request, so CustomAuthorizationFilter
    /// must be registered as a service or every action here fails.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class ProviderController : Controller
    {
        /// <summary>
        /// Serilog logger tagged with this controller's type as the source context.
        /// </summary>
        private readonly ILogger logger = Log.ForContext<ProviderController>();

        #region INHERIT_MEMBER_VARIABLE
        /// <summary>
        /// Lists providers, building the page model from the caller's role flags, menu options and
        /// all providers.
        /// </summary>
        public IActionResult Provider()
        {
            try
            {

                ClsRoleAccess roleAccessObj = new ClsRoleAccess().FunPubIsAccessible(HttpContext.Session.GetString("LoginId").ToString(), ControllerContext.RouteData.Values["Controller"].ToString());
                // The page opens if the role grants at least one of new, edit or view; with none
                // set the user goes to the NoAccess page.
                if (!roleAccessObj.PropPubIntHasNew && !roleAccessObj.PropPubIntHasEdit && !roleAccessObj.PropPubIntHasView)
                {
                    logger.Information("NoAccess to PropPubIntHasNew Nor PropPubIntHasEdit Nor  PropPubIntHasView");
                    return RedirectToAction("Index", "NoAccess");
                }
                ClsProviderListModel objLocClsProviderListModel = new();

                // The flags are copied onto the model so the view can decide which actions to
                // offer.
                objLocClsProviderListModel.PropPubHasNew = roleAccessObj.PropPubIntHasNew;
                objLocClsProviderListModel.PropPubHasEdit = roleAccessObj.PropPubIntHasEdit;
                objLocClsProviderListModel.PropPubHasView = roleAccessObj.PropPubIntHasView;
                objLocClsProviderListModel.PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(HttpContext.Session.GetString("LoginId").ToString());
                objLocClsProviderListModel.PropPubEnProviderMod = new ClsProviderModel().FunPubSelectProviders();
                return View(objLocClsProviderListModel);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Provider Index, Error in ProviderController/Index");
                return RedirectToAction("Index", "Error");
            }
        }        

        /// <summary>
        /// Loads one provider for editing; the id is passed as a string to the model lookup.
        /// </summary>
        public ActionResult Edit(int ProviderId)
        {
            try
            {
                if (HttpContext.Session.GetString("LoginId") == null)
                {
                    return RedirectToAction("Login", "Login");
                }
                ClsProviderModel objLocClsProviderModel = new ClsProviderModel().FunPubSelectProviders(ProviderId.ToString());
                // Builds the provider-type dropdown from the database provider list, using the
                // name as both value and text and preselecting the entry equal to the stored type.
                objLocClsProviderModel.PropPubEnProviderType = new ClsDBProvider().FunPubCDPSelect().AsEnumerable().Select(dar => new SelectListItem { Value = dar.PropPubStrProviderName, Text = dar.PropPubStrProviderName, Selected = dar.PropPubStrProviderName == objLocClsProviderModel.PropPubStrProviderType });
                return View(objLocClsProviderModel);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Get Provider Edit, Error in ProviderController/Edit ProviderId={@ProviderId}", ProviderId);
                return RedirectToAction("Index", "Error");
            }
        }

        /// <summary>
        /// Returns true when no other provider row carries the same name, compared after trimming
        /// and upper-casing, and false when one does.
        /// </summary>
        public bool ProviderNameIsExists(string ProviderName, int ProviderId)
        {
            try
            {
                XDocument xDocProviders  = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Providers.xml");
                // An id of 0 means a new provider, so any row with the name counts; for example an
                // existing "Main" makes " main " return false.
                if (ProviderId == 0)
                {
                    var xml2 = xDocProviders.Descendants("Row").Where(xml2 => xml2.Attribute("ProviderName").Value.Trim().ToUpper() == ProviderName.Trim().ToUpper());
                    int Cnt2 = xml2.Count();

                    if (Cnt2 > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // For an existing provider its own row is skipped, so keeping the name passes
                    // while taking another row's name fails.
                    var xml2 = xDocProviders.Descendants("Row").Where(xml2 => xml2.Attribute("ProviderName").Value.Trim().ToUpper() == ProviderName.Trim().ToUpper() && int.Parse(xml2.Attribute("ProviderId").Value) != ProviderId);
                    int Cnt2 = xml2.Count();

                    if (Cnt2 > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in ProvideNameIsExists() method. ProviderName={pname} ProviderId={pid}", ProviderName, ProviderId);
                // A failed load or parse returns false, which the edit post treats the same as a
                // taken name.
                return false;
            }
        }

        [HttpPost]
        public ActionResult Edit(int ProviderId, ClsProviderModel Obj)
        {
            try
            {

                // Uses the overload that checks the specific "Edit" right for this controller.
                if (!new ClsRoleAccess().FunPubIsAccessible(HttpContext.Session.GetString("LoginId"), "Edit", ControllerContext.RouteData.Values["Controller"].ToString()))
                {
                    return RedirectToAction("Index", "NoAccess");
                }


                // Convert.ToBoolean accepts only true/false text; any other value throws and
                // reaches the outer catch, while a missing setting reads as false and skips
                // validation.
                bool BLOCK_ServerCheck = Convert.ToBoolean(Config.Get("ServerCheck"));
                if (BLOCK_ServerCheck)
                {
                    #region Server Side Validation
                    string controlName = "";
                    string attributeData = "";
                    string ControlErrMsg = "";
                    int intValidateType = 0;
                    int intLength = 0;
                    bool boolServerSideValiatationResult = true;

                    ClsValidateData obj_ClsValidation = new ClsValidateData();
                    IEnumerable<XElement> fieldsxml = new List<XElement>();
                    XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_ValidateMaster.xml");
                    // Validation rules are rows of the shared XML file, filtered to the PROVIDER
                    // menu and to rows marked active.
                    fieldsxml = from fields in xdoc.Element("Document").Elements("Row")
                                where fields.Attribute("Menu").Value.ToUpper() == "PROVIDER" && fields.Attribute("Active").Value.ToUpper() == "TRUE"
                                select fields;
                    foreach (XElement dr in fieldsxml)
                    {
                        controlName = dr.Attribute("ControlName").Value;
                        intValidateType = Convert.ToInt32(dr.Attribute("ValidateType").Value);
                        intLength = Convert.ToInt32(dr.Attribute("Length").Value);
                        ControlErrMsg = dr.Attribute("ErrorMsg").Value;
                        // Reads the posted value by reflection, so ControlName must match a
                        // property of ClsProviderModel exactly; an unmatched name throws and
                        // reaches the outer catch.
                        attributeData = Convert.ToString(Obj.GetType().GetProperty(controlName).GetValue(Obj, null));
                        boolServerSideValiatationResult = obj_ClsValidation.fn_Validate(attributeData, intValidateType, intLength);

                        if (boolServerSideValiatationResult == false)
                        {
                            ModelState.AddModelError(controlName, ControlErrMsg);
                            // Stops at the first failing rule, so at most one field error is shown
                            // per post.
                            break;
                        }
                    }
                    if (!boolServerSideValiatationResult)
                    {
                        // Before the form is shown again, the menu and type lists are rebuilt so
                        // the view still has its navigation and dropdown.
                        Obj.FunPubSelectProviders(ProviderId.ToString());
                        Obj.PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(HttpContext.Session.GetString("LoginId"));
                        Obj.PropPubEnProviderType = new ClsDBProvider().FunPubCDPSelect().AsEnumerable().Select(dar => new SelectListItem { Value = dar.PropPubStrProviderName, Text = dar.PropPubStrProviderName, Selected = dar.PropPubStrProviderName == Obj.PropPubStrProviderType });
                        
                        return View(Obj);
                    }
                    #endregion  Server Side Validation Ended
                }

                try
                {
                    // DbConnectionStringBuilder throws ArgumentException when the text is not
                    // valid key=value syntax; only the syntax is checked here and no connection is
                    // opened.
                    DbConnectionStringBuilder tst = new DbConnectionStringBuilder();
                    tst.ConnectionString = Obj.PropPubStrConnectionString;
                }
                catch (ArgumentException aex)
                {
                    logger.Error(aex, "Issue with connecting string.");
                    Obj.FunPubSelectProviders(ProviderId.ToString());
                    Obj.PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(HttpContext.Session.GetString("LoginId"));
                    Obj.PropPubEnProviderType = new ClsDBProvider().FunPubCDPSelect().AsEnumerable().Select(dar => new SelectListItem { Value = dar.PropPubStrProviderName, Text = dar.PropPubStrProviderName, Selected = dar.PropPubStrProviderName == Obj.PropPubStrProviderType });
                    ModelState.AddModelError("Provider", "Provide valid connection string.");
                    return View(Obj);
                }

                // The name check runs after both validations, so the XML is read only for
                // otherwise valid posts.
                if (ProviderNameIsExists(Obj.PropPubStrProviderName, ProviderId))
                {
                    Obj.FunPubUpdateProvider(ProviderId);

                    // Audit field names and values are matched by position; both arrays must keep
                    // the same order and length.
                    string[] strAuditFieldName = { "ProviderId", "ProviderName", "ConnectionString", "ProviderType", "IsActive" };
                    string[] strAuditFieldValue = { ProviderId.ToString(), Obj.PropPubStrProviderName, Obj.PropPubStrConnectionString, Obj.PropPubStrProviderType, Obj.PropPubBoolIsActive.ToString() };
                    new ClsAudit(ControllerContext.RouteData.Values["Controller"].ToString(), ClsAudit.auditType.Update, HttpContext.Session.GetString("LoginId"), "Provider Updated ", strAuditFieldName, strAuditFieldValue).FunPubInsertAudit();
                    // After a successful update the user returns to the provider list.
                    return RedirectToAction("Provider", "Provider");
                }
                else
                {
                    // A taken name redisplays the form with the type dropdown reloaded.
                    Obj.FunPubSelectProviders(ProviderId.ToString());
                    Obj.PropPubEnProviderType = new ClsDBProvider().FunPubCDPSelect().AsEnumerable().Select(dar => new SelectListItem { Value = dar.PropPubStrProviderName, Text = dar.PropPubStrProviderName, Selected = dar.PropPubStrProviderName == Obj.PropPubStrProviderType });
                    return View(Obj);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Post Provider Edit, Error in ProviderController/Edit ProviderId={ProviderId}", ProviderId);
                return RedirectToAction("Index", "Error");
            }
        }

        /// <summary>
        /// Called by the page to test a connection string against the chosen provider type; it
        /// always answers with JSON whose Data is true or false.
        /// </summary>
        public IActionResult TestConnection(string ConnStr, string DBProvider, string Value)
        {
            bool IsConnValid = false;
            try
            {
                // ClsSqlQuerys does the actual check, and its result is returned unchanged.
                IsConnValid = new ClsSqlQuerys().FunPubBoolCheckConnection(ConnStr, DBProvider);

                return Json(new { Data = IsConnValid });
            }
            catch (Exception ex)
            {
                // Value takes no part in the check and only appears in this log entry.
                logger.Error(ex, "Provider Connection Failed, Error in ProviderController/TestConnection. DBProvider={DBProvider} Valu={Valu}", DBProvider, Value);
                // A thrown exception reports false, the same answer as an unreachable database.
                return Json(new { Data = IsConnValid });
            }
        }



        #endregion
    }

}
