using System.Collections.Generic;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Security
{
    /// <summary>
    /// Something a user may be allowed to do, and the roles that are allowed to do it.
    /// </summary>
    public class PermissionRecord : Model
    {
        private ICollection<ApplicationRole> _applicationRoles;

        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        /// <summary>
        /// The name that code asks for, one of PermissionSystemNames.
        /// </summary>
        public virtual string SystemName { get; set; }

        public virtual string Category { get; set; }

        public virtual ICollection<ApplicationRole> ApplicationRoles
        {
            get { return _applicationRoles ?? (_applicationRoles = new List<ApplicationRole>()); }
            protected set { _applicationRoles = value; }
        }
    }
}
