/*
 * Maps TitleBrand to its table keyed by Id; Item references it as an optional, non-cascading
 * Brand.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class TitleBrandMap : EntityTypeConfiguration<TitleBrand>
    {
        public TitleBrandMap()
        {
            // Primary Key
            ToTable("TitleBrand");
            HasKey(a => a.Id);

        }
    }
}
