using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class ApplicationUserRole : IdentityUserRole<long>
    {
        public virtual ApplicationRole Role { get; set; }
    }
}
