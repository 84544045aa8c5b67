/*
 * Authorizes a request only when it carries a named header. The requirement stores the header
 * name, and the handler checks the current request for at least one value under that name, without
 * looking at what the value is.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;
namespace iDEAL_LODR.Controllers
{
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class Authentication
    {
        public class SessionRequirement : IAuthorizationRequirement
        {
            public string SessionHeaderName { get; }

            public SessionRequirement(string sessionHeaderName)
            {
                SessionHeaderName = sessionHeaderName;
            }
        }

        public class SessionHandler : AuthorizationHandler<SessionRequirement>
        {
            private readonly IHttpContextAccessor _httpContextAccessor;

            public SessionHandler(IHttpContextAccessor httpContextAccessor)
            {
                _httpContextAccessor = httpContextAccessor;
            }

            /// <summary>
            /// Reads the request through IHttpContextAccessor, because the authorization context
            /// passed in does not expose it directly here.
            /// </summary>
            protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SessionRequirement requirement)
            {
                var request = _httpContextAccessor.HttpContext.Request;

                // Check for the presence of the specified header
                if (!request.Headers[requirement.SessionHeaderName].Any())
                {
                    // An absent header gives an empty StringValues, so Any is false. Fail marks
                    // authorization as failed even if another handler succeeds.
                    context.Fail();
                    return Task.CompletedTask;
                }

                context.Succeed(requirement);
                return Task.CompletedTask;
            }
        }
    }
}
