using Microsoft.AspNetCore.Mvc;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// The page every action's catch sends the user to.
    /// </summary>
    public class ErrorController : Controller
    {
        public IActionResult Index()
        {
            return View();
        }
    }
}
