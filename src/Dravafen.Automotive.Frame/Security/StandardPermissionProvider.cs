using System.Collections.Generic;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.Security;
using Dravafen.Web.Frame.Services.Security;

namespace Dravafen.Automotive.Frame.Security
{
    /// <summary>
    /// The permissions of the application itself. Only administrators get them by default.
    /// </summary>
    public class StandardPermissionProvider : IPermissionProvider
    {
        private const string AdministratorsRoleSystemName = "Administrators";

        /// <summary>
        /// Entering the admin area. Only its SystemName is compared when it is authorized.
        /// </summary>
        public static readonly PermissionRecord AccessAdminPanel = new PermissionRecord
        {
            Name = "Access admin area",
            SystemName = PermissionSystemNames.AccessAdminPanel,
            Category = "Standard"
        };

        public virtual IEnumerable<PermissionRecord> GetPermissions()
        {
            return new[] { AccessAdminPanel };
        }

        public virtual IEnumerable<DefaultPermissionRecord> GetDefaultPermissions()
        {
            return new[]
            {
                new DefaultPermissionRecord
                {
                    RoleSystemName = AdministratorsRoleSystemName,
                    PermissionRecords = new[] { AccessAdminPanel }
                }
            };
        }
    }
}
