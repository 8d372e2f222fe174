/*
 * Plain view shape of a role: long id, name, system name, and active and system-role flags, with
 * no behavior.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Account
{
    public class ApplicationRoleModel : IModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string SystemName { get; set; }

        public bool Active { get; set; }

        public bool IsSystemRole { get; set; }
    }
}
