/*
 * Maps TitleStatusDue to its TitleStatusDue table with Id as primary key and no configured
 * relationships.
 */
using System.Data.Entity.ModelConfiguration;
using Dravafen.Automotive.Common.Domain.Auto;

namespace Dravafen.Automotive.Common.Data.Mappings.Auto
{
    public class TitleStatusDueMap : EntityTypeConfiguration<TitleStatusDue>
    {
        public TitleStatusDueMap()
        {
            // Primary Key
            ToTable("TitleStatusDue");
            HasKey(a => a.Id);
        }
    }
}
