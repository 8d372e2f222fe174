/*
 * Identity user keyed by long, extended with status flags, creation and activity dates, and the
 * last login ip. IsAdmin grants admin rights by scanning the user's role links for a role whose
 * system name is Administrators. GetIdValue converts the long id into whatever key type a caller
 * asks for. GenerateUserIdentityAsync hands the user to the identity manager, which builds a
 * claims identity for the application cookie.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Dravafen.Common.Domain;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class ApplicationUser : IdentityUser<long, ApplicationUserLogin, ApplicationUserRole, ApplicationUserClaim>, Dravafen.Common.Security.IUser, IModel
    {
        public virtual string SystemName { get; set; }

        public virtual bool IsActive { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual bool IsOnline { get; set; }

        public virtual bool IsSystemAccount { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual DateTime LastActivityDate { get; set; }

        public virtual DateTime? LastLoginDate { get; set; }

        public virtual string LastIpAddress { get; set; }

        public virtual string ToFriendlyName()
        {
            return UserName;
        }

        public virtual bool IsAdmin(bool onlyActiveRoles)
        {
            // Links whose Role is not loaded are skipped. With onlyActiveRoles false an inactive
            // Administrators role still counts: one inactive admin link gives true for false but
            // false for true. The name match is exact and case-sensitive.
            return Roles.Any(x => x.Role != null
                                  && x.Role.SystemName == "Administrators"
                                  && (!onlyActiveRoles || x.Role.Active));
        }

        public virtual TKey GetIdValue<TKey>()
        {
            // Convert.ChangeType throws when TKey cannot hold the id, for example short with an id
            // above short.MaxValue, or a type that does not implement IConvertible.
            return (TKey)System.Convert.ChangeType(Id, typeof(TKey));
        }

        public virtual Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<ApplicationUser, long> manager)
        {
            return manager.CreateIdentityAsync(this, DefaultAuthenticationTypes.ApplicationCookie);
        }
    }
}
