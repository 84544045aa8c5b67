/*
 * Serves the masters page view, and every request to it first passes through the custom
 * authorization filter attached to the class.
 */
using Microsoft.AspNetCore.Mvc;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Security.Principal;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using System.Security.Cryptography;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json.Linq;
using iDEAL_LODR.Models;

namespace iDEAL_LODR.Controllers
{
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class MastersController: Controller
    {
        /// <summary>
        /// Returns the default view with no model.
        /// </summary>
        public IActionResult Masters()
        {
            return View();
        }
    }
}
