/*
 * Stores name and value settings through a repository and serves reads from one cached dictionary
 * of all settings keyed by lower-cased name. Writes go through the repository and, unless told
 * otherwise, drop that cached dictionary so the next read rebuilds it. Keys are trimmed and
 * lower-cased before lookup, so reads and writes ignore case and surrounding spaces. Values are
 * kept as invariant-culture strings and converted back to the requested type on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Automotive.Common.Configuration;
using Dravafen.Common.Caching;
using Dravafen.Common.Collections;
using Dravafen.Common.Configuration;
using Dravafen.Common.Notification;
using Dravafen.Common.Utility;
using Dravafen.Data;

namespace Dravafen.Automotive.Frame.Configuration
{
    public class SettingService : ISettingService
    {
        /// <summary>
        /// Single cache entry holding every setting; all invalidation in this class targets this
        /// key.
        /// </summary>
        private const string AllSettingsKey = "project.setting.all";
        private readonly IRepository<Setting> _settingRepository;
        private readonly ICacheManager _cacheProvider;
        private readonly IEventPublisher _eventPublisher;

        public SettingService(ICacheManager cacheManager,
           IEventPublisher eventPublisher,
           IRepository<Setting> settingRepository)
        {
            _cacheProvider = cacheManager;
            _eventPublisher = eventPublisher;
            this._settingRepository = settingRepository;
        }

        /// <summary>
        /// With clearCache false the cached dictionary keeps its old contents until ClearCache or
        /// another clearing write runs, so callers making several writes can pass false and call
        /// ClearCache once at the end.
        /// </summary>
        public virtual void InsertSetting(Setting setting, bool clearCache = true)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");

            _settingRepository.Insert(setting);

            //cache
            if (clearCache)
                _cacheProvider.RemoveByPattern(AllSettingsKey);
        }

        public virtual void UpdateSetting(Setting setting, bool clearCache = true)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");

            _settingRepository.Update(setting);

            //cache
            if (clearCache)
                _cacheProvider.RemoveByPattern(AllSettingsKey);
        }

        public virtual Setting GetSettingById(int settingId)
        {
            // An id of zero returns null without querying the repository.
            if (settingId == 0)
                return null;

            return _settingRepository.Get(settingId);
        }

        public virtual IDictionary<string, Setting> GetAllSettings()
        {
            // On a cache miss all settings are loaded ordered by name and keyed by lower-cased
            // name; two names differing only in case would make ToDictionary throw.
            return _cacheProvider.Get<Dictionary<string, Setting>>(AllSettingsKey, () =>
            {
                return _settingRepository.Table.OrderBy(s => s.Name)
                    .ToDictionary(s => s.Name.ToLowerInvariant());
            });
        }

        public virtual void SetSetting<T>(string key, T value, bool clearCache = true)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            // Normalised the same way as the dictionary keys, so " Site.Title " and "site.title"
            // reach the same setting.
            key = key.Trim().ToLowerInvariant();
            var settings = GetAllSettings();

            Setting setting;
            // The value becomes an invariant-culture string from the type's converter, so 3.5 is
            // stored as "3.5" whatever the current culture.
            var valueStr = TypeHelper.GetTypeConverter(typeof(T)).ConvertToInvariantString(value);


            if (settings.ContainsKey(key))
            {
                setting = settings[key];
                // The cached instance supplies only the Id; the entity that is changed and updated
                // is reloaded from the repository.
                setting = GetSettingById(setting.Id);
                setting.Value = valueStr;
                UpdateSetting(setting, clearCache);
            }
            else
            {
                // New settings are named with the normalised key, so names created here are always
                // lower case.
                setting = new Setting()
                {
                    Name = key,
                    Value = valueStr
                };
                InsertSetting(setting, clearCache);
            }

        }

        public virtual void DeleteSetting(Setting setting)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");

            // Deleting always clears the cache; there is no option to keep it.
            _settingRepository.Delete(setting);

            //cache
            _cacheProvider.RemoveByPattern(AllSettingsKey);
        }

        public T GetSettingById<T>(int settingId)
        {
            throw new NotSupportedException();
        }

        public virtual T GetSettingByKey<T>(string key, T defaultValue = default(T),
            int storeId = 0, bool loadSharedValueIfNotFound = false)
        {

            // The object result is cast to T; when the key is missing the given defaultValue comes
            // back, or default(T) if none was passed.
            return (T) GetSettingByKey(typeof (T), key, defaultValue, storeId, loadSharedValueIfNotFound);
        }

        public object GetSettingByKey(Type type, string key, object defaultValue = null,
            int storeId = 0,
            bool loadSharedValueIfNotFound = false)
        {
            // Null or empty keys, like keys not in the dictionary, return defaultValue.
            if (string.IsNullOrEmpty(key))
                return defaultValue;
            key = key.Trim().ToLowerInvariant();
            var settings = GetAllSettings();

            if (settings.ContainsKey(key))
            {
                return settings[key].Value.As(type);
            }
            return defaultValue;
        }

        public IList<T> GetAllSettings<T>()
        {
            throw new NotSupportedException();
        }

        public virtual void SetSetting<T>(string key, T value, int storeId = 0, bool clearCache = true)
        {
            throw new NotSupportedException();
        }

        public bool SettingExists<T, TPropType>(T settings,
            System.Linq.Expressions.Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new()
        {
            throw new NotSupportedException();
        }

        public T LoadSetting<T>(int storeId = 0) where T : ISettings, new()
        {
            var settings = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                var key = typeof(T).Name + "." + property.Name;
                property.SetValue(settings, GetSettingByKey(property.PropertyType, key, property.GetValue(settings), storeId));
            }
            return settings;
        }

        public void DeleteSetting<T>(T setting)
        {
            throw new NotSupportedException();
        }

        public void DeleteSetting<T>() where T : ISettings, new()
        {
            throw new NotSupportedException();
        }

        public void DeleteSetting<T, TPropType>(T settings, System.Linq.Expressions.Expression<Func<T, TPropType>> keySelector,
            int storeId = 0) where T : ISettings, new()
        {
            throw new NotSupportedException();
        }

        public virtual void ClearCache()
        {
            _cacheProvider.RemoveByPattern(AllSettingsKey);
        }
    }
}
