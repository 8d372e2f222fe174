/*
 * A model name under one manufacturer; the non-nullable ManufacturerId makes that link required,
 * and PlateTrucking refers to it.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class ManufacturerModel : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual int ManufacturerId { get; set; }

        public virtual Manufacturer Manufacturer { get; set; }
    }
}
