using Dravafen.Automotive.Common.Data;
using Dravafen.Automotive.Common.Domain.Security;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Frame.Security
{
    /// <summary>
    /// The Identity store of the application's users, over the request's ApplicationDbContext.
    /// Every change is saved at once; the context is left to the container to dispose.
    /// </summary>
    public class ApplicationUserStore : UserStore<ApplicationUser, ApplicationRole, long, ApplicationUserLogin, ApplicationUserRole, ApplicationUserClaim>
    {
        public ApplicationUserStore(ApplicationDbContext context)
            : base(context)
        {
        }
    }
}
