/*
 * Maps Warranty to its table keyed by Id; Item holds an optional, non-cascading WarrantyId
 * reference to it.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class WarrantyMap : EntityTypeConfiguration<Warranty>
    {
        public WarrantyMap()
        {
            // Primary Key
            ToTable("Warranty");
            HasKey(a => a.Id);
        }
    }
}
