using Microsoft.AspNet.Identity.EntityFramework;
using Newtonsoft.Json;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class ApplicationUserRole : IdentityUserRole<long>
    {
        // Left out of JSON: the role lists this row among its users.
        [JsonIgnore]
        public virtual ApplicationRole Role { get; set; }
    }
}
