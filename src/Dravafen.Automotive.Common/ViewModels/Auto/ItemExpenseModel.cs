/*
 * One expense line of an item: type name, date, amount and comments, with the creator and last
 * editor each given as both an id and a display name, plus three state flags.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ItemExpenseModel : IModel
    {
        public int Id { get; set; }

        public int LineId { get; set; }

        /// <summary>
        /// The type's name as text, not an ExpenseTypeModel or its id.
        /// </summary>
        public string ExpenseType { get; set; }

        public DateTime ExpenseDate { get; set; }

        public decimal ExpenseAmount { get; set; }

        public string Comments { get; set; }

        public long CreatedBy { get; set; }

        public string CreatedByUser { get; set; }

        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Nullable like LastEditOn, so a line that has never been edited holds neither an id nor a
        /// date.
        /// </summary>
        public long? LastEditBy { get; set; }

        public string LastEditByUser { get; set; }

        public DateTime? LastEditOn { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
