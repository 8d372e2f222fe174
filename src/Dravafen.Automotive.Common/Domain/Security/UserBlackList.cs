/*
 * A blacklist entry that names a user id, an email or an ip, with an Active flag and links to the
 * users who created and last edited it.
 */
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class UserBlackList : Model
    {
        public virtual int Id { get; set; }

        /// <summary>
        /// Nullable, so an entry need not name a user.
        /// </summary>
        public virtual long? UserId { get; set; }

        public virtual string Email { get; set; }

        public virtual string Ip { get; set; }

        public virtual bool Active { get; set; }

        public virtual ApplicationUser CreatedByUser { get; set; }

        public virtual ApplicationUser LastEditByUser { get; set; }
    }
}
