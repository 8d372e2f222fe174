/*
 * External login row for a user with a long key, adding no members.
 */
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class ApplicationUserLogin : IdentityUserLogin<long>
    {
    }
}
