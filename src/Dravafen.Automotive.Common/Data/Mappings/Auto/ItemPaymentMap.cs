/*
 * Maps ItemPayment to its table, tying each payment to one Item through ItemId, listed on
 * Item.Payments, plus creator and last-editor user links.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemPaymentMap : EntityTypeConfiguration<ItemPayment>
    {
        public ItemPaymentMap()
        {
            // Primary Key
            ToTable("ItemPayment");
            // The required Item link below cascades: removing an Item removes its payments.
            HasKey(a => a.Id);

            // ItemPayment
            HasRequired(a => a.Item)
                       .WithMany(c => c.Payments)
                       .HasForeignKey(a => a.ItemId)
                       .WillCascadeOnDelete(true);


            HasRequired(a => a.CreatedByUser)
               .WithMany()
               .HasForeignKey(a => a.CreatedBy)
               .WillCascadeOnDelete(false);

            // LastEditBy may be null; neither user link cascades.
            HasOptional(a => a.LastEditByUser)
            .WithMany()
                .HasForeignKey(a => a.LastEditBy)
                .WillCascadeOnDelete(false);
        }
    }
}
