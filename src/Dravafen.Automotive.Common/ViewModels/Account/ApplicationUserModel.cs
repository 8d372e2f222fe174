/*
 * View shape of a user account with its id, name, email, password text, status flags, activity
 * dates, last ip and role list.
 */
using System;
using System.Collections.Generic;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Account
{
    public class ApplicationUserModel : IModel
    {
        public long Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string SystemName { get; set; }

        public bool EmailConfirmed { get; set; }

        public bool IsActive { get; set; }

        public bool IsOnline { get; set; }

        public bool IsSystemAccount { get; set; }

        public DateTime LastActivityDate { get; set; }

        /// <summary>
        /// Nullable, unlike LastActivityDate, so a user who has never logged in can be shown.
        /// </summary>
        public DateTime? LastLoginDate { get; set; }

        public string LastIpAddress { get; set; }

        /// <summary>
        /// Holds ApplicationRoleModel entries, not the identity role link rows, and is null unless
        /// set.
        /// </summary>
        public IEnumerable<ApplicationRoleModel> Roles { get; set; }
    }
}
