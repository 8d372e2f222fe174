/*
 * Adds storage and lookup of Language records to the culture service it extends: delete, insert,
 * update, list, or fetch one by id.
 */
using System.Collections.Generic;
using Dravafen.Common.Localization;

namespace Dravafen.Automotive.Common.Localization
{
    public interface ILanguageService : ICultureService
    {
        void DeleteLanguage(Language language);
        void InsertLanguage(Language language);
        void UpdateLanguage(Language language);

        /// <summary>
        /// When the argument is omitted, showHidden is false.
        /// </summary>
        IEnumerable<Language> GetAllLanguages(bool showHidden = false);
        Language GetLanguageById(int languageId);
    }
}
