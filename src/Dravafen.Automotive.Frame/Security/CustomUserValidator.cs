using Dravafen.Automotive.Common.Domain.Security;
using Microsoft.AspNet.Identity;

namespace Dravafen.Automotive.Frame.Security
{
    /// <summary>
    /// Validates the application's users, whose keys are long: user names by the rules that
    /// ApplicationUserManager.Create sets, and e-mails as unique when it asks for that.
    /// </summary>
    public class CustomUserValidator : UserValidator<ApplicationUser, long>
    {
        public CustomUserValidator(ApplicationUserManager manager)
            : base(manager)
        {
        }
    }
}
