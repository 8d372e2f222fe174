/*
 * A name and value under a category, listed on Item.Options, with no property linking back to the
 * item.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class ItemOption : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string Value { get; set; }

        public virtual string Category { get; set; }
    }
}
