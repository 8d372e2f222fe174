/*
 * Reads inventory items for listing and reporting, and manages the option records that items can
 * carry. GetItems builds one predicate from the search text and each given filter. It applies that
 * predicate either to a database query or, when cached is true, to the list read through a
 * per-affiliate cache key, then counts, sorts and pages the matches. GetStatisticData turns doc
 * type, affiliate, search and a whole-day date range on a chosen date field into one selector and
 * derives counts and totals from it. The option methods write through the option repository and
 * publish the matching entity event after each write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Notification;
using Dravafen.Data;
using Dravafen.Common.Domain;
using System.Web;
using System.Web.Hosting;
using Dravafen.Common.Collections.Linq;
using System.Data.Entity;
using Dravafen.Web.Frame.Caching;
using Dravafen.Common.Utility;
using Dravafen.Automotive.Common.Domain.Common;

namespace Dravafen.Automotive.Frame.Auto
{
    /// <summary>
    /// Maintains a collection of items (inventory/cars) that a user may search and explore.
    /// </summary>
    public partial class ItemService : IItemService
    {
        #region Utilities
        /// <summary>
        /// Returns one page of items of a doc type for an affiliate, matching the search text and
        /// each filter that is given; null or empty filter values are skipped. The total returned
        /// with the page is counted before paging, so it covers every match.
        /// </summary>
        public EntityPagedResult<Item> GetItems(string affiliate, DocType docType, string search, string make, string model, string color, decimal? minPrice, decimal? maxPrice, decimal? minMileage, decimal? maxMileage, int? minYear, int? maxYear, bool? displayAtHome, bool? displayInCarList, string filterBy, int skip, int take, Action<Orderable<Item>> orderer, bool cached = false)
        {
            // Eager-loads the users, title status, brand, warranty, both companies and the media
            // list, so each returned item carries them and the in-memory search can read the
            // PurchasedFrom, SoldTo and Brand names.
            var query = _itemRepository.Table.Include(x=> x.CreatedByUser).Include(x=>x.LastEditByUser).Include(x => x.TitleStatus).Include(x => x.Brand).Include(x => x.Warranty).Include(x => x.SoldTo).Include(x => x.PurchasedFrom).Include(x=> x.MediaList);
            string key = string.Format("app.items.all-{0}", affiliate);

            Expression<Func<Item, bool>> selector;

            if (cached)
            {
                // The query handed to Cached has no Where. Doc type, affiliate and every other
                // condition below are applied afterwards to what Cached returns.
                var enumerable = query.Cached(key);
                // Ignoring case, the search matches the id as text, VIN, make, model, supplier and
                // buyer names, SoldToName, description, type, deal status and brand; Advertisments
                // is compared with the lower-cased search. A search of exactly damaged or
                // undamaged lets every item through here, so the Rebuildable filter below decides
                // instead.
                selector = x => x.DocType == docType
                    && (string.IsNullOrEmpty(search)
                    || search == "damaged"
                    || search == "undamaged"
                    || (x.Id.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || x.Vin.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || x.Make.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || x.Model.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || (x.PurchasedFrom != null && x.PurchasedFrom.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                      || (x.SoldTo != null && x.SoldTo.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || x.SoldToName != null && x.SoldToName.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || x.Description.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || x.Model.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                    || (!string.IsNullOrEmpty(x.Type) && x.Type.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                    || (!string.IsNullOrEmpty(x.DealStatus) && x.DealStatus.ToLower().Contains(search.ToLower()))
                    || (!string.IsNullOrEmpty(x.Advertisments) && x.Advertisments.Contains(search.ToLower()))
                    || (x.Brand != null && x.Brand.Description.Contains(search, StringComparison.InvariantCultureIgnoreCase))))); ;
                query = enumerable.AsQueryable();
            }
            else
            {
                // Without the cache the search covers only Type, Description and the id as text.
                // Exactly damaged or undamaged again pass every item on to the Rebuildable filter.
                selector = x => x.DocType == docType && (string.IsNullOrEmpty(search) || search == "damaged" || search == "undamaged" || x.Type.Contains(search)
                   || x.Description.ToString().Contains(search)
                   || x.Id.ToString().Contains(search));
            }

            // The affiliate test is a substring match, so an item whose Affiliate text contains
            // the given affiliate inside a longer text also passes.
            selector = PredicateBuilder.And(selector, x => x.Affiliate.Contains(affiliate));
            if (!string.IsNullOrEmpty(make))
                selector = PredicateBuilder.And(selector, x => x.Make == make);

            if (!string.IsNullOrEmpty(model))
                selector = PredicateBuilder.And(selector, x => x.Model == model);

            if (!string.IsNullOrEmpty(color))
                selector = PredicateBuilder.And(selector, x => x.Color == color);

            // Each range applies only when both ends are given, and both ends are inclusive:
            // minPrice 5000 with maxPrice 8000 keeps items with RetailCost 5000 and 8000. A lone
            // minPrice is ignored.
            if (minPrice.HasValue && maxPrice.HasValue)
                selector = PredicateBuilder.And(selector, x => x.RetailCost >= minPrice.Value && x.RetailCost <= maxPrice.Value);

            if (minMileage.HasValue && maxMileage.HasValue)
                selector = PredicateBuilder.And(selector, x => x.Mileage >= minMileage.Value && x.Mileage <= maxMileage.Value);

            if (minYear.HasValue && maxYear.HasValue)
                selector = PredicateBuilder.And(selector, x => x.Year >= minYear.Value && x.Year <= maxYear.Value);

            if (displayAtHome.HasValue)
                selector = PredicateBuilder.And(selector, x => x.DisplayAtHome == displayAtHome.Value);

            if (displayInCarList.HasValue)
                selector = PredicateBuilder.And(selector, x => x.DisplayInCarList == displayInCarList.Value);

            // Undamaged is tested first because it contains damaged; in the other order, a search
            // of undamaged would take the damaged branch. Undamaged keeps items whose Rebuildable
            // is null or true, and damaged keeps those with Rebuildable false.
            if (!string.IsNullOrEmpty(search) && search.Contains("undamaged"))
                selector = PredicateBuilder.And(selector, x => x.Rebuildable == null || x.Rebuildable == true);
            else if (!string.IsNullOrEmpty(search) && search.Contains("damaged"))
                selector = PredicateBuilder.And(selector, x => x.Rebuildable != null && x.Rebuildable.Value == false);

            var results = query.Where(selector);
            // Counted before sorting and paging, so the total covers every match and not just the
            // page.
            var count = results.Count();


            

            // Items with DisplayInCarList set sort first (key 0 before 1). Ordered then applies
            // the caller's orderer, and Paged takes take items after skip, given the total.
            return results.OrderBy(x => x.DisplayInCarList ? 0 : 1).Ordered(orderer).Paged(skip, take, count).Succeeded();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Always reads through one cache key shared by all affiliates. Each non-empty
        /// Advertisments text is split on line feeds and duplicates are removed, so the texts A\nB
        /// and B\nC yield A, B and C.
        /// </summary>
        public IEnumerable<string> GetAdvertisements()
        {
            var query =
                _itemRepository.Table.Where(x => !string.IsNullOrEmpty(x.Advertisments)).Select(x => x.Advertisments);

            string key = string.Format("app.items.ads");

            var advertisments = query.Cached(key);
            return advertisments.SelectMany(x => x.Split('\n')).Distinct();
        }

        public ItemStatisticData GetStatisticData(string affiliate, DocType docType, string search, DateTime? from, DateTime? to, string filterBy, bool cached = false)
        {
            Expression<Func<Item, bool>> selector = x => x.DocType == docType && x.Affiliate.Contains(affiliate);
            // The search matches Type, Description or the id as text. Unlike GetItems, damaged and
            // undamaged get no special handling here.
            if (!string.IsNullOrEmpty(search))
                selector = PredicateBuilder.And(selector, x => x.Type.Contains(search) || x.Description.Contains(search) || x.Id.ToString().Contains(search));
            // With no filterBy, purchases are dated by PurchaseDate and sold items by SoldDate.
            // Any other doc type keeps filterBy empty, so no date condition is added.
            if (string.IsNullOrEmpty(filterBy))
                filterBy = docType == DocType.Purchase ? "PurchaseDate" : docType == DocType.Sold ? "SoldDate" : filterBy;
            // Whole days: fromDate is midnight at the start of from's day, and toDate is midnight
            // after to's day, used as an exclusive bound. A to of 16:40 becomes 00:00 of the next
            // day, so every item of that day stays in.
            var fromDate = from?.Date;
            var toDate = to?.Date.AddDays(1);
            // A filterBy other than LotDate, PurchaseDate or SoldDate leaves the selector as it
            // is, so the range is ignored. An item with a null LotDate or SoldDate fails the
            // comparison and drops out.
            if (from != null)
                selector = filterBy == "LotDate" ? PredicateBuilder.And(selector, x => x.LotDate >= fromDate)
                    : filterBy == "PurchaseDate" ? PredicateBuilder.And(selector, x => x.PurchaseDate >= fromDate)
                    : filterBy == "SoldDate" ? PredicateBuilder.And(selector, x => x.SoldDate >= fromDate) : selector;
            if (to != null)
                selector = filterBy == "LotDate" ? PredicateBuilder.And(selector, x => x.LotDate < toDate)
                    : filterBy == "PurchaseDate" ? PredicateBuilder.And(selector, x => x.PurchaseDate < toDate)
                    : filterBy == "SoldDate" ? PredicateBuilder.And(selector, x => x.SoldDate < toDate) : selector;
            var queryable = _itemRepository.Table.Where(selector);



            var statsData = new ItemStatisticData();


            Func<ItemStatisticData> getStatistic = () =>
            {
                var groupedItems = queryable.GroupBy(x => new {x.DocType, x.Type, x.Make, x.Color, x.Year,x.DealStatus});
                statsData.TotalCount = queryable.Count();

                // Counting the groups gives the number of distinct values: three items created by
                // two users give TotalUserCreats 2. The supplier and buyer id counts below work
                // the same way.
                statsData.TotalUserCreats = queryable.GroupBy(x => x.CreatedBy).Count();
                statsData.TotalPurchasedFromCompany = queryable.GroupBy(x => x.PurchasedFromId).Count();
                statsData.TotalSoldToCompany = queryable.GroupBy(x => x.SoldToId).Count();

                // This list and the type, color and year lists pair each distinct value with its
                // item count, in ascending count order. Each one rebuilds its query from selector
                // rather than reusing queryable.
                statsData.ItemsByDocType =
            _itemRepository.Table.Where(selector)
                .GroupBy(x => new { x.DocType })
                .Select(x => new ItemStatisticByDocType { DocType = x.Key.DocType, Count = x.Count() }).OrderBy(x=> x.Count);

                statsData.ItemsByType =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new {x.Type})
                        .Select(x => new ItemStatisticByType {Type = x.Key.Type, Count = x.Count()}).OrderBy(x=> x.Count);

                // Only makes with more than five items are kept, and Take(10) keeps the first ten
                // of those in ascending count order.
                statsData.ItemsByMakeType =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new { x.Make })
                        .Select(x => new ItemStatisticByMakeType{ Type = x.Key.Make, Count = x.Count() }).OrderBy(x=> x.Count).Where(x => x.Count > 5).Take(10);

                // Null or empty DealStatus values form a group like any other, and that group is
                // then dropped, so only named statuses remain.
                statsData.ItemsByDealStatus = _itemRepository.Table.Where(selector).GroupBy(x => new {x.DealStatus}).Select(x => new ItemStatisticByDealStatus{DealStatus = x.Key.DealStatus, Count = x.Count()}).
                            Where(x => !string.IsNullOrEmpty(x.DealStatus));

                statsData.ItemsByColor =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new {x.Color})
                        .Select(x => new ItemStatisticByColor{Color = x.Key.Color, Count = x.Count()}).OrderBy(x=> x.Count);

                statsData.ItemsByYear =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new {x.Year})
                        .Select(x => new ItemStatisticByYear{Year = x.Key.Year, Count = x.Count()}).OrderBy(x=> x.Count);

                // Price is the sum of RetailCost over the group. The type and make totals below
                // reuse ItemStatisticTotalPrice and put the type or make text in its DocType
                // field.
                statsData.TotalPriceByDocType =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new {x.DocType})
                        .Select(x => new ItemStatisticTotalPrice{DocType = x.Key.DocType.ToString(), Price = x.Sum(item => item.RetailCost), Count = x.Count()}).OrderBy(x=> x.Price);

                // This is the matching items ordered by BestPrice, with no sum taken.
                statsData.TotalBestPrice = _itemRepository.Table.Where(selector).OrderBy(x => x.BestPrice);

                statsData.TotalPriceByType =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new {x.Type})
                        .Select(x => new ItemStatisticTotalPrice{DocType = x.Key.Type, Price = x.Sum(item => item.RetailCost), Count = x.Count()}).OrderBy(x=> x.Price);

                statsData.TotalPriceByMake =
                    _itemRepository.Table.Where(selector)
                        .GroupBy(x => new {x.Make})
                        .Select(x => new ItemStatisticTotalPrice{DocType = x.Key.Make, Price = x.Sum(item => item.RetailCost), Count = x.Count()}).OrderBy(x=> x.Price);

                // These group by CreatedOn, not by the date field filtered above, and only by
                // month or day number. The same month in different years, or the same day in
                // different months, therefore share one group per doc type.
                statsData.ItemsByMonth = _itemRepository.Table.Where(selector).GroupBy(x => new { x.CreatedOn.Month, x.DocType }).Select(x => new ItemStatisticByPeriod { DocType = x.Key.DocType, Timer = x.Key.Month, Count = x.Count() });
                statsData.ItemsByDay = _itemRepository.Table.Where(selector).GroupBy(x => new { x.CreatedOn.Day, x.DocType }).Select(x => new ItemStatisticByPeriod { DocType = x.Key.DocType, Timer = x.Key.Day, Count = x.Count() }).Where(x => x.Count > 0);

                return statsData;
            };

            return getStatistic();
        }

        /// <summary>
        /// Returns inventory items marked both BestOffer and DisplayAtHome for the affiliate, with
        /// media and users loaded. When cached is true the result is read through a key per
        /// affiliate.
        /// </summary>
        public EntitySetResult<Item> GetItemsOfBestOffer(string affiliate, bool cached = false)
        {
            var query = _itemRepository.Table.Include(c => c.MediaList).Include(x=>x.CreatedByUser).Include(x=>x.LastEditByUser)
                .Where(x => x.BestOffer && x.DisplayAtHome && x.DocType == DocType.Inventory && x.Affiliate.Contains(affiliate));

            string key = string.Format("app.items.best-{0}", affiliate);

            var result = cached ? query.Cached(key) : query;
            return EntitySetResult<Item>.Succeeded(result);
        }

        /// <summary>
        /// Returns the newest DisplayAtHome inventory items for the affiliate, latest CreatedOn
        /// first, with at most take of them (20 by default).
        /// </summary>
        public EntitySetResult<Item> GetItemsOfLatestOffer(string affiliate, int take = 20, bool cached = false)
        {
            var query =
                _itemRepository.Table.Include(x=>x.CreatedByUser).Include(x=>x.LastEditByUser).Include(x => x.MediaList)
                    .Where(x => x.DisplayAtHome && x.DocType == DocType.Inventory && x.Affiliate.Contains(affiliate))
                    .OrderByDescending(x => x.CreatedOn)
                    .Take(take);

            string key = string.Format("app.items.latest-{0}", affiliate);

            var result = cached ? query.Cached(key) : query;
            return EntitySetResult<Item>.Succeeded(result);
        }

        public bool ItemExists(string vin)
        {
            return _itemRepository.Table.Any(x => x.Vin == vin);
        }


        #region ItemsOption
        /// <summary>
        /// Insert comes before the event, so listeners are told only after the write call returns;
        /// if Insert throws, no event goes out. Update and delete keep the same order.
        /// </summary>
        public EntityResult<ItemOption> AddItemOption(ItemOption option)
        {
            Guard.NotNull(option, nameof(option));
            var result = EntityResult<ItemOption>.Succeeded(option);
            _itemOptionRepository.Insert(option);
            _eventPublisher.EntityInserted(option);
            return result;
        }
        public EntityResult<ItemOption> UpdateItemOption(ItemOption option)
        {
            Guard.NotNull(option, nameof(option));
            _itemOptionRepository.Update(option);
            _eventPublisher.EntityUpdated(option);
            return EntityResult<ItemOption>.Succeeded(option);
        }
        /// <summary>
        /// Looks the option up by id and deletes whatever GetItemOption returns as Entity. For an
        /// unknown id, that value goes straight to the Guard check below.
        /// </summary>
        public EntityResult<ItemOption> DeleteItemOption(int id)
        {
            var option = GetItemOption(id);

            return DeleteItemOption(option.Entity);
        }
        public EntityResult<ItemOption> DeleteItemOption(ItemOption option)
        {
            Guard.NotNull(option, nameof(option));
            _itemOptionRepository.Delete(option);
            _eventPublisher.EntityDeleted(option);
            return EntityResult<ItemOption>.Succeeded(option);
        }
        /// <summary>
        /// Lists item options whose id, name or category contains search, sorted by orderer and not
        /// paged. An empty search returns every option, and the cached form reads one list under a
        /// fixed key for all searches.
        /// </summary>
        public EntitySetResult<ItemOption> GetItemOptions(string search, Action<Orderable<ItemOption>> orderer, bool cached = false)
        {
            var query = _itemOptionRepository.Table;
            string key = string.Format("app.Itemoption.all");


            Expression<Func<ItemOption, bool>> selector;

            if (cached)
            {
                var enumerable = query.Cached(key);
                // In the cached branch all three fields match ignoring case. The uncached branch
                // below matches the id with plain Contains, and name and category ignoring case.
                selector = x => string.IsNullOrEmpty(search) || (x.Id.ToString().Contains(search,StringComparison.InvariantCultureIgnoreCase) ||
               (!string.IsNullOrEmpty(search) && x.Name.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)) || (!string.IsNullOrEmpty(search) && x.Category.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)));
                query = enumerable.AsQueryable();
            }
            else
                selector = x => string.IsNullOrEmpty(search) || (x.Id.ToString().Contains(search) || (!string.IsNullOrEmpty(search) && x.Name.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)) || (!string.IsNullOrEmpty(search) && x.Category.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)));

            return query.Where(selector).Ordered(orderer).Succeeded();
        }

        #endregion





        #endregion
    }
}
