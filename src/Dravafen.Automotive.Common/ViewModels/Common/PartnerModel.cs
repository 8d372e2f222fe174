/*
 * Holds a partner's id, name and decimal Ratio with the IsNew, IsDirty and IsDeleted flags.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Common
{
    public class PartnerModel : IModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public decimal Ratio { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
