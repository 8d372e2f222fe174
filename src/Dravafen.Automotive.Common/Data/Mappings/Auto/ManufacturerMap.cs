/*
 * Maps Manufacturer to its table keyed by Id; models reference it from ManufacturerModelMap and
 * cascade away with it.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ManufacturerMap : EntityTypeConfiguration<Manufacturer>
    {
        public ManufacturerMap()
        {
            // Primary Key
            ToTable("Manufacturer");
            HasKey(a => a.Id);
        }    }
}
