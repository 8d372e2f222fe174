using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using Dravafen.Web.Mvc.Properties;
using System.Web.WebPages;

namespace Dravafen.Web.Mvc.Captcha
{
    /// <summary>
    /// A filter that checks whether the posted captcha code matches the one stored in the session.
    /// </summary>
    public class ValidateCaptchaAttribute : ActionFilterAttribute
    {
        private readonly bool _setModelStateError;

        public ValidateCaptchaAttribute(bool setModelStateError = true)
        {
            _setModelStateError = setModelStateError;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (
                    !Validate(filterContext.RequestContext.HttpContext.Request.IsAjaxRequest()
                    ? HttpContext.Current.Request.Headers["Captcha"] : HttpContext.Current.Request.Form["Captcha"])
                && _setModelStateError)
                filterContext.Controller.ViewData.ModelState.AddModelError(
                                                    "captcha",
                                                    Resources.CaptchaNotProvided);
            // send to the action
            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// Validates whether the captcha code is correct
        /// </summary>
        /// <param name="captcha">captcha code to validate</param>
        private static bool Validate(string captcha)
        {
            var session = HttpContext.Current.Session;
            var expected = session[CaptchaOptions.CaptchaSessionKey];
            session.Remove(CaptchaOptions.CaptchaSessionKey);
            return expected != null && expected.ToString() == captcha;
        }
    }
}
