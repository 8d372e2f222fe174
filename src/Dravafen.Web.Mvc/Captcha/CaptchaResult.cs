/*
 * Action result that draws its captcha code as a 150 by 50 pixel picture and sends it as the JPEG
 * body of the response.
 */
using System.Drawing.Imaging;
using System.Web.Mvc;

namespace Dravafen.Web.Mvc.Captcha
{
    /// <summary>
    /// Writes the captcha code as a JPEG picture.
    /// </summary>
    public class CaptchaResult : ActionResult
    {
        private readonly string _captchaCode;

        public CaptchaResult(string captchaCode)
        {
            _captchaCode = captchaCode;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            var options = new CaptchaOptions { Text = _captchaCode };
            options.SetDimensions(150, 50);
            var response = context.HttpContext.Response;
            // Clearing first drops any output already buffered, so the body holds only the picture
            // bytes.
            response.Clear();
            response.ContentType = "image/jpeg";
            options.Image.Save(response.OutputStream, ImageFormat.Jpeg);
            options.Dispose();
        }
    }
}
