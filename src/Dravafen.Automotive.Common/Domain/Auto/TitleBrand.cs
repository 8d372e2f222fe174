/*
 * Lookup entity that pairs a numeric id with a title brand description.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class TitleBrand : Model
    {
        public virtual int Id { get; set; }

        public virtual string Description { get; set; }
    }
}
