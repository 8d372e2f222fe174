/*
 * Maps ItemTitleStatusTrack to its table, with a required GivenBy reference and creator and
 * last-editor user links, none of which cascade.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemTitleStatusTrackMap : EntityTypeConfiguration<ItemTitleStatusTrack>
    {
        public ItemTitleStatusTrackMap()
        {
            // Primary Key
            ToTable("ItemTitleStatusTrack");
            HasKey(a => a.Id);

            // Required, so GivenById is non-nullable; deleting the referenced row is blocked while
            // tracks point to it.
            HasRequired(a => a.GivenBy)
               .WithMany()
               .HasForeignKey(a => a.GivenById)
               .WillCascadeOnDelete(false);


            HasRequired(a => a.CreatedByUser)
               .WithMany()
               .HasForeignKey(a => a.CreatedBy)
               .WillCascadeOnDelete(false);

            HasOptional(a => a.LastEditByUser)
                .WithMany()
                .HasForeignKey(a => a.LastEditBy)
                .WillCascadeOnDelete(false);
        }
    }
}
