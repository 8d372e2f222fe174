/*
 * One entry in an item's title status trail: status and location text, the giver by id and name,
 * comments, creator and editor by id and name, and three state flags.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ItemTitleStatusTrackModel : IModel
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public string Status { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// GivenById and GivenBy hold the id and the name separately; nothing here links one to the
        /// other.
        /// </summary>
        public long GivenById { get; set; }

        public string GivenBy { get; set; }

        public string Comments { get; set; }

        public long CreatedBy { get; set; }

        public string CreatedByName { get; set; }

        public DateTime CreatedOn { get; set; }

        public long? LastEditBy { get; set; }

        public string LastEditByName { get; set; }

        public DateTime? LastEditOn { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
