namespace Dravafen.Common.Localization
{
    /// <summary>
    /// Gives the application's localized resources.
    /// </summary>
    public interface ILocalizedResourceProvider
    {
    }
}
