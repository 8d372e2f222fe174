/*
 * Holds a company's name, description and operation authority with the IsNew, IsDirty and
 * IsDeleted flags. IsCustomer, IsSupplier and IsOurCompany are independent booleans, so one
 * company can carry any mix of them.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Common
{
    public class CompanyModel : IModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string OperationAuthority { get; set; }

        public bool IsCustomer { get; set; }

        public bool IsSupplier { get; set; }

        public bool IsOurCompany { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
