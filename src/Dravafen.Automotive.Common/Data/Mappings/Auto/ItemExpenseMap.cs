/*
 * Maps ItemExpense to its table, linking each expense to a required Line and to a required creator
 * and optional last editor.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemExpenseMap : EntityTypeConfiguration<ItemExpense>
    {
        public ItemExpenseMap()
        {
            // Primary Key
            ToTable("ItemExpense");
            // The required Line link below cascades, so deleting a Line also deletes its expenses.
            HasKey(a => a.Id);

            // Item
            HasRequired(a => a.Line)
                       .WithMany(c => c.ExpenseList)
                       .HasForeignKey(a => a.LineId)
                       .WillCascadeOnDelete(true);

            HasRequired(a => a.CreatedByUser)
               .WithMany()
               .HasForeignKey(a => a.CreatedBy)
               .WillCascadeOnDelete(false);

            // Nullable link; user deletes never cascade into expense rows.
            HasOptional(a => a.LastEditByUser)
            .WithMany()
                .HasForeignKey(a => a.LastEditBy)
                .WillCascadeOnDelete(false);

        }
    }
}
