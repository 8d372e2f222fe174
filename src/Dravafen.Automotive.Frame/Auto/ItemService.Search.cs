/*
 * Builds one page of items for an affiliate and document type, filtered by free-text search, a day
 * range on a chosen date field, display flags and search keywords. A base query with related
 * entities included either stays on the database or is swapped for a cached in-memory copy. A
 * predicate is then grown step by step with And and applied once. The filtered set is counted,
 * sorted with published items first, passed through the caller's orderer and paged.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Data;
using Dravafen.Common.Utility;
using Dravafen.Web.Frame.Caching;

namespace Dravafen.Automotive.Frame.Auto {
    public partial class ItemService : IItemService {

        /// <summary>
        /// The cached flag decides where filtering runs. With it, the included query for the
        /// affiliate is cached and filtered in memory. Without it, the predicate goes to the
        /// database and the text search covers only Type, Description and Id. The words damaged,
        /// undamaged, published and notpublished never match as text: they let every row through
        /// the text test and become flag filters further down.
        /// </summary>
        public EntityPagedResult<Item> GetItems(string affiliate, DocType docType, string search, DateTime? from, DateTime? to, bool? displayAtHome, bool? displayInCarList, string filterBy, int skip, int take, Action<Orderable<Item>> orderer, bool cached = false) {

            var items = _itemRepository.Table
                .Include(x => x.CreatedByUser)
                .Include(x => x.LastEditByUser)
                .Include(x => x.SoldTo)
                .Include(x => x.Brand)
                .Include(x => x.TitleStatus)
                .Include(x => x.Warranty)
                .Include(x => x.PurchasedFrom)
                .Include(x => x.MediaList);

            Expression<Func<Item, bool>> where;
            // The key depends only on affiliate, so every call for that affiliate shares one
            // cached collection whatever its docType, search or dates; all of those are applied
            // after the cache.
            string cacheKey = $"app.items.all-{affiliate}";

            int totalCount;
            if (cached) {

                // This will cache all items and we can query the collection 
                var itemsCached =
                    items.Cached(cacheKey).AsQueryable();

                where = x => x.DocType == docType && (string.IsNullOrEmpty(search)
                                                      || search == "damaged" || search == "undamaged" || search == "published" || search == "notpublished"
                                                      || x.Id.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)
                                                      || x.Vin.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                                                      || x.Make.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                                                      || x.Model.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                                                      || (x.PurchasedFrom != null && x.PurchasedFrom.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                                                      || (x.SoldTo != null && x.SoldTo.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                                                      || (x.SoldToName != null && x.SoldToName.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                                                      || x.Description.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)
                                                      || x.Model.Contains(search, StringComparison.InvariantCultureIgnoreCase)
                                                      || (!string.IsNullOrEmpty(x.Type) && x.Type.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                                                      || (!string.IsNullOrEmpty(x.DealStatus) && x.DealStatus.ToLower().Contains(search.ToLower()))
                                                      || (!string.IsNullOrEmpty(x.Advertisments) && x.Advertisments.Contains(search.ToLower()))
                                                      || (x.TitleStatusId.HasValue && x.TitleStatus != null && x.TitleStatus.Name.ToLower().Contains(search.ToLower(), StringComparison.InvariantCultureIgnoreCase))
                                                      || (x.Brand != null && x.Brand.Description.Contains(search, StringComparison.InvariantCultureIgnoreCase))
            );
                // Replacing items with the cached collection makes the final Where, Count and
                // paging run in memory, which lets this branch's predicate use Contains with a
                // StringComparison.
                items = itemsCached.AsQueryable();
            } else {
                where = x => x.DocType == docType && (string.IsNullOrEmpty(search)
                                                      || search == "damaged" || search == "undamaged" || search == "published" || search == "notpublished"
                                                      || x.Type.Contains(search)
                                                      || x.Description.ToString().Contains(search)
                                                      || x.Id.ToString().Contains(search)
            );
            }
            // The days from and to, whole, as values that the database query can take.
            var fromDate = from?.Date;
            // Adding a day and comparing with < keeps the whole last day: a to value at any time
            // on a day becomes midnight of the following day, so rows stamped late on the last day
            // still match.
            var toDate = to?.Date.AddDays(1);
            // With no filterBy, Purchase defaults to PurchaseDate and Sold to SoldDate; any other
            // document type keeps an empty filterBy and gets no date filter, as does an unknown
            // filterBy value.
            if (string.IsNullOrEmpty(filterBy)) {
                if (docType == DocType.Purchase)
                    filterBy = "PurchaseDate";
                else if (docType == DocType.Sold)
                    filterBy = "SoldDate";
            }
            // LotDate and SoldDate are nullable, so rows without a value drop out once either
            // bound is given; PurchaseDate is compared directly.
            if (filterBy == "LotDate") {
                if (from != null)
                    where = where.And(x => x.LotDate.HasValue && x.LotDate.Value >= fromDate);
                if (to != null)
                    where = where.And(x => x.LotDate.HasValue && x.LotDate.Value < toDate);
            } else if (filterBy == "PurchaseDate") {
                if (from != null)
                    where = where.And(x => x.PurchaseDate >= fromDate);
                if (to != null)
                    where = where.And(x => x.PurchaseDate < toDate);
            } else if (filterBy == "SoldDate") {
                if (from != null)
                    where = where.And(x => x.SoldDate.HasValue && x.SoldDate.Value >= fromDate);
                if (to != null)
                    where = where.And(x => x.SoldDate.HasValue && x.SoldDate.Value < toDate);
            }

            where = where.And(x => x.Affiliate.Contains(affiliate));

            // A null flag means no filter on that flag; a value requires an exact match.
            if (displayAtHome != null) {
                where = where.And(x => x.DisplayAtHome == displayAtHome.Value);
            }

            if (displayInCarList != null) {
                where = where.And(x => x.DisplayInCarList == displayInCarList.Value);
            }

            // notpub is tested before pub because notpublished also contains pub: search
            // notpublished keeps DisplayInCarList false, and published keeps true. Any search
            // containing these fragments is affected, not only the exact keywords.
            if (!string.IsNullOrEmpty(search)) {
                // This is to handle status published or not published
                if (search.Contains("notpub")) {
                    where = where.And(x => x.DisplayInCarList == false);
                } else if (search.Contains("pub")) {
                    where = where.And(x => x.DisplayInCarList == true);
                }

                // undamaged is tested first because it contains damaged; it keeps rows whose
                // Rebuildable is null or true, while damaged keeps only false, so a null
                // Rebuildable counts as undamaged.
                if (!string.IsNullOrEmpty(search) && search.Contains("undamaged")) {
                    where = where.And(x => x.Rebuildable == null || x.Rebuildable == true);
                } else if (!string.IsNullOrEmpty(search) && search.Contains("damaged")) {
                    where = where.And(x => x.Rebuildable == false);
                }
            }

            var itemsFiltered = items.Where(where);
            // Counting before ordering and paging makes totalCount the number of all matches, not
            // the size of the returned page.
            totalCount = itemsFiltered.Count();
            // Published items get key 0 and sort ahead of the rest (key 1). Ordered then applies
            // the caller's orderer, and Paged cuts the skip/take window and carries totalCount
            // into the result.
            return itemsFiltered.OrderBy(x => x.DisplayInCarList == true ? 0 : 1).Ordered(orderer).Paged(skip, take, totalCount).Succeeded();
        }
    }
}
