using System.Web.Http;

namespace Dravafen.Web.Http
{
    /// <summary>
    /// Lets a Web API action run only for users in one of the given roles.
    /// </summary>
    public class RolesAttribute : AuthorizeAttribute
    {
        public RolesAttribute(params string[] roles)
        {
            Roles = string.Join(",", roles);
        }
    }
}
