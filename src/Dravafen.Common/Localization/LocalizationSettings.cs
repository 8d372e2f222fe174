using Dravafen.Common.Configuration;

namespace Dravafen.Common.Localization
{
    /// <summary>
    /// The localization settings.
    /// </summary>
    public class LocalizationSettings : ISettings
    {
    }
}
