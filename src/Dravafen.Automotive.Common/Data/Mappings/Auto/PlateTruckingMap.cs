/*
 * Maps PlateTrucking to its table, with required Make and Model references through MakeId and
 * ModelId.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class PlateTruckingMap : EntityTypeConfiguration<PlateTrucking>
    {
        public PlateTruckingMap()
        {
            // Primary Key
            ToTable("PlateTrucking");
            HasKey(a => a.Id);

            // Relationships
            HasRequired(x => x.Make).WithMany().HasForeignKey(x => x.MakeId).WillCascadeOnDelete(false);
            // Neither link cascades, so a referenced make or model can't be deleted while
            // PlateTrucking rows use it.
            HasRequired(x => x.Model).WithMany().HasForeignKey(x => x.ModelId).WillCascadeOnDelete(false);
        }    }
}
