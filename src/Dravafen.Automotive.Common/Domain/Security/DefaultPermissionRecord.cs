using System.Collections.Generic;

namespace Dravafen.Automotive.Common.Domain.Security
{
    /// <summary>
    /// The permissions that a role is given when a permission provider is installed.
    /// </summary>
    public class DefaultPermissionRecord
    {
        public DefaultPermissionRecord()
        {
            PermissionRecords = new List<PermissionRecord>();
        }

        /// <summary>
        /// System name of the role, for example Administrators.
        /// </summary>
        public string RoleSystemName { get; set; }

        public IEnumerable<PermissionRecord> PermissionRecords { get; set; }
    }
}
