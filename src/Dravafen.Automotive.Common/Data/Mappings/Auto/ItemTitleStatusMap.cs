/*
 * Maps ItemTitleStatus to its own table with Id as key; it declares no relationships, leaving
 * other columns to conventions.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemTitleStatusMap : EntityTypeConfiguration<ItemTitleStatus>
    {
        public ItemTitleStatusMap()
        {
            // Primary Key
            ToTable("ItemTitleStatus");
            HasKey(a => a.Id);

        }
    }
}
