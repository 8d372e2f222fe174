/*
 * Permission names held as compile-time string constants, each value spelled the same as its
 * field. Being const, the strings are copied into every assembly that uses them, so changing a
 * value means rebuilding those callers.
 */
namespace Dravafen.Web.Frame.Services.Security
{
    /// <summary>
    /// The class is sealed but keeps the default public constructor.
    /// </summary>
    public sealed class PermissionSystemNames
    {
        public const string AccessAdminPanel = "AccessAdminPanel";
        public const string ManageUsers = "ManageUsers";
        public const string AddUser="AddUser";
        public const string EditUser="EditUser";
        public const string DeleteUser = "DeleteUser";
        public const string ManageUserRoles = "ManageUserRoles";
        public const string AddRole = "AddRole";
        public const string EditRole = "EditRole";
        public const string DeleteRole = "DeleteRole";
        public const string ManageLanguages = "ManageLanguages";
        public const string ManageSettings = "ManageSettings";
        public const string ManageActivityLog = "ManageActivityLog";
        public const string ManageEmailAccounts = "ManageEmailAccounts";
        public const string ManagePlugins = "ManagePlugins";
        public const string ManageSystemLog = "ManageSystemLog";
        public const string ManageResources = "ManageResources";
    }
}
