/*
 * Tracks a purchased vehicle's title paperwork: its vin, purchase and due dates, the amount paid
 * to an agency, title status, sent text and plate, with audit fields. The three state flags are
 * marked NotMapped, so they live only in memory and are not part of the database mapping.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class TitleStatusDue : Model
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string YearModel { get; set; }

        public virtual string Vin { get; set; }

        public virtual DateTime DatePurchase { get; set; }

        public virtual DateTime DateDue { get; set; }

        public virtual string PinkSlip { get; set; }

        public virtual string ToPenndot { get; set; }

        /// <summary>
        /// Nullable, so a record may have no payment amount at all, which is distinct from zero.
        /// </summary>
        public virtual decimal? PaidToAgency { get; set; }

        public virtual string TitleStatus { get; set; }

        public virtual string Sent { get; set; }

        public virtual string PlateNumber { get; set; }

        /// <summary>
        /// Not nullable, unlike LastEditBy, so every record holds a creator id.
        /// </summary>
        public virtual long CreatedBy { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual long? LastEditBy { get; set; }

        public virtual DateTime? LastEditOn { get; set; }

        /// <summary>
        /// NotMapped keeps these flags out of the table, so after a load from the database all
        /// three read false.
        /// </summary>
        [NotMapped]
        public virtual bool IsNew { get; set; }

        [NotMapped]
        public virtual bool IsDirty { get; set; }

        [NotMapped]
        public virtual bool IsDeleted { get; set; }
    }
}
