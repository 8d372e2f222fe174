namespace Dravafen.Automotive.Frame.Security
{
    /// <summary>
    /// The claim types that the application gives its users.
    /// </summary>
    public static class KnownClaims
    {
        public const string ApiKey = "ApiKey";
    }
}
