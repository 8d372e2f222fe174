using Dravafen.Automotive.Common.Localization;
using Dravafen.Common.Localization;

namespace Dravafen.Automotive.Frame.Localization
{
    /// <summary>
    /// Manages and gives the application's localized texts.
    /// </summary>
    public class LocalizationService : ILocalizationService, ILocalizedResourceProvider
    {
    }
}
