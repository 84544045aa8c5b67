using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using CommonClass;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

public class CustomAuthorizationFilter : IAuthorizationFilter
{
    private readonly ILogger _logger = Log.ForContext<CustomAuthorizationFilter>();

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        var httpContext = context.HttpContext;
        var userRole = httpContext.Session.GetString("Role");

        // Check User Session at Global Level
        if (httpContext.Session.GetString("LoginId") == null)
        {
            _logger.Error("Unauthorized access detected.");
            context.Result = new RedirectToActionResult("Index", "Login", null);
            return;
        }
        else
        {
            // Check User Role Permission at Global Level
            if (string.IsNullOrEmpty(userRole))
            {
                _logger.Error("User role is not set.");
                context.Result = new RedirectToActionResult("Index", "NoAccess", null);
                return;
            }
            else
            {
                string hoId = Config.Get("HOId");
                var requestPath = context.HttpContext.Request.Path.Value;
         
                // Keys use the default case-sensitive comparer, so the session Role must match a
                // key exactly; the paths are matched as prefixes below.
                var roleToPathMappings = new Dictionary<string, List<string>>
                {
                     {
                           hoId, new List<string>
                           {
                               "/*"
                           } 
                     },
                     {
                        "HO", new List<string> 
                        { 
                              "/Home", 
                              "/Dashboard",
                              "/User",
                              "/Report",
                              "/Master",
                              "/ACMData",
                              "/DataPreparation"
                        }
                     },  
                    { 
                         "User", new List<string> 
                        { 
                              "/Home/IndexSub",
                              "/User/ChangePasswordNewUser",
                              "/User/UpdatePassword",
                              "/Home/LoadSubsidiaryStatusBySubsidiary",
                              "/Dashboard",
                               "/ACMData/AcmData",
                                "/ACMData/ExportToExcelValidation",
                                "/ACMData/DownloadSampleInputFie",
                                "/ACMData/UpdateACMDetails",
                                "/ACMData/ExportToExcelRelatedParty",
                                "/ACMData/CheckACLMDetailsListByDate",
                                "/ACMData/ImportDataFile",
                                "/ACMData/DownloadExcelError",
                                "/ACMData/SubmitDataFile",
                                "/ACMData/LoadACMDataDetailsList",
                              "/Master"

                        } 
                    }
                };
                if (roleToPathMappings.ContainsKey(userRole))
                {
                    var allowedPaths = roleToPathMappings[userRole];
                  
                    if (allowedPaths.Contains("/*") ||
                     allowedPaths.Any(path => requestPath.StartsWith(path, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Access granted
                        return;
                    }
                }
                // Access denied
                _logger.Error($"Unauthorized access detected for role: {userRole}, requested path: {requestPath}");
            }
        }

        // Reached on both paths through the role check: an unknown role, or a known role whose
        // list has no matching path. The empty-role case above goes to the same no-access page.
        context.Result = new RedirectToActionResult("Index", "NoAccess", null);
    }
}
