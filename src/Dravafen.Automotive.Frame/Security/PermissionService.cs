/*
 * Keeps the permission records and answers whether a user may do what a record names. A user is
 * allowed when one of the user's active roles is among the record's roles; the record is found by
 * its system name, so a record object that was never saved (such as the static ones of
 * StandardPermissionProvider) is authorized by the saved record of the same system name.
 * Installing a provider saves each of its records that no saved record has the system name of,
 * with the roles that the provider's defaults give it; installing again changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.Security;
using Dravafen.Common.Security;
using Dravafen.Data;
using Dravafen.Web.Frame;

namespace Dravafen.Automotive.Frame.Security
{
    public class PermissionService : IPermissionService
    {
        private readonly IRepository<PermissionRecord> _permissionRecordRepository;
        private readonly IRepository<ApplicationRole> _roleRepository;
        private readonly IWorkContext _workContext;

        public PermissionService(IRepository<PermissionRecord> permissionRecordRepository,
            IRepository<ApplicationRole> roleRepository,
            IWorkContext workContext)
        {
            _permissionRecordRepository = permissionRecordRepository;
            _roleRepository = roleRepository;
            _workContext = workContext;
        }

        #region Records

        public virtual void DeletePermissionRecord(PermissionRecord permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            _permissionRecordRepository.Delete(permission);
        }

        public virtual PermissionRecord GetPermissionRecordById(int permissionId)
        {
            if (permissionId == 0)
            {
                return null;
            }

            return _permissionRecordRepository.Get(permissionId);
        }

        public virtual PermissionRecord GetPermissionRecordBySystemName(string systemName)
        {
            if (string.IsNullOrEmpty(systemName))
            {
                return null;
            }

            return _permissionRecordRepository.Table
                .Where(p => p.SystemName == systemName)
                .OrderBy(p => p.Id)
                .FirstOrDefault();
        }

        public virtual IList<PermissionRecord> GetAllPermissionRecords()
        {
            return _permissionRecordRepository.Table
                .OrderBy(p => p.Name)
                .ToList();
        }

        public virtual void InsertPermissionRecord(PermissionRecord permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            _permissionRecordRepository.Insert(permission);
        }

        public virtual void UpdatePermissionRecord(PermissionRecord permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            _permissionRecordRepository.Update(permission);
        }

        #endregion

        #region Providers

        public virtual void InstallPermissions(IPermissionProvider permissionProvider)
        {
            if (permissionProvider == null)
            {
                throw new ArgumentNullException("permissionProvider");
            }

            var defaultPermissions = (permissionProvider.GetDefaultPermissions() ?? Enumerable.Empty<DefaultPermissionRecord>()).ToList();

            foreach (var permission in permissionProvider.GetPermissions() ?? Enumerable.Empty<PermissionRecord>())
            {
                if (GetPermissionRecordBySystemName(permission.SystemName) != null)
                {
                    continue;
                }

                // A new record is saved rather than the provider's own object, which providers
                // may keep in static fields shared by every request.
                var record = new PermissionRecord
                {
                    Name = permission.Name,
                    SystemName = permission.SystemName,
                    Category = permission.Category
                };

                var roleSystemNames = defaultPermissions
                    .Where(d => d.PermissionRecords != null
                                && d.PermissionRecords.Any(p => p.SystemName == permission.SystemName))
                    .Select(d => d.RoleSystemName)
                    .Where(name => !string.IsNullOrEmpty(name))
                    .Distinct();

                foreach (var roleSystemName in roleSystemNames)
                {
                    record.ApplicationRoles.Add(GetOrAddRole(roleSystemName));
                }

                _permissionRecordRepository.Insert(record);
            }
        }

        public virtual void UninstallPermissions(IPermissionProvider permissionProvider)
        {
            if (permissionProvider == null)
            {
                throw new ArgumentNullException("permissionProvider");
            }

            foreach (var permission in permissionProvider.GetPermissions() ?? Enumerable.Empty<PermissionRecord>())
            {
                var record = GetPermissionRecordBySystemName(permission.SystemName);
                if (record != null)
                {
                    DeletePermissionRecord(record);
                }
            }
        }

        /// <summary>
        /// The role of that system name; one is added, active and marked as a system role, when
        /// there is none.
        /// </summary>
        private ApplicationRole GetOrAddRole(string roleSystemName)
        {
            var role = _roleRepository.Get(r => r.SystemName == roleSystemName);
            if (role == null)
            {
                role = new ApplicationRole
                {
                    Name = roleSystemName,
                    SystemName = roleSystemName,
                    Active = true,
                    IsSystemRole = true
                };
                _roleRepository.Insert(role);
            }
            return role;
        }

        #endregion

        #region Authorization

        /// <summary>
        /// Whether the current user of the work context has the permission of that system name.
        /// </summary>
        public virtual bool Authorize(string permissionRecordSystemName)
        {
            return Authorize(permissionRecordSystemName, _workContext.CurrentUser);
        }

        /// <summary>
        /// Whether the current user of the work context has the permission.
        /// </summary>
        public virtual bool Authorize(PermissionRecord permission)
        {
            return Authorize(permission, _workContext.CurrentUser);
        }

        /// <summary>
        /// Whether the user has the permission. No permission or no user is never allowed.
        /// </summary>
        public virtual bool Authorize(PermissionRecord permission, IUser user)
        {
            if (permission == null)
            {
                return false;
            }

            return Authorize(permission.SystemName, user);
        }

        private bool Authorize(string permissionRecordSystemName, IUser user)
        {
            var applicationUser = user as ApplicationUser;
            if (string.IsNullOrEmpty(permissionRecordSystemName) || applicationUser == null)
            {
                return false;
            }

            // The user's roles are read from the database by the user's id, not from the user
            // object, which may come from the cache without its roles loaded.
            var userId = applicationUser.Id;
            return _permissionRecordRepository.Table.Any(p =>
                p.SystemName == permissionRecordSystemName &&
                p.ApplicationRoles.Any(r => r.Active && r.Users.Any(ur => ur.UserId == userId)));
        }

        #endregion
    }
}
