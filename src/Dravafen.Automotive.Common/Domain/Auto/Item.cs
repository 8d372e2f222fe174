/*
 * Holds one vehicle record. It covers specs, trade-in, purchase and sale prices, title and
 * insurance details, stored expense and profit sums, and lists of options, media, expenses, issues
 * and payments. Scalar foreign keys sit beside navigation properties, and every navigation and
 * list carries JsonIgnore, so serializing an item writes the keys and never walks into related
 * rows. Every member is virtual so Entity Framework can build lazy-loading proxies.
 * ApplicationDbContext switches lazy loading off when it is disposed. The expense, issue and
 * payment lists are tied to its SaveChanges, which deletes rows taken off them.
 */
using System;
using System.Collections.Generic;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Domain.Finance;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Domain;
using Newtonsoft.Json;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    /// <summary>
    /// A vehicle. Its JSON form (the statistics' rows) holds its own columns only: a related record
    /// would be read while the rows are still being read, and MariaDB has one open reader a connection.
    /// </summary>
    public class Item : Model
    {
        public virtual int Id { get; set; }

        public virtual string No { get; set; }

        /// <summary>
        /// DocType is not nullable, so every item has one. The statistics rows
        /// ItemStatisticByDocType and ItemStatisticByPeriod group by it.
        /// </summary>
        public virtual DocType DocType { get; set; }

        public virtual string Type { get; set; }

        public virtual string Description { get; set; }

        public virtual string Vin { get; set; }

        public virtual string Model { get; set; }

        public virtual string Color { get; set; }

        public virtual string Make { get; set; }

        public virtual int Year { get; set; }

        public virtual string Trim { get; set; }

        public virtual string TradeVin { get; set; }

        public virtual string TradeMake { get; set; }

        public virtual string TradeModel { get; set; }

        /// <summary>
        /// The trade-in numbers are nullable, so an item with no trade-in holds null in them, not
        /// 0.
        /// </summary>
        public virtual int? TradeYear { get; set; }

        public virtual decimal? TradePrice { get; set; }

        public virtual decimal? BillTradePrice { get; set; }

        public virtual int? TradeMiles { get; set; }

        public virtual string TradeColor { get; set; }

        public virtual string Plate { get; set; }

        public virtual int? Mileage { get; set; }

        public virtual string OdometerDef { get; set; }

        public virtual string Lot { get; set; }

        public virtual DateTime? LotDate { get; set; }

        /// <summary>
        /// By EF's naming convention, a property named as its navigation plus Id is that
        /// navigation's foreign key; WarrantyId, PurchasedFromId, SoldToId, SalesmanId and
        /// TitleStatusId follow it. A nullable key makes the link optional and a non-nullable one
        /// makes it required.
        /// </summary>
        public virtual int? WarrantyId { get; set; }

        [JsonIgnore]
        public virtual Warranty Warranty { get; set; }

        public virtual ItemFlags? Flags { get; set; }

        /// <summary>
        /// PurchasedFromId is int, not int?, so every item has to name the company it was bought
        /// from.
        /// </summary>
        public virtual int PurchasedFromId { get; set; }

        [JsonIgnore]
        public virtual Company PurchasedFrom { get; set; }

        public virtual DateTime PurchaseDate { get; set; }

        public virtual decimal? PurchaseCost { get; set; }

        public virtual decimal? RetailCost { get; set; }

        public virtual decimal? RetailCostOld { get; set; }

        public virtual DateTime? RetailCostChangedOn { get; set; }

        public virtual decimal? SoldCost { get; set; }

        public virtual decimal? SuggestedPrice { get; set; }

        public virtual decimal? BestPrice { get; set; }

        public virtual decimal? MarketPrice { get; set; }

        public virtual decimal? FinancePrice { get; set; }

        public virtual decimal? BillPrice { get; set; }

        public virtual decimal? SalesTax { get; set; }

        public virtual decimal? RegistrationFee { get; set; }

        public virtual decimal? MiscFee { get; set; }

        public virtual DateTime? BillDate { get; set; }

        public virtual int? SoldToId { get; set; }

        [JsonIgnore]
        public virtual Company SoldTo { get; set; }

        public virtual DateTime? SoldDate { get; set; }

        public virtual string SoldToName { get; set; }

        public virtual string SoldToPhone { get; set; }

        public virtual string SoldToAddress { get; set; }

        public virtual PaymentType? PaymentType { get; set; }

        public virtual PaymentMethod? PayMethod { get; set; }

        public virtual long? SalesmanId { get; set; }

        [JsonIgnore]
        public virtual ApplicationUser Salesman { get; set; }

        public virtual string Comment { get; set; }

        public virtual string CommentForClient { get; set; }

        /// <summary>
        /// The int? TitleBrand and the navigation Brand have names that EF's Id naming convention
        /// does not pair.
        /// </summary>
        public virtual int? TitleBrand { get; set; }

        [JsonIgnore]
        public virtual TitleBrand Brand { get; set; }

        public virtual int? TitleStatusId { get; set; }

        [JsonIgnore]
        public virtual ItemTitleStatus TitleStatus { get; set; }

        /// <summary>
        /// TitleStatusIdLastEditBy and TitleStatusIdLastEditOn record changes to TitleStatusId.
        /// TitStatusLastEditBy and TitStatusLastEditOn do the same for the free-text TitStatus.
        /// Both pairs are apart from LastEditBy and LastEditOn.
        /// </summary>
        public virtual long? TitleStatusIdLastEditBy { get; set; }

        [JsonIgnore]
        public virtual ApplicationUser TitleStatusIdLastEditByUser { get; set; }

        public virtual DateTime? TitleStatusIdLastEditOn { get; set; }

        public virtual string TitStatus { get; set; }

        public virtual long? TitStatusLastEditBy { get; set; }

        [JsonIgnore]
        public virtual ApplicationUser TitStatusLastEditByUser { get; set; }

        public virtual DateTime? TitStatusLastEditOn { get; set; }

        public virtual bool TitleGivenToCustomer { get; set; }

        public virtual int Quantity { get; set; }

        /// <summary>
        /// Expenses is a stored sum beside its Labor, Towing, FloorPlanFee, Parts and SalesFee
        /// fields. Nothing in this class recomputes it from them or from ExpenseList, so code that
        /// changes expenses has to update it as well.
        /// </summary>
        public virtual decimal? Expenses { get; set; }

        public virtual bool ExpensesClosed { get; set; }

        public virtual decimal? ExpensesLabor { get; set; }

        public virtual decimal? ExpensesTowing { get; set; }

        public virtual decimal? ExpensesFloorPlanFee { get; set; }

        public virtual decimal? ExpensesParts { get; set; }

        public virtual decimal? ExpensesSalesFee { get; set; }

        public virtual bool BestOffer { get; set; }

        public virtual int Views { get; set; }

        public virtual bool PriceNegotiable { get; set; }

        public virtual bool DisplayAtHome { get; set; }

        public virtual bool DisplayInCarList { get; set; }

        public virtual string CustomerCameFrom { get; set; }

        public virtual string Advertisments { get; set; }

        public virtual string Affiliate { get; set; }

        public virtual bool IsDamaged { get; set; }

        public virtual int? DamageType { get; set; }

        public virtual bool? Rebuildable { get; set; }

        public virtual string FloorPlan { get; set; }

        public virtual string DealStatus { get; set; }

        public virtual string DealStatusComment { get; set; }

        public virtual DateTime? DealStatusDate { get; set; }

        public virtual DateTime? DealClosedDate { get; set; }

        /// <summary>
        /// The paid, due and profit amounts are stored values; this class does not derive them from
        /// Payments or from the prices.
        /// </summary>
        public virtual decimal? TotalPaidAmount { get; set; }

        public virtual decimal? TotalPaidAmountBoS { get; set; }

        public virtual decimal? TotalDue { get; set; }

        public virtual decimal? TotalDueBoS { get; set; }

        public virtual decimal? NetProfit { get; set; }

        public virtual decimal? GrossProfit { get; set; }

        public virtual int? OwnershipId { get; set; }

        public virtual decimal? OwnershipRatio { get; set; }

        public virtual string InsCompany { get; set; }

        public virtual string InsNo { get; set; }

        public virtual DateTime? InsEffectiveDate { get; set; }

        public virtual DateTime? InsExpirationDate { get; set; }

        public virtual string PlateTrackNo { get; set; }

        public virtual string DriverLicense { get; set; }

        public virtual DateTime? TakenForRepairDate { get; set; }

        /// <summary>
        /// IssueCount, IssueFixedCount, IssueInProcessCount and MediaCount are stored counters that
        /// this class does not keep in step with Issues or MediaList.
        /// </summary>
        public virtual int IssueCount { get; set; }

        public virtual int IssueFixedCount { get; set; }

        public virtual int IssueInProcessCount { get; set; }

        public virtual string ImportId { get; set; }

        public virtual string ImageUrl { get; set; }

        public virtual int MediaCount { get; set; }

        public virtual long CreatedBy { get; set; }

        [JsonIgnore]
        public virtual ApplicationUser CreatedByUser { get; set; }

        public virtual DateTime CreatedOn { get; set; }

        public virtual long? LastEditBy { get; set; }

        [JsonIgnore]
        public virtual ApplicationUser LastEditByUser { get; set; }

        public virtual DateTime? LastEditOn { get; set; }

        private ICollection<ItemOption> _options;

        // A new item starts with an empty list; EF's proxies replace it with their own.
        [JsonIgnore]
        public virtual ICollection<ItemOption> Options
        {
            get { return _options ?? (_options = new List<ItemOption>()); }
            // Assigning null is allowed: the next read puts a new empty list in its place, so
            // callers never get null.
            set { _options = value; }
        }

        private ICollection<Media> _mediaList;

        [JsonIgnore]
        public virtual ICollection<Media> MediaList
        {
            // Once the context is disposed, lazy loading is off. A list that was never loaded then
            // falls through to this getter and reads as empty, the same as an item with no media.
            get { return _mediaList ?? (_mediaList = new List<Media>()); }
            set { _mediaList = value; }
        }

        private ICollection<ItemExpense> _expenseList;

        /// <summary>
        /// ApplicationDbContext.SaveChanges deletes rows removed from this list, from Issues or
        /// from Payments, because their back reference becomes null. Rows removed from Options or
        /// MediaList get no such handling.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<ItemExpense> ExpenseList
        {
            // Each ItemExpense points back through its Line property, not one named Item.
            get { return _expenseList ?? (_expenseList = new List<ItemExpense>()); }
            set { _expenseList = value; }
        }

        private ICollection<ItemIssue> _issues;

        [JsonIgnore]
        public virtual ICollection<ItemIssue> Issues
        {
            get { return _issues ?? (_issues = new List<ItemIssue>()); }
            set { _issues = value; }
        }

        private ICollection<ItemPayment> _payments;

        [JsonIgnore]
        public virtual ICollection<ItemPayment> Payments
        {
            get { return _payments ?? (_payments = new List<ItemPayment>()); }
            set { _payments = value; }
        }
    }
}
