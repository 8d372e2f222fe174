/*
 * Maps ShoppingCart rows linking a token to an Item.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ShoppingCartMap : EntityTypeConfiguration<ShoppingCart>
    {
        public ShoppingCartMap()
        {

            ToTable("ShoppingCart");
            // One row per item and token; a repeated pair violates the key.
            HasKey(x => new { x.ItemId, x.Token });

            // The caller must set ItemId; the database never generates it.
            Property(x => x.ItemId).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

            HasOptional(l => l.CreatedByUser)
                .WithMany()
                .HasForeignKey(l => l.CreatedBy)
                .WillCascadeOnDelete(false);

            // No cascade: an Item with cart rows can't be deleted until those rows go.
            HasRequired(l => l.Item)
                .WithMany()
                .HasForeignKey(l => l.ItemId)
                .WillCascadeOnDelete(false);

            HasOptional(l => l.LastEditByUser)
                .WithMany()
                .HasForeignKey(l => l.LastEditBy)
                .WillCascadeOnDelete(false);
        }
    }
}
