/*
 * Computes counts and money totals, with matching sub-totals, for the items chosen by an
 * ItemSearchCriteria. The base query comes from GetStatistic and is then passed through
 * GetSortFilter. Totals are taken over that query, and sub-totals over the same query narrowed by
 * a predicate built from the criteria's search text and report date range. Each Count and Sum runs
 * as its own query, while the advertisement breakdowns load matching rows and group their lines in
 * memory. A null query from GetSortFilter leaves every figure at its default.
 */
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Finance;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Common.Collections.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dravafen.Automotive.Common.Services.Common.Search;

namespace Dravafen.Automotive.Frame.Auto
{
    public partial class ItemService : IItemService
    {

        #region Statistics functions

        /// <summary>
        /// A new ItemStatisticData is returned on each call; when GetSortFilter yields null it
        /// comes back with no figures set.
        /// </summary>
        public ItemStatisticData GetStatisticsFiltered(ItemSearchCriteria searchCriteria)
        {
            var queryable = GetStatistic(searchCriteria);

            ItemStatisticData statsData = new ItemStatisticData();
            queryable = GetSortFilter(queryable, searchCriteria);
            if (queryable != null)
            {
                var search = searchCriteria.Search;
                var from = searchCriteria.ReportFrom;
                var to = searchCriteria.ReportTo;
                var filterBy = searchCriteria.ReportBy;
                var docType = searchCriteria.ReportType;

                // The selector starts as True, so with no search and no dates the sub-totals cover
                // the same rows as the totals.
                var selector = PredicateBuilder.True<Item>();

                // Fields and search text are both lower-cased, making the match case-insensitive
                // on the database side. The Id is turned into text so part of a number also
                // matches; for example, search 12 matches Id 512.
                if (!string.IsNullOrEmpty(search))
                {
                    selector = selector.And(x =>
                                x.Id.ToString().Contains(search.ToLower()) ||
                                x.Vin.ToLower().Contains(search.ToLower()) ||
                                x.Make.ToLower().Contains(search.ToLower()) ||
                                x.Model.ToLower().Contains(search.ToLower()) ||
                                (x.PurchasedFrom != null && x.PurchasedFrom.Name.ToLower().Contains(search.ToLower())) ||
                                (x.SoldTo != null && x.SoldTo.Name.ToLower().Contains(search.ToLower())) ||
                                x.Description.ToLower().Contains(search.ToLower()) ||
                                x.Model.ToLower().Contains(search.ToLower()) ||
                                ((!string.IsNullOrEmpty(x.Type)) && x.Type.ToLower().Contains(search.ToLower())) ||
                                (x.TitleStatus != null && x.TitleStatus.Name.ToLower().Contains(search.ToLower())) ||
                                ((!string.IsNullOrEmpty(x.DealStatus)) && x.DealStatus.ToLower().Contains(search.ToLower())) ||
                                (x.Brand != null && x.Brand.Description.ToLower().Contains(search.ToLower()))
                                );
                }

                // Date bounds apply only to the Purchase and Sale report types; for any other type
                // the dates are ignored. ReportBy LotDate filters on LotDate, and any other value
                // uses PurchaseDate for purchases and SoldDate for sales.
                if (from.HasValue)
                {
                    if (docType == DocType.Purchase)
                    {
                        // TruncateTime drops the time of day in the database, so a row stamped in
                        // the afternoon of the from day still passes >= from.
                        if (filterBy == "LotDate")
                            selector = selector.And(x => System.Data.Entity.DbFunctions.TruncateTime(x.LotDate.Value) >= from);
                        else
                            selector = selector.And(x => System.Data.Entity.DbFunctions.TruncateTime(x.PurchaseDate) >= from);
                    }
                    else if (docType == DocType.Sale)
                    {
                        if (filterBy == "LotDate")
                            selector = selector.And(x => System.Data.Entity.DbFunctions.TruncateTime(x.LotDate.Value) >= from);
                        else
                            selector = selector.And(x => x.SoldDate.HasValue && System.Data.Entity.DbFunctions.TruncateTime(x.SoldDate) >= from);
                    }

                }
                // The upper bound is inclusive: with the time dropped, a row on the to day
                // compares equal to or below to and passes <=.
                if (to.HasValue)
                {
                    if (docType == DocType.Purchase)
                    {
                        if (filterBy == "LotDate")
                            selector = selector.And(x => x.LotDate.HasValue && System.Data.Entity.DbFunctions.TruncateTime(x.LotDate.Value) <= to);
                        else
                            selector = selector.And(x => System.Data.Entity.DbFunctions.TruncateTime(x.PurchaseDate) <= to);
                    }
                    else if (docType == DocType.Sale)
                    {
                        if (filterBy == "LotDate")
                            selector = selector.And(x => x.LotDate.HasValue && System.Data.Entity.DbFunctions.TruncateTime(x.LotDate.Value) <= to);
                        else
                            selector = selector.And(x => x.SoldDate.HasValue && System.Data.Entity.DbFunctions.TruncateTime(x.SoldDate) <= to);
                    }
                }

                // Totals run over the whole base query, ignoring the selector. Sum can yield null
                // when no row has a value, and ?? 0 turns that into zero.
                statsData.TotalPublished = queryable.Count(x => x.DisplayInCarList);
                statsData.TotalDamaged = queryable.Count(x => x.DamageType == 12);
                statsData.TotalExpenses = queryable.Sum(x => x.Expenses) ?? 0;
                statsData.TotalExpensesLabor = queryable.Sum(x => x.ExpensesLabor) ?? 0;
                statsData.TotalExpensesTowing = queryable.Sum(x => x.ExpensesTowing) ?? 0;
                statsData.TotalFloorPlanFee = queryable.Sum(x => x.ExpensesFloorPlanFee) ?? 0;
                statsData.TotalExpensesParts = queryable.Sum(x => x.ExpensesParts) ?? 0;
                statsData.TotalExpensesSalesFee = queryable.Sum(x => x.ExpensesSalesFee) ?? 0;
                statsData.TotalCount = queryable.Count();
                // PurchaseCost + Expenses is null for a row where either is null, and Sum skips
                // nulls, so such a row adds nothing here even if one of its costs is set. Example:
                // rows (1000, 200) and (500, null) give 1200, not 1700.
                statsData.TotalPurchaseCost = queryable.Sum(x => x.PurchaseCost + x.Expenses) ?? 0;
                statsData.TotalPurchasePrice = queryable.Sum(x => x.PurchaseCost) ?? 0;
                statsData.TotalRetailPrice = queryable.Sum(x => x.RetailCost) ?? 0;
                statsData.TotalSoldPrice = queryable.Sum(x => x.SoldCost) ?? 0;
                statsData.TotalGrossProfit = queryable.Sum(x => x.GrossProfit) ?? 0;
                statsData.TotalNetProfit = queryable.Sum(x => x.NetProfit) ?? 0;
                statsData.TotalDue = queryable.Sum(x => x.TotalDue) ?? 0;
                statsData.TotalPaidAmount = queryable.Sum(x => x.TotalPaidAmount) ?? 0;

                // Sold amounts are split by payment method; rows without a PayMethod fall into
                // none of the three, so these figures need not add up to TotalSoldPrice.
                statsData.TotalSoldCash =
                    queryable.Where(x => x.PayMethod.HasValue && x.PayMethod == PaymentMethod.Cash)
                        .Sum(x => x.SoldCost) ?? 0;
                statsData.TotalSoldCheck =
                    queryable.Where(x => x.PayMethod.HasValue && x.PayMethod == PaymentMethod.Check)
                        .Sum(x => x.SoldCost) ?? 0;
                statsData.TotalSoldTransfer =
                    queryable.Where(x => x.PayMethod.HasValue && x.PayMethod == PaymentMethod.Transfer)
                        .Sum(x => x.SoldCost) ?? 0;

                // Sub-totals apply the selector to the same base query, so each sub-total covers a
                // subset of the rows behind the matching total.
                var subTotals = queryable.Include(x => x.Brand).Where(selector);
                statsData.SubTotalPublished = subTotals.Count(x => x.DisplayInCarList);
                statsData.SubTotalDamaged = subTotals.Count(x => x.DamageType == 12);
                statsData.SubTotalNotPublished = subTotals.Count(x => !x.DisplayInCarList);
                // Deal counts compare the exact strings Under Deposit and Partially Paid, so a
                // status in other case or spacing is not counted.
                statsData.TotalCountInDeposit = subTotals.Count(x => !string.IsNullOrEmpty(x.DealStatus) &&
                                                                         x.DealStatus == "Under Deposit");
                statsData.TotalCountPartiallyPaid = subTotals.Count(x => !string.IsNullOrEmpty(x.DealStatus) &&
                                                                         x.DealStatus == "Partially Paid");
                statsData.SubTotalExpenses = subTotals.Sum(x => x.Expenses) ?? 0;
                statsData.SubTotalExpensesLabor = subTotals.Sum(x => x.ExpensesLabor) ?? 0;
                statsData.SubTotalExpensesTowing = subTotals.Sum(x => x.ExpensesTowing) ?? 0;
                statsData.SubTotalFloorPlanFee = subTotals.Sum(x => x.ExpensesFloorPlanFee) ?? 0;
                statsData.SubTotalExpensesParts = subTotals.Sum(x => x.ExpensesParts) ?? 0;
                statsData.SubTotalCount = subTotals.Count();
                statsData.SubTotalPurchaseCost = subTotals.Sum(x => x.PurchaseCost + x.Expenses) ?? 0;
                statsData.SubTotalPurchasePrice = subTotals.Sum(x => x.PurchaseCost) ?? 0;
                statsData.SubTotalRetailPrice = subTotals.Sum(x => x.RetailCost) ?? 0;
                statsData.SubTotalSoldPrice = subTotals.Sum(x => x.SoldCost) ?? 0;
                statsData.SubTotalGrossProfit = subTotals.Sum(x => x.GrossProfit) ?? 0;
                statsData.SubTotalNetProfit = subTotals.Sum(x => x.NetProfit) ?? 0;
                statsData.SubTotalDue = subTotals.Sum(x => x.TotalDue) ?? 0;
                statsData.SubTotalPaidAmount = subTotals.Sum(x => x.TotalPaidAmount) ?? 0;

                statsData.SubTotalSoldCash =
                    subTotals.Where(x => x.PayMethod.HasValue && x.PayMethod == PaymentMethod.Cash)
                        .Sum(x => x.SoldCost) ?? 0;
                statsData.SubTotalSoldCheck =
                    subTotals.Where(x => x.PayMethod.HasValue && x.PayMethod == PaymentMethod.Check)
                        .Sum(x => x.SoldCost) ?? 0;
                statsData.SubTotalSoldTransfer =
                    subTotals.Where(x => x.PayMethod.HasValue && x.PayMethod == PaymentMethod.Transfer)
                        .Sum(x => x.SoldCost) ?? 0;

                statsData.TotalAdStatses = new List<AdStatsData>();
                // Rows with advertisements are loaded with ToList so Split can run in memory. Each
                // newline-separated line counts once per row as a source; for example, rows A\nB
                // and A give A 2 and B 1. Lines are grouped exactly, so A and A followed by a
                // carriage return are separate sources.
                statsData.TotalAdStatses = queryable.Where(x => !string.IsNullOrEmpty(x.Advertisments)).ToList().SelectMany(x => x.Advertisments.Split('\n')).GroupBy(x => x).Select(grp => new AdStatsData()
                {
                    AdSource = grp.Key,
                    AdCount = grp.Count()
                })
                .ToList();

                // The same newline split and grouping, limited to rows that pass the selector.
                statsData.SubTotalAdStatses = subTotals
                    .Where(x => !string.IsNullOrEmpty(x.Advertisments)).ToList()
                    .SelectMany(x => x.Advertisments.Split('\n'))
                    .GroupBy(x => x).Select(grp => new AdStatsData()
                    {
                        AdSource = grp.Key,
                        AdCount = grp.Count()
                    })
                    .ToList();
            }

            return statsData;
        }

        #endregion

    }
}
