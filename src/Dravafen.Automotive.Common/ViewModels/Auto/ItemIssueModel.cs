/*
 * An issue found on an item, with its status, type text, estimate date, repair cost and comments.
 * The creator and last editor appear twice, as ids and as full ApplicationUserModel objects, and
 * nothing here ties each pair together, so the code that fills the model must set both.
 */
using System;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.ViewModels.Account;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ItemIssueModel : IModel
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public string IssueName { get; set; }

        /// <summary>
        /// Uses the ItemIssueStatus enum, while IssueType is free text.
        /// </summary>
        public ItemIssueStatus IssueStatus { get; set; }

        public string IssueType { get; set; }

        public DateTime EstimatedOn { get; set; }

        public decimal RepairCost { get; set; }

        public string Comments { get; set; }

        public long CreatedBy { get; set; }

        public ApplicationUserModel CreatedByUser { get; set; }

        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// LastEditBy, LastEditByUser and LastEditOn are all nullable, so an issue that has never
        /// been edited leaves all three empty.
        /// </summary>
        public long? LastEditBy { get; set; }

        public ApplicationUserModel LastEditByUser { get; set; }

        public DateTime? LastEditOn { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
