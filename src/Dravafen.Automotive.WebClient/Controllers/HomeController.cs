/*
 * Handles the site's anonymous home and information pages, the contact form, captcha responses,
 * and switching between mobile and desktop views. Index sends requests from certain domains to
 * another site and mobile browsers to the car list before it renders its own view. ContactUs needs
 * the captcha filter and model validation to pass, then builds an HTML body from the form and
 * sends it through the injected email service. SwitchView stores the chosen browser override and
 * redirects back only to local URLs.
 */
using System;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

using Dravafen.Common.Mail;
using Dravafen.Web.Frame.Mvc.Controllers;

using Dravafen.Web.Mvc.Captcha;
using Dravafen.Automotive.Frame.Mail;

using Dravafen.Automotive.Common.ViewModels.Home;

namespace Dravafen.Automotive.WebClient.Controllers
{
    [AllowAnonymous]
    public class HomeController : MvcControllerBase
    {
        private readonly IEmailService _emailService;

        public HomeController(
            IEmailService emailService)
        {
            _emailService = emailService;
        }

        public ActionResult Index()
        {
            if (Request.Url != null)
            {
                // Contains is checked against the whole absolute URI, so the domain text matches
                // anywhere in the URL; the second argument makes the redirect permanent.
                if (Request.Url.AbsoluteUri.Contains("dealer-one.example") || Request.Url.AbsoluteUri.Contains("dealer-two.example"))
                {
                    return new RedirectResult("http://vehicle-site.example/", true);
                }
            }

            // This runs after the domain check, so redirected domains never reach the car list.
            if (Request.Browser.IsMobileDevice)
            {
                return RedirectToAction("List", "Car");
            }


            return View();
        }

        /// <summary>
        /// Output is cached under the configured DefaultCacheProfile, so the view is not
        /// re-rendered on every request.
        /// </summary>
        [OutputCache(CacheProfile = "DefaultCacheProfile")]
        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult RebuildableExternal()
        {
            return Redirect("http://lot-site.example/car/list");
        }

        public ActionResult Captcha()
        {
            return this.GetCaptcha();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

            return View();
        }

        [ValidateCaptcha(true)]
        public ActionResult ContactUs(ContactUsModel model)
        {
            try
            {
                // When validation fails, no mail is sent and the model state goes back through
                // BadRequest.
                if (ModelState.IsValid)
                {
                    // Only the host can be overridden, by the SmtpHost app setting; the port,
                    // sender name and credentials are fixed here.
                    var emailAccount = new EmailAccount()
                    {
                        Host = System.Configuration.ConfigurationManager.AppSettings["SmtpHost"] ?? "mail.dealer-two.example",
                        Port = 25,
                        UserName = "postmaster@dealer-two.example",
                        Password = "<SMTP_PASSWORD>",
                        DisplayName = "postmaster"
                    };
                    // Encoding has to come before the newline replacement; in the reverse order
                    // the inserted <br/> tags would be encoded too and show up as text.
                    model.Message = HttpUtility.HtmlEncode(model.Message).Replace("\n", "<br/>");
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("From: {0}<br/>", model.Name);
                    sb.AppendFormat("Email: {0}<br/><br/>", model.Email);
                    sb.Append(model.Message);

                    MailAddress from = new MailAddress(emailAccount.UserName, emailAccount.DisplayName);
                    MailAddress to = new MailAddress("dealer.owner@mail.example");
                    // The mail goes from the fixed account to a fixed recipient, so the client's
                    // address appears only in the subject and body.
                    _emailService.SendEmail(emailAccount, "Feetback From Client " + model.Email, sb.ToString(), from, to, null, null);
                    return Json(true);
                }
                return BadRequest(ModelState);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [OutputCache(CacheProfile = "DefaultCacheProfile")]
        public ActionResult Shipping()
        {
            return View();
        }

        [OutputCache(CacheProfile = "DefaultCacheProfile")]
        public ActionResult Faq()
        {
            return View();
        }

        public RedirectResult SwitchView(bool mobile, string returnUrl)
        {
            // The override is stored for later requests, so they render mobile or desktop views
            // whatever the real device is.
            BrowserHelpers.SetOverriddenBrowser(HttpContext, mobile ? BrowserOverride.Mobile : BrowserOverride.Desktop);
            // A null, empty or non-local return URL falls back to the home page, so only local
            // URLs are followed.
            if (string.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl))
            {
                return Redirect(Url.Action("Index", "Home"));
            }
            return Redirect(returnUrl);
        }
    }
}
