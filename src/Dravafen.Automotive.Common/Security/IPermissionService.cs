/*
 * Stores permission records, installs or removes a provider's set, and answers whether access is
 * allowed.
 */
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Security;
using System.Collections.Generic;

namespace Dravafen.Automotive.Common.Security
{
    public interface IPermissionService
    {
        void DeletePermissionRecord(PermissionRecord permission);

        PermissionRecord GetPermissionRecordById(int permissionId);

        /// <summary>
        /// Looks up a record by its system name, the same kind of string the first Authorize
        /// overload takes.
        /// </summary>
        PermissionRecord GetPermissionRecordBySystemName(string systemName);

        IList<PermissionRecord> GetAllPermissionRecords();

        void InsertPermissionRecord(PermissionRecord permission);

        void UpdatePermissionRecord(PermissionRecord permission);

        void InstallPermissions(IPermissionProvider permissionProvider);

        void UninstallPermissions(IPermissionProvider permissionProvider);

        /// <summary>
        /// Checks by system name alone. Like the next overload, it takes no user, so which user is
        /// checked is left to the implementation.
        /// </summary>
        bool Authorize(string permissionRecordSystemName);

        bool Authorize(PermissionRecord permission);

        /// <summary>
        /// This is the only overload that names the user to check.
        /// </summary>
        bool Authorize(PermissionRecord permission, IUser user);
    }
}
