/*
 * Records one user activity: its type, the acting user, a comment and the creation time.
 */
using System;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Logging
{
    public class ActivityLog : Model
    {
        public virtual int Id { get; set; }

        /// <summary>
        /// Id of the type, kept beside the ActivityLogType navigation property.
        /// </summary>
        public virtual int ActivityLogTypeId { get; set; }

        public virtual ActivityLogType ActivityLogType { get; set; }

        public virtual ApplicationUser User { get; set; }

        public virtual string Comment { get; set; }

        public virtual DateTime CreatedOn { get; set; }
    }
}
