/*
 * Flat view of one vehicle item covering identity, trade-in, purchase, pricing, sale, title,
 * expenses, display, damage, deal, insurance, repair and audit data, plus child lists of media,
 * options, expenses, issues and payments. Derived figures such as PurchasedAgoDays, TotalDue,
 * NetProfit and the issue counts are plain settable values; nothing here computes them, so whoever
 * fills the model decides what they hold. The static Damages table gives labels for DamageType
 * codes.
 */
using System;
using System.Collections.Generic;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Finance;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
    /// <summary>
    /// Derives from Model, while the child models it lists implement IModel.
    /// </summary>
    public class ItemModel : Model
    {
        /// <summary>
        /// A single static dictionary shared by all instances, and writable through IDictionary, so
        /// any change shows everywhere. Keys run from 1 to 6; for example DamageType 3 reads Front
        /// end damage. A code outside that range has no entry, so the indexer throws
        /// KeyNotFoundException where TryGetValue would return false.
        /// </summary>
        public static IDictionary<int, string> Damages { get; } = new Dictionary<int, string>
        {
            { 1, "Clean" },
            { 2, "Minor dents and scratches" },
            { 3, "Front end damage" },
            { 4, "Rear end damage" },
            { 5, "Side damage" },
            { 6, "Normal wear" }
        };

        public int Id { get; set; }

        public string No { get; set; }

        /// <summary>
        /// The same DocType enum that ItemRequestModel filters on and ItemSearchCriteria reports
        /// by.
        /// </summary>
        public DocType DocType { get; set; }

        public string Type { get; set; }

        public string Description { get; set; }

        public string Vin { get; set; }

        public string Model { get; set; }

        public string Color { get; set; }

        public string Make { get; set; }

        public int Year { get; set; }

        public string Trim { get; set; }

        public string TradeVin { get; set; }

        public string TradeMake { get; set; }

        public string TradeModel { get; set; }

        /// <summary>
        /// The trade-in numbers are all nullable, so an item with no trade-in can leave them null.
        /// </summary>
        public int? TradeYear { get; set; }

        public decimal? TradePrice { get; set; }

        public decimal? BillTradePrice { get; set; }

        public int? TradeMiles { get; set; }

        public string TradeColor { get; set; }

        public string Plate { get; set; }

        public int? Mileage { get; set; }

        public string OdometerDef { get; set; }

        public string Lot { get; set; }

        /// <summary>
        /// One of the three dates ItemSearchCriteria.ReportBy can choose, along with PurchaseDate
        /// and SoldDate.
        /// </summary>
        public DateTime? LotDate { get; set; }

        public int? WarrantyId { get; set; }

        public string Warranty { get; set; }

        /// <summary>
        /// Nullable, so an unset value can be told apart from any ItemFlags value.
        /// </summary>
        public ItemFlags? Flags { get; set; }

        /// <summary>
        /// Not nullable, so an item with no seller set reads 0.
        /// </summary>
        public int PurchasedFromId { get; set; }

        public string PurchasedFrom { get; set; }

        /// <summary>
        /// Always holds a date, unlike LotDate and SoldDate, which may be null.
        /// </summary>
        public DateTime PurchaseDate { get; set; }

        public string PurchasedAgo { get; set; }

        /// <summary>
        /// Set from outside along with PurchasedAgo; nothing here works either one out from
        /// PurchaseDate.
        /// </summary>
        public int PurchasedAgoDays { get; set; }

        public decimal? PurchaseCost { get; set; }

        public decimal? PurchaseCostIncExpenses { get; set; }

        public decimal? RetailCost { get; set; }

        /// <summary>
        /// RetailCostOld, RetailCostChangedOn and CashPriceChangedDays are stored values; setting
        /// RetailCost updates none of them.
        /// </summary>
        public decimal? RetailCostOld { get; set; }

        public DateTime? RetailCostChangedOn { get; set; }

        public int? CashPriceChangedDays { get; set; }

        public decimal? SoldCost { get; set; }

        public decimal? SuggestedPrice { get; set; }

        public decimal? MarketPrice { get; set; }

        public decimal? FinancePrice { get; set; }

        public decimal? BillPrice { get; set; }

        public decimal? SalesTax { get; set; }

        public decimal? RegistrationFee { get; set; }

        public decimal? MiscFee { get; set; }

        public DateTime? BillDate { get; set; }

        public int? SoldToId { get; set; }

        public DateTime? SoldDate { get; set; }

        public string SoldToName { get; set; }

        public string SoldToPhone { get; set; }

        public string SoldToAddress { get; set; }

        public PaymentType? PaymentType { get; set; }

        public PaymentMethod? PayMethod { get; set; }

        public long? SalesmanId { get; set; }

        public string Comment { get; set; }

        public string CommentForClient { get; set; }

        /// <summary>
        /// An id, while Brand holds a TitleBrandModel; each is set separately.
        /// </summary>
        public int? TitleBrand { get; set; }

        public TitleBrandModel Brand { get; set; }

        /// <summary>
        /// TitleStatusId and its last-edit fields form one group; TitStatus, TitStatusState and
        /// their own last-edit fields form a second, separate group.
        /// </summary>
        public int? TitleStatusId { get; set; }

        public string TitleStatus { get; set; }

        public bool IsSellReady { get; set; }

        public long? TitleStatusIdLastEditBy { get; set; }

        public string TitleStatusIdLastEditByName { get; set; }

        public DateTime? TitleStatusIdLastEditOn { get; set; }

        public string TitStatus { get; set; }

        /// <summary>
        /// A plain int, with no named values given here.
        /// </summary>
        public int TitStatusState { get; set; }

        public long? TitStatusLastEditBy { get; set; }

        public string TitStatusLastEditByName { get; set; }

        public DateTime? TitStatusLastEditOn { get; set; }

        public bool TitleGivenToCustomer { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Stored on its own; nothing here adds up the labor, towing, floor plan, parts and sales
        /// fee amounts into it.
        /// </summary>
        public decimal? Expenses { get; set; }

        public bool ExpensesClosed { get; set; }

        public decimal? ExpensesLabor { get; set; }

        public decimal? ExpensesTowing { get; set; }

        public decimal? ExpensesFloorPlanFee { get; set; }

        public decimal? ExpensesParts { get; set; }

        public decimal? ExpensesSalesFee { get; set; }

        public bool BestOffer { get; set; }

        public int Views { get; set; }

        public bool PriceNegotiable { get; set; }

        public bool DisplayAtHome { get; set; }

        public bool DisplayInCarList { get; set; }

        public string CustomerCameFrom { get; set; }

        public string Advertisments { get; set; }

        /// <summary>
        /// A list of affiliates, while ItemSearchCriteria.Affiliate takes a single string; null
        /// unless set.
        /// </summary>
        public IEnumerable<string> Affiliate { get; set; }

        public bool IsDamaged { get; set; }

        /// <summary>
        /// Looked up in Damages, so 6 gives Normal wear; IsDamaged is set separately and is not
        /// tied to this code.
        /// </summary>
        public int? DamageType { get; set; }

        public string CarCondition { get; set; }

        /// <summary>
        /// Three states: true, false, or null when unknown.
        /// </summary>
        public bool? Rebuildable { get; set; }

        public string FloorPlan { get; set; }

        public string DealStatus { get; set; }

        public string DealStatusComment { get; set; }

        public DateTime? DealStatusDate { get; set; }

        public DateTime? DealClosedDate { get; set; }

        public decimal? TotalPaidAmount { get; set; }

        /// <summary>
        /// TotalPaidAmountBoS and TotalDueBoS are kept apart from TotalPaidAmount and TotalDue, and
        /// none of the four is computed here.
        /// </summary>
        public decimal? TotalPaidAmountBoS { get; set; }

        public decimal? TotalDue { get; set; }

        public decimal? TotalDueBoS { get; set; }

        public decimal? NetProfit { get; set; }

        public decimal? GrossProfit { get; set; }

        public int? OwnershipId { get; set; }

        public decimal? OwnershipRatio { get; set; }

        public string InsCompany { get; set; }

        public string InsNo { get; set; }

        public DateTime? InsEffectiveDate { get; set; }

        public DateTime? InsExpirationDate { get; set; }

        public string PlateTrackNo { get; set; }

        public string DriverLicense { get; set; }

        public DateTime? TakenForRepairDate { get; set; }

        /// <summary>
        /// These three counts are stored and not taken from Issues, so they can disagree with that
        /// list.
        /// </summary>
        public int IssueCount { get; set; }

        public int IssueFixedCount { get; set; }

        public int IssueInProcessCount { get; set; }

        public string ImportId { get; set; }

        public string ImageUrl { get; set; }

        public string ImageLg { get; set; }

        public string ImageMd { get; set; }

        public string ImageSm { get; set; }

        /// <summary>
        /// Stored on its own, so it can differ from the number of entries in MediaList.
        /// </summary>
        public int MediaCount { get; set; }

        public string OnSaleAgo { get; set; }

        public int? OnSaleAgoDays { get; set; }

        public long CreatedBy { get; set; }

        public string CreatedByUser { get; set; }

        public DateTime CreatedOn { get; set; }

        public long? LastEditBy { get; set; }

        public string LastEditByUser { get; set; }

        public DateTime? LastEditOn { get; set; }

        /// <summary>
        /// None of the child lists is given an initial value, so each is null until filled.
        /// </summary>
        public IEnumerable<MediaModel> MediaList { get; set; }

        public IEnumerable<ItemOptionModel> Options { get; set; }

        public IEnumerable<ItemExpenseModel> ExpenseList { get; set; }

        public IEnumerable<ItemIssueModel> Issues { get; set; }

        public IEnumerable<ItemPaymentModel> Payments { get; set; }
    }
}
