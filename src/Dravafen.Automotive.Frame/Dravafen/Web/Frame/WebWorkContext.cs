using System;
using System.Web;
using Dravafen.Common.Security;

namespace Dravafen.Web.Frame
{
    /// <summary>
    /// The signed-in user of the current request, found once by name; no user outside a request
    /// or before sign-in. The user manager is made only when a signed-in user is looked up.
    /// </summary>
    public class WebWorkContext : IWorkContext
    {
        private readonly Lazy<IUserManager> _userManager;
        private IUser _currentUser;

        public WebWorkContext(Lazy<IUserManager> userManager)
        {
            _userManager = userManager;
        }

        public IUser CurrentUser
        {
            get
            {
                var identity = HttpContext.Current != null && HttpContext.Current.User != null ? HttpContext.Current.User.Identity : null;
                if (_currentUser == null && identity != null && identity.IsAuthenticated)
                {
                    _currentUser = _userManager.Value.FindByName(identity.Name, true);
                }
                return _currentUser;
            }
            set { _currentUser = value; }
        }

        public bool IsAdmin
        {
            get { return HttpContext.Current != null && HttpContext.Current.User.IsInRole("Administrators"); }
        }
    }
}
