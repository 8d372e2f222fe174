/*
 * Records one expense charged to an item: a date, an amount, a free-text type, comments, and the
 * creator and editor users. The non-nullable LineId makes Line a required link to the Item. When
 * the row is taken off Item.ExpenseList, ApplicationDbContext.SaveChanges finds Line null and
 * deletes the row.
 */
using System;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class ItemExpense : Model
    {
        public virtual int Id { get; set; }

        public virtual int LineId { get; set; }

        public virtual Item Line { get; set; }

        public virtual string ExpenseType { get; set; }

        public virtual DateTime ExpenseDate { get; set; }

        public virtual decimal ExpenseAmount { get; set; }

        public virtual string Comments { get; set; }

        public virtual long CreatedBy { get; set; }

        public virtual ApplicationUser CreatedByUser { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual long? LastEditBy { get; set; }

        public virtual ApplicationUser LastEditByUser { get; set; }

        public virtual DateTime? LastEditOn { get; set; }
    }
}
