/*
 * Carries one report on a set of items. It holds counts and money totals, groupings by key, a list
 * of best-price items and ad counts. Most figures come twice, as a Total and a SubTotal, but the
 * two sets differ. TotalExpensesSalesFee, TotalCountInDeposit and TotalCountPartiallyPaid have no
 * SubTotal, and SubTotalNotPublished has no Total. The class only holds data; it computes nothing
 * and enforces no consistency between its figures.
 */
using System.Collections.Generic;

namespace Dravafen.Automotive.Common.Domain.Auto
{
    public class ItemStatisticData
    {
        public int TotalCount { get; set; }

        public int TotalUserCreats { get; set; }

        public int TotalPurchasedFromCompany { get; set; }

        public int TotalSoldToCompany { get; set; }

        /// <summary>
        /// The groupings are IEnumerable, so an unevaluated query can be stored here. It then runs
        /// each time it is enumerated, possibly after the context that built it is gone.
        /// </summary>
        public IEnumerable<ItemStatisticByDocType> ItemsByDocType { get; set; }

        public IEnumerable<ItemStatisticByType> ItemsByType { get; set; }

        public IEnumerable<ItemStatisticByMakeType> ItemsByMakeType { get; set; }

        public IEnumerable<ItemStatisticByDealStatus> ItemsByDealStatus { get; set; }

        public IEnumerable<ItemStatisticByColor> ItemsByColor { get; set; }

        public IEnumerable<ItemStatisticByYear> ItemsByYear { get; set; }

        public IEnumerable<ItemStatisticTotalPrice> TotalPriceByDocType { get; set; }

        public IEnumerable<ItemStatisticTotalPrice> TotalPriceByType { get; set; }

        public IEnumerable<ItemStatisticTotalPrice> TotalPriceByMake { get; set; }

        /// <summary>
        /// TotalBestPrice holds whole Item rows rather than a key and a count, so serializing it
        /// writes each item's scalar columns.
        /// </summary>
        public IEnumerable<Item> TotalBestPrice { get; set; }

        /// <summary>
        /// ItemsByMonth and ItemsByDay share ItemStatisticByPeriod, whose rows are keyed by DocType
        /// and Timer.
        /// </summary>
        public IEnumerable<ItemStatisticByPeriod> ItemsByMonth { get; set; }

        public IEnumerable<ItemStatisticByPeriod> ItemsByDay { get; set; }

        public int TotalPublished { get; set; }

        public int TotalDamaged { get; set; }

        /// <summary>
        /// The totals are non-nullable decimals while Item's matching fields are decimal?, so a
        /// total here cannot tell missing values from a sum of 0.
        /// </summary>
        public decimal TotalExpenses { get; set; }

        public decimal TotalExpensesLabor { get; set; }

        public decimal TotalExpensesTowing { get; set; }

        public decimal TotalFloorPlanFee { get; set; }

        public decimal TotalExpensesParts { get; set; }

        public decimal TotalExpensesSalesFee { get; set; }

        public decimal TotalPurchaseCost { get; set; }

        public decimal TotalPurchasePrice { get; set; }

        public decimal TotalRetailPrice { get; set; }

        public decimal TotalSoldPrice { get; set; }

        public decimal TotalGrossProfit { get; set; }

        public decimal TotalNetProfit { get; set; }

        public decimal TotalDue { get; set; }

        public decimal TotalPaidAmount { get; set; }

        public decimal TotalSoldCash { get; set; }

        public decimal TotalSoldCheck { get; set; }

        public decimal TotalSoldTransfer { get; set; }

        public int TotalCountInDeposit { get; set; }

        public int TotalCountPartiallyPaid { get; set; }

        public int SubTotalCount { get; set; }

        public int SubTotalPublished { get; set; }

        public int SubTotalNotPublished { get; set; }

        public int SubTotalDamaged { get; set; }

        public decimal SubTotalExpenses { get; set; }

        public decimal SubTotalExpensesLabor { get; set; }

        public decimal SubTotalExpensesTowing { get; set; }

        public decimal SubTotalFloorPlanFee { get; set; }

        public decimal SubTotalExpensesParts { get; set; }

        public decimal SubTotalPurchaseCost { get; set; }

        public decimal SubTotalPurchasePrice { get; set; }

        public decimal SubTotalRetailPrice { get; set; }

        public decimal SubTotalSoldPrice { get; set; }

        public decimal SubTotalGrossProfit { get; set; }

        public decimal SubTotalNetProfit { get; set; }

        public decimal SubTotalDue { get; set; }

        public decimal SubTotalPaidAmount { get; set; }

        public decimal SubTotalSoldCash { get; set; }

        public decimal SubTotalSoldCheck { get; set; }

        public decimal SubTotalSoldTransfer { get; set; }

        /// <summary>
        /// The ad counts are Lists, unlike the IEnumerable groupings, so entries can be added after
        /// assignment.
        /// </summary>
        public List<AdStatsData> TotalAdStatses { get; set; }

        public List<AdStatsData> SubTotalAdStatses { get; set; }
    }
}
