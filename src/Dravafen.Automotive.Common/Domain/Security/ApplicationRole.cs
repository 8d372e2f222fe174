/*
 * Identity role keyed by long that also serves where an int-keyed role is wanted, adding active,
 * system-role and system-name fields.
 */
using Dravafen.Common.Domain;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class ApplicationRole : IdentityRole<long, ApplicationUserRole>, IRole<int>, IModel
    {
        public virtual bool Active { get; set; }

        public virtual bool IsSystemRole { get; set; }

        public virtual string SystemName { get; set; }

        /// <summary>
        /// Casts the long Id to int; in the default unchecked context an id above int.MaxValue is
        /// truncated rather than rejected.
        /// </summary>
        int IRole<int>.Id
        {
            get { return (int)Id; }
        }
    }
}
