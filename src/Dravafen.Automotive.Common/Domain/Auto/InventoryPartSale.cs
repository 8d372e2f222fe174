/*
 * Records one part lot offered for sale. It holds stock and lot details, cost, price, fee and net
 * amounts, the buyer and shipping, and vehicle fields (Vin, Year, Make, Model, Color). The creator
 * and last editor are kept as user ids. It has no navigation properties, so loading one never
 * pulls in other rows. ApplicationDbContext maps it directly, and three flags marked NotMapped
 * hold edit state that is never written to its table.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class InventoryPartSale : Model
    {
        public virtual int Id { get; set; }

        /// <summary>
        /// StockId is nullable, so a sale may carry no stock number.
        /// </summary>
        public virtual int? StockId { get; set; }

        public virtual string ShortName { get; set; }

        public virtual string LongName { get; set; }

        public virtual string StockCategory { get; set; }

        public virtual string StockStatus { get; set; }

        public virtual string StockCondition { get; set; }

        public virtual string LotId { get; set; }

        public virtual string LotType { get; set; }

        public virtual string LotLocation { get; set; }

        public virtual string LotMarketUrl { get; set; }

        public virtual string LotUrl { get; set; }

        public virtual DateTime? LotDate { get; set; }

        /// <summary>
        /// The money amounts are non-nullable decimals, so an amount never entered is stored as 0,
        /// not as an empty value.
        /// </summary>
        public virtual decimal LotCost { get; set; }

        public virtual decimal LotPrice { get; set; }

        public virtual decimal LotMarketPrice { get; set; }

        public virtual decimal LotSellFee { get; set; }

        public virtual decimal LotShippingCost { get; set; }

        public virtual decimal LotExpenseAmount { get; set; }

        public virtual decimal LotSoldPrice { get; set; }

        public virtual decimal LotNetAmoumt { get; set; }

        public virtual string LotWarranty { get; set; }

        public virtual string SoldTo { get; set; }

        public virtual string SoldToContact { get; set; }

        public virtual DateTime? SoldDate { get; set; }

        public virtual DateTime? ShipDate { get; set; }

        public virtual string ShipBy { get; set; }

        public virtual string ShipNotes { get; set; }

        public virtual string Vin { get; set; }

        public virtual int Year { get; set; }

        public virtual string Make { get; set; }

        public virtual string Model { get; set; }

        public virtual string Color { get; set; }

        public virtual string Comments { get; set; }

        public virtual string SelerNotes { get; set; }

        public virtual string Issues { get; set; }

        public virtual string EbayAccount { get; set; }

        /// <summary>
        /// CreatedBy and LastEditBy are long user ids, the type of ApplicationUser's key, with no
        /// navigation to the user.
        /// </summary>
        public virtual long CreatedBy { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual long? LastEditBy { get; set; }

        public virtual DateTime? LastEditOn { get; set; }

        /// <summary>
        /// EF ignores IsNew, IsDirty and IsDeleted. Values set on them are lost when the row is
        /// read again, and SaveChanges never looks at them.
        /// </summary>
        [NotMapped]
        public virtual bool IsNew { get; set; }

        [NotMapped]
        public virtual bool IsDirty { get; set; }

        [NotMapped]
        public virtual bool IsDeleted { get; set; }
    }
}
