/*
 * Logs one title entry for an item: the status and location as free text, the GivenBy user,
 * comments, and the creator and editor users. Status is text and does not point to an
 * ItemTitleStatus row. ItemId is a bare int with no Item navigation. GivenById is a non-nullable
 * long, so every entry names a user.
 */
using System;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class ItemTitleStatusTrack : Model
    {
        public virtual int Id { get; set; }

        public virtual int ItemId { get; set; }

        public virtual string Status { get; set; }

        public virtual string Location { get; set; }

        public virtual long GivenById { get; set; }

        public virtual ApplicationUser GivenBy { get; set; }

        public virtual string Comments { get; set; }

        public virtual long CreatedBy { get; set; }

        public virtual ApplicationUser CreatedByUser { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual long? LastEditBy { get; set; }

        public virtual ApplicationUser LastEditByUser { get; set; }

        public virtual DateTime? LastEditOn { get; set; }
    }
}
