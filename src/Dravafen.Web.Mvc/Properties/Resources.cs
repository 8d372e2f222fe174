namespace Dravafen.Web.Mvc.Properties
{
    /// <summary>
    /// The messages of this library.
    /// </summary>
    public static class Resources
    {
        public static string CaptchaNotProvided
        {
            get { return "The code from the picture is missing or wrong."; }
        }
    }
}
