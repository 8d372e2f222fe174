/*
 * One payment against an item: amount and date, method and type each given as an id and a name,
 * comments, audit fields with user names, and three state flags.
 */
using System;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    public class ItemPaymentModel : IModel
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public decimal PaymentAmount { get; set; }

        public DateTime PaymentDate { get; set; }

        /// <summary>
        /// The id and name of the method are set separately and nothing keeps them matching.
        /// ItemModel instead holds the PaymentMethod and PaymentType enums.
        /// </summary>
        public int PaymentMethodId { get; set; }

        public string PaymentMethod { get; set; }

        public int PaymentTypeId { get; set; }

        public string PaymentType { get; set; }

        public string Comments { get; set; }

        public long CreatedBy { get; set; }

        public string CreatedByUser { get; set; }

        public DateTime CreatedOn { get; set; }

        public long? LastEditBy { get; set; }

        public string LastEditByUser { get; set; }

        public DateTime? LastEditOn { get; set; }

        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }

        public bool IsDeleted { get; set; }
    }
}
