/*
 * A vehicle model under a manufacturer, holding the manufacturer's id and name beside its own,
 * with three state flags.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ManufacturerModelViewModel : IModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int ManufacturerId { get; set; }

        public string ManufacturerName { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
