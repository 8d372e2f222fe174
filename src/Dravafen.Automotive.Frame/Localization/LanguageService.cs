/*
 * Manages display languages and also serves them as cultures. GetLanguageById reads through the
 * cache manager directly, while the all-languages and by-identifier lookups use the Cached and
 * CachedOne extensions with keys under the same prefix. Each insert, update or delete writes
 * through the repository, removes every key with that prefix, and then publishes an entity event.
 * The repository is not injected; it is resolved from the engine container on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Automotive.Common.Localization;
using Dravafen.Common.Caching;
using Dravafen.Common.Configuration;
using Dravafen.Common.Localization;
using Dravafen.Common.Notification;
using Dravafen.Data;
using Dravafen.Web.Frame;
using Dravafen.Web.Frame.Caching;

namespace Dravafen.Automotive.Frame.Localization
{
    /// <summary>
    /// Language service
    /// </summary>
    public class LanguageService : ILanguageService, ICultureService
    {
        #region Fields

        /// <summary>
        /// Formatted with the showHidden bool, which gives separate entries such as
        /// project.language.all-True and project.language.all-False.
        /// </summary>
        private const string LanguagesAllKey = "project.language.all-{0}";
        private const string LanguagesByIdKey = "project.language.id-{0}";
        /// <summary>
        /// Keyed by whatever identifier string the caller passes, so one language may be cached
        /// under several keys.
        /// </summary>
        private const string LanguagesByIdentifierKey = "project.language.identifier-{0}";
        private const string LanguagesPatternKey = "project.language.";

        /// <summary>
        /// Not readonly, because LanguageRepository fills it on first access.
        /// </summary>
        private IRepository<Language> _languageRepository;
        private readonly ICacheManager _cacheManager;
        private readonly ISettingService _settingService;
        private readonly LocalizationSettings _localizationSettings;
        private readonly IEventPublisher _eventPublisher;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        public LanguageService(ICacheManager cacheManager,
            ISettingService settingService, LocalizationSettings localizationSettings,
            IEventPublisher eventPublisher)
        {
            _cacheManager = cacheManager;
            _settingService = settingService;
            _localizationSettings = localizationSettings;
            _eventPublisher = eventPublisher;
        }

        #endregion

        #region Properties

        public IRepository<Language> LanguageRepository
        {
            get
            {
                // Resolved from EngineContext.Current on first access, passing an empty string to
                // Resolve. Later calls reuse the stored instance.
                return _languageRepository ??
                       (_languageRepository = EngineContext.Current.Resolve<IRepository<Language>>(""));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Deletes a language
        /// </summary>
        /// <param name="language">Language</param>
        public virtual void DeleteLanguage(Language language)
        {
            if (language == null)
            {
                throw new ArgumentNullException("language");
            }

            LanguageRepository.Delete(language);

            // The cache is cleared before the event is published, so handlers that read languages
            // get them from the repository.
            _cacheManager.RemoveByPattern(LanguagesPatternKey);

            //event notification
            _eventPublisher.EntityDeleted(language);
        }

        /// <summary>
        /// Inserts a language
        /// </summary>
        /// <param name="language">Language</param>
        public virtual void InsertLanguage(Language language)
        {
            if (language == null)
            {
                throw new ArgumentNullException("language");
            }

            LanguageRepository.Insert(language);

            _cacheManager.RemoveByPattern(LanguagesPatternKey);

            //event notification
            _eventPublisher.EntityInserted(language);
        }

        /// <summary>
        /// Updates a language
        /// </summary>
        /// <param name="language">Language</param>
        public virtual void UpdateLanguage(Language language)
        {
            if (language == null)
            {
                throw new ArgumentNullException("language");
            }

            LanguageRepository.Update(language);

            _cacheManager.RemoveByPattern(LanguagesPatternKey);

            //event notification
            _eventPublisher.EntityUpdated(language);
        }

        /// <summary>
        /// Gets all languages
        /// </summary>
        /// <param name="showHidden">A value indicating whether to show hidden records</param>
        /// <returns>Language collection</returns>
        public virtual IEnumerable<Language> GetAllLanguages(bool showHidden = false)
        {
            string key = string.Format(LanguagesAllKey, showHidden);
            // Ordered by DisplayOrder. When showHidden is false, only Published languages remain.
            return LanguageRepository.Table.OrderBy(l => l.DisplayOrder)
                .Where(l => showHidden || l.Published)
                .Cached(key);
        }

        /// <summary>
        /// Gets a language
        /// </summary>
        /// <param name="languageId">Language identifier</param>
        /// <returns>Language</returns>
        public virtual Language GetLanguageById(int languageId)
        {
            // Id 0 returns null without a cache or repository lookup.
            if (languageId == 0)
                return null;

            string key = string.Format(LanguagesByIdKey, languageId);
            return _cacheManager.Get(key, () => LanguageRepository.Get(languageId));
        }

        public ICulture GetCulture(string identifier)
        {
            // A null or empty identifier returns null before any query or cache key is built.
            if (string.IsNullOrEmpty(identifier))
                return null;

            string key = string.Format(LanguagesByIdentifierKey, identifier);
            // The identifier is compared with UniqueSeoCode, Name and LanguageCulture, so one
            // string can match a language through any of the three fields.
            return LanguageRepository.Table.Where(x => x.UniqueSeoCode == identifier || x.Name == identifier || x.LanguageCulture == identifier).CachedOne(key);
        }

        public IEnumerable<ICulture> GetAllCultures()
        {
            // Returns only published languages, because GetAllLanguages is called with its default
            // showHidden of false.
            return GetAllLanguages();
        }
        #endregion
    }
}
