/*
 * Holds a title brand's id and description together with the IsNew, IsDirty and IsDeleted flags.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class TitleBrandModel : IModel
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
