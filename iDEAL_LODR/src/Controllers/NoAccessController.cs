using Microsoft.AspNetCore.Mvc;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// The page a signed-in user is sent to when the role or the access rows do not allow a page.
    /// </summary>
    public class NoAccessController : Controller
    {
        public IActionResult Index()
        {
            return View();
        }
    }
}
