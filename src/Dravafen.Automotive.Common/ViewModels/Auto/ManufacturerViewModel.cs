/*
 * Editable manufacturer with an id, a name and three state flags.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ManufacturerViewModel : IModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
