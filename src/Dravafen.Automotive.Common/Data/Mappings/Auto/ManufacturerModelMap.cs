/*
 * Maps ManufacturerModel to its table; each model needs a Manufacturer, and deleting a
 * manufacturer deletes its models through the cascading foreign key.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ManufacturerModelMap : EntityTypeConfiguration<ManufacturerModel>
    {
        public ManufacturerModelMap()
        {
            // Primary Key
            ToTable("ManufacturerModel");
            HasKey(a => a.Id);

            // Relationships
            HasRequired(x => x.Manufacturer).WithMany().HasForeignKey(x => x.ManufacturerId).WillCascadeOnDelete(true);
        }    }
}
