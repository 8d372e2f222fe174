/*
 * Creates a six-digit code and stores it in session under the key that ValidateCaptchaAttribute
 * checks. The code is returned wrapped in a CaptchaResult.
 */
using System.Web.Mvc;
using System.Web;
using Dravafen.Web.Mvc.Properties;

namespace Dravafen.Web.Mvc.Captcha
{
    public static class CaptchaExtensions
    {
        public static CaptchaResult GetCaptcha(this Controller controller, CaptchaOptions options = null)
        {
            string captchaCode = CaptchaOptions.GenerateRandomCode();
            HttpContext.Current.Session.Add(CaptchaOptions.CaptchaSessionKey, captchaCode);
            return new CaptchaResult(captchaCode);
        }
    }
}
