/*
 * A source of permission records and their defaults, which IPermissionService takes to install or
 * uninstall them.
 */
using Dravafen.Automotive.Common.Domain.Security;
using System.Collections.Generic;

namespace Dravafen.Automotive.Common.Security
{
    public interface IPermissionProvider
    {
        IEnumerable<PermissionRecord> GetPermissions();

        IEnumerable<DefaultPermissionRecord> GetDefaultPermissions();
    }
}
