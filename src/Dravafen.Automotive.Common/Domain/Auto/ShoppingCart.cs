/*
 * A persisted cart entry that ties one item to a price, notes, a status with its reason, and who
 * created and last edited it and when.
 */
using System;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    /// <summary>
    /// Every member is virtual, so a generated subclass can override any of them.
    /// </summary>
    public class ShoppingCart : Model
    {
        public virtual int ItemId { get; set; }

        public virtual string Token { get; set; }

        public virtual Item Item { get; set; }

        public virtual decimal Price { get; set; }

        public virtual string Notes { get; set; }

        public virtual CartItemStatus Status { get; set; }

        public virtual string StatusReason { get; set; }

        /// <summary>
        /// Nullable, so an entry can exist with no creating user id recorded.
        /// </summary>
        public virtual long? CreatedBy { get; set; }

        public virtual ApplicationUser CreatedByUser { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        /// <summary>
        /// Nullable, like LastEditOn, so an entry may carry no edit record at all.
        /// </summary>
        public virtual long? LastEditBy { get; set; }

        public virtual ApplicationUser LastEditByUser { get; set; }

        public virtual DateTime? LastEditOn { get; set; }
    }
}
