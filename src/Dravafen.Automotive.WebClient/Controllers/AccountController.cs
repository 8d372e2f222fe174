/*
 * Handles sign-in, sign-out and registration for the MVC site. The POST actions for Login and
 * Register answer with JSON or a bad-request result instead of a view, and they turn any exception
 * into a server error. Login checks the credentials through ApplicationUserManager, updates the
 * user's activity fields, signs in a cookie identity through the OWIN authentication manager and
 * stores the user in the shared work context. LogOff reverses this: it marks the user offline,
 * signs out several authentication types and abandons the session.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using Dravafen.Automotive.Frame.Security;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;

using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.ViewModels.Account;
using Dravafen.Automotive.Common.Logging;

using Dravafen.Web.Frame;
using Dravafen.Web.Frame.Mvc.Controllers;
using Dravafen.Web.Mvc.ActionFilters;
using Dravafen.Web.Mvc.Captcha;
using Dravafen.Web.Mvc.Extensions;

namespace Dravafen.Automotive.WebClient.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user unless it carries AllowAnonymous, so only signed-in
    /// users reach AccessDenied.
    /// </summary>
    [Authorize]
    public class AccountController : MvcControllerBase
    {
        /// <summary>
        /// Login stores the signed-in user here as CurrentUser.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IUserActivityService _activityService;

        public AccountController(ApplicationUserManager userManager,
            IAuthenticationManager authenticationManager,
            IWorkContext workContext,
            IUserActivityService activityService)
        {
            UserManager = userManager;
            _authenticationManager = authenticationManager;
            _workContext = workContext;
            _activityService = activityService;
        }

        /// <summary>
        /// The setter is private so that Dispose can null the manager, which makes a second Dispose
        /// call skip it.
        /// </summary>
        public ApplicationUserManager UserManager { get; private set; }

        public ActionResult AccessDenied()
        {
            return View();
        }

        /// <summary>
        /// NoStore with a zero duration keeps the page out of the cache, so the authenticated check
        /// runs on every request.
        /// </summary>
        [AllowAnonymous]
        [OutputCache(NoStore = true, Duration = 0, VaryByParam = "None")]
        public ActionResult Login(string returnUrl)
        {
            if (Request.IsAuthenticated)
            {
                return RedirectToAction("Index", "Home");
            }
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        /// <summary>
        /// POST: /Account/Login
        /// </summary>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult> Login(LoginViewModel model)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return BadRequest("Error");
                }
                // FindAsync checks the name and password together, so an unknown name and a wrong
                // password both end with the same "User not found" answer.
                var user = await UserManager.FindAsync(model.UserName, model.Password);
                if (user == null)
                {
                    return BadRequest("User not found");
                }
                // System accounts may sign in without a confirmed email, and all other users are
                // refused until EmailConfirmed is true.
                if (!user.EmailConfirmed && !user.IsSystemAccount)
                {
                    return BadRequest("Confirm your email");
                }
                // These fields are saved before sign-in, so if a later step throws, the update
                // stays saved and the catch returns a server error.
                user.LastActivityDate = DateTime.Now;
                user.LastIpAddress = Request.UserHostAddress;
                user.LastLoginDate = DateTime.Now;
                user.IsOnline = true;
                UserManager.Update(user);
                var claims = await UserManager.GetClaimsAsync(user.Id);
                // When the user has no ApiKey claim, the JSON carries an empty string for ApiKey.
                var apiKeyClaim = claims.FirstOrDefault(x => x.Type == KnownClaims.ApiKey);

                // This second lookup passes true, and its Entity is the user that is signed in,
                // stored in the work context and checked by IsAdmin. The user from FindAsync is
                // not used for these.
                var cachedUser = UserManager.FindById(user.Id, true).Entity;

                await SignInAsync(cachedUser, model.RememberMe);

                _workContext.CurrentUser = cachedUser;

                return JsonContent(new
                {
                    UserId = user.Id,
                    IsAdmin = cachedUser.IsAdmin(true),
                    IsAuthenticated = true,
                    ApiKey = apiKeyClaim != null ? apiKeyClaim.Value : "",
                    RedirectUrl = GetRedirectUrl(model.ReturnUrl),
                    Message = "User authentication succeeded"
                });
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        private async Task SignInAsync(ApplicationUser user, bool isPersistent)
        {
            // Signing out the external cookie first drops any leftover external sign-in, so only
            // the new application identity remains.
            _authenticationManager.SignOut(new[] { DefaultAuthenticationTypes.ExternalCookie });
            var identity = await UserManager.CreateIdentityAsync(user, "ApplicationCookie");
            // RememberMe sets IsPersistent, which decides whether the cookie outlives the browser
            // session.
            _authenticationManager.SignIn(new AuthenticationProperties() { IsPersistent = isPersistent }, identity);
        }

        private string GetRedirectUrl(string returnUrl)
        {
            // A path such as "/Cars/List" is returned as given. An empty value or an absolute URL
            // to another host falls back to the Home Index action.
            if (string.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl))
            {
                return Url.Action("Index", "home");
            }
            return returnUrl;
        }

        [AllowAnonymous]
        public ActionResult LogOff()
        {
            // The online flag is cleared only for a named, authenticated identity whose user is
            // found. An anonymous call goes straight to sign-out.
            if (!string.IsNullOrEmpty(User.Identity.Name) && User.Identity.IsAuthenticated)
            { 
                var userEntity = UserManager.FindByName(User.Identity.Name, false).Entity;
                if (userEntity != null)
                {
                    userEntity.IsOnline = false;
                    UserManager.Update(userEntity);
                }
            }
            // The application cookie, the external bearer and the OAuth bearer types are each
            // signed out.
            _authenticationManager.SignOut(new[] {DefaultAuthenticationTypes.ApplicationCookie});
            _authenticationManager.SignOut(new[] {DefaultAuthenticationTypes.ExternalBearer});
            _authenticationManager.SignOut(new[] {OAuthDefaults.AuthenticationType});
            Session.Abandon();

            // The empty ASP.NET_SessionId cookie overwrites the client's session id, so the id of
            // the abandoned session is not sent back.
            Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));

            return Redirect(Url.Action("Login"));
        }

        [AllowAnonymous]
        public ActionResult Register(string returnUrl)
        {
            if (Request.IsAuthenticated)
            {
                return RedirectToAction("Index", "Home");
            }
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        /// <summary>
        /// Filters check the anti-forgery token and the captcha before the body runs.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [ValidateCustomAntiForgeryToken]
        [ValidateCaptcha(true)]
        public async Task<ActionResult> Register(RegisterViewModel model)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return BadRequest(ModelState);
                }

                // An existing user name is refused before any account is created.
                var user = await UserManager.FindByNameAsync(model.UserName, false);
                if (user != null)
                {
                    return BadRequest("User Already Exists");
                }

                // The password is hashed here with the manager's PasswordHasher, and CreateAsync
                // is then called without a password. The security stamp starts as a new GUID.
                var newUser = new ApplicationUser
                {
                    UserName = model.UserName,
                    IsActive = true,
                    LastActivityDate = DateTime.Now,
                    CreatedOn = DateTime.Now,
                    IsDeleted = false,
                    Email = model.Email,
                    IsSystemAccount = false,
                    EmailConfirmed = false,
                    LastIpAddress = Request.UserHostAddress,
                    SecurityStamp = Guid.NewGuid().ToString(),
                    PasswordHash = UserManager.PasswordHasher.HashPassword(model.Password),
                    SystemName = string.Empty,
                };

                var result = await UserManager.CreateAsync(newUser);

                if (result.Succeeded)
                {
                    //we need to add the user to role 
                    var getRole = UserManager.FindRoleBySysName("Registered");
                    // The role is added only when creation succeeded and a role with the system
                    // name "Registered" is found. Otherwise the user is saved with no role.
                    if (getRole.Success)
                    {
                        newUser.Roles.Add(new ApplicationUserRole() { UserId = newUser.Id, RoleId = getRole.Entity.Id });
                        UserManager.Update(newUser);
                    }
                }

                var content = new { ReturnUrl = Url.Action("Login"), Result = result, Message = "Confirmation code sent to email" };
                if (result.Succeeded)
                {
                    // After a successful create the email is marked confirmed and saved, so the
                    // EmailConfirmed check in Login passes straight away.
                    newUser.EmailConfirmed = true;
                    UserManager.Update(newUser);
                    return JsonContent(content);
                }

                // On failure the errors from the result are copied into ModelState and returned as
                // a bad request.
                CommonExtensions.AddModelErrors(ModelState, result.Errors);
                return BadRequest(ModelState);
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        //
        // GET: /Account/ForgotPassword
        [AllowAnonymous]
        public ActionResult ForgotPassword()
        {
            return View();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && UserManager != null)
            {
                UserManager.Dispose();
                UserManager = null;
            }
            base.Dispose(disposing);
        }

    }
}
