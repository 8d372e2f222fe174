/*
 * Issues bearer tokens at the token endpoint for the password grant: the user name and password
 * are checked with ApplicationUserManager; an unknown user, a wrong password, an inactive user
 * and a black-listed one get an error instead of a token.
 */
using System.Threading.Tasks;
using Dravafen.Automotive.Frame.Security;
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Security.OAuth;

namespace Dravafen.Automotive.Frame.OAuth
{
    public class AppAuthorizationServerProvider : OAuthAuthorizationServerProvider
    {
        public override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            context.Validated();
            return Task.FromResult(0);
        }

        public override async Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            var manager = ApplicationUserManager.Create(null, context.OwinContext);
            var user = await manager.FindAsync(context.UserName, context.Password);
            if (user == null)
            {
                context.SetError("invalid_grant", "The user name or password is incorrect.");
                return;
            }
            if (!user.IsActive || manager.IsInBlackList(user))
            {
                context.SetError("invalid_grant", "The user is not allowed to sign in.");
                return;
            }

            context.Validated(await manager.CreateIdentityAsync(user, context.Options.AuthenticationType));
        }
    }
}
