/*
 * Maps ItemOption to the ItemOption table keyed by Id; items reach options through the
 * ItemOptionMapping join table.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class ItemOptionMap : EntityTypeConfiguration<ItemOption>
    {
        public ItemOptionMap()
        {
            // Primary Key
            ToTable("ItemOption");
            HasKey(a => a.Id);
        }
    }
}
