/*
 * Maps ItemIssue to its table; each issue belongs to one Item, exposed as Item.Issues, with a
 * required creator and optional last editor.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemIssueMap : EntityTypeConfiguration<ItemIssue>
    {
        public ItemIssueMap()
        {
            // Primary Key
            ToTable("ItemIssue");
            // The Item link below cascades, so deleting an Item deletes its issues.
            HasKey(a => a.Id);

            // ItemIssue
            HasRequired(a => a.Item)
                       .WithMany(c => c.Issues)
                       .HasForeignKey(a => a.ItemId)
                       .WillCascadeOnDelete(true);


            HasRequired(a => a.CreatedByUser)
               .WithMany()
               .HasForeignKey(a => a.CreatedBy)
               .WillCascadeOnDelete(false);

            // Optional, so LastEditBy may be null; user links never cascade.
            HasOptional(a => a.LastEditByUser)
            .WithMany()
                .HasForeignKey(a => a.LastEditBy)
                .WillCascadeOnDelete(false);

        }
    }
}
