/*
 * Casts an IUser to ApplicationUser, giving null for a null user or one of another type.
 */
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Security;

namespace Dravafen.Automotive.Frame.Security
{
    public static class UserExtensions
    {
        public static ApplicationUser AsApplicationUser(this IUser user)
        {
            return user as ApplicationUser;
        }
    }
}
