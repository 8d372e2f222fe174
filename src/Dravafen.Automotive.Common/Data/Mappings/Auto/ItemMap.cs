/*
 * Configures Item: its key, required creator and PurchasedFrom, optional editor, warranty, title,
 * brand, buyer and salesman references, and two many-to-many sets, options and media, stored in
 * join tables. None of the single references cascades, so a referenced row can't be deleted while
 * an Item points to it.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemMap : EntityTypeConfiguration<Item>
    {
        public ItemMap()
        {
             ToTable("Item");
            HasKey(a => a.Id);

            HasRequired(a => a.CreatedByUser)
               .WithMany()
               .HasForeignKey(a => a.CreatedBy)
               .WillCascadeOnDelete(false);

            HasOptional(a => a.LastEditByUser)
            .WithMany()
                .HasForeignKey(a => a.LastEditBy)
                .WillCascadeOnDelete(false);            
            
            HasOptional(a => a.Warranty)
            .WithMany()
                .HasForeignKey(a => a.WarrantyId)
                .WillCascadeOnDelete(false);

            // Required, so PurchasedFromId is non-nullable and every Item needs a PurchasedFrom
            // row.
            HasRequired(a => a.PurchasedFrom)
            .WithMany()
                .HasForeignKey(a => a.PurchasedFromId)
                .WillCascadeOnDelete(false);

            HasOptional(a => a.TitleStatus)
            .WithMany()
                .HasForeignKey(a => a.TitleStatusId)
                .WillCascadeOnDelete(false);

            // TitleStatusIdLastEditBy and TitStatusLastEditBy are two separate user references,
            // each its own nullable column.
            HasOptional(a => a.TitleStatusIdLastEditByUser)
                .WithMany()
                .HasForeignKey(a => a.TitleStatusIdLastEditBy)
                .WillCascadeOnDelete(false);

            HasOptional(a => a.TitStatusLastEditByUser)
                .WithMany()
                .HasForeignKey(a => a.TitStatusLastEditBy)
                .WillCascadeOnDelete(false);

            // The brand key is the TitleBrand property itself, not an Id-suffixed column.
            HasOptional(a => a.Brand)
                .WithMany()
                .HasForeignKey(a => a.TitleBrand)
                .WillCascadeOnDelete(false);

            HasOptional(a => a.SoldTo)
                .WithMany()
                .HasForeignKey(a => a.SoldToId)
                .WillCascadeOnDelete(false);

            // Options and Item share no foreign key; rows of ItemOptionMapping hold ItemId and
            // OptionId pairs, and options get no navigation back to items.
            HasMany(s => s.Options)
          .WithMany()
          .Map(
           cs =>
           {
               cs.MapLeftKey("ItemId");
               cs.MapRightKey("OptionId");
               cs.ToTable("ItemOptionMapping");
           }
          ); 
            
            HasOptional(a => a.Salesman)
              .WithMany()
              .HasForeignKey(a => a.SalesmanId)
              .WillCascadeOnDelete(false);

            // Media links use the same join pattern in ItemMediaMapping, keyed by ItemId and
            // MediaId.
            HasMany(s => s.MediaList)
          .WithMany()
          .Map(
           cs =>
           {
               cs.MapLeftKey("ItemId");
               cs.MapRightKey("MediaId");
               cs.ToTable("ItemMediaMapping");
           }
          );

        }
    }
}
