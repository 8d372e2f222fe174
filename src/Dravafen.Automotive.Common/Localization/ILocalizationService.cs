namespace Dravafen.Automotive.Common.Localization
{
    /// <summary>
    /// Manages the application's localized texts.
    /// </summary>
    public interface ILocalizationService
    {
    }
}
