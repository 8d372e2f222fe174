/*
 * Entity for a language, implementing ICulture, with its culture name, SEO code, published flag
 * and display order.
 */
using Dravafen.Common.Domain;
using Dravafen.Common.Localization;

namespace Dravafen.Automotive.Common.Localization
{
    public class Language : Model, ICulture
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string LanguageCulture { get; set; }

        public virtual string UniqueSeoCode { get; set; }

        public virtual bool Published { get; set; }

        public virtual int DisplayOrder { get; set; }
    }
}
