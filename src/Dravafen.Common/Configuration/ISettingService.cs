namespace Dravafen.Common.Configuration
{
    /// <summary>
    /// Reads and writes the settings rows.
    /// </summary>
    public interface ISettingService
    {
        T GetSettingByKey<T>(string key, T defaultValue = default(T), int storeId = 0, bool loadSharedValueIfNotFound = false);

        void SetSetting<T>(string key, T value, bool clearCache = true);

        /// <summary>
        /// A settings class whose properties are read from the rows named
        /// "{class name}.{property name}".
        /// </summary>
        T LoadSetting<T>(int storeId = 0) where T : ISettings, new();

        void ClearCache();
    }
}
