/*
 * Entity for an organization with a name, description and operation authority. Three separate
 * flags mark it as customer, supplier or one of ours, and any mix of them can be set.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Common
{
    public class Company : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual string OperationAuthority { get; set; }

        public virtual bool IsCustomer { get; set; }

        public virtual bool IsSupplier { get; set; }

        public virtual bool IsOurCompany { get; set; }
    }
}
