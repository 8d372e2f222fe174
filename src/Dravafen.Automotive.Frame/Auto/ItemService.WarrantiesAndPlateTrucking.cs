/*
 * Provides the lookups and writes of the item service for expense types, warranties, title brands
 * and plate truckings. Each read goes straight to its repository, or, when cached is true, through
 * the Cached/CachedOne extensions under a fixed string key. Each write runs its repository call
 * first and then raises the matching entity event on _eventPublisher. Delete-by-id overloads load
 * the entity uncached and pass it to the entity overload. Plate truckings add a multi-field search
 * with paging and a count per status.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Web.Frame.Caching;

namespace Dravafen.Automotive.Frame.Auto
{
    public partial class ItemService : IItemService
    {
        #region ###############  Expense Item  ###############

        /// <summary>
        /// The cache key embeds the id, so id 42 is stored under "app.itemexpense.byid-42".
        /// Whichever branch runs, its value is wrapped by Succeeded, and nothing here checks
        /// whether a row was found.
        /// </summary>
        public EntityResult<ExpenseType> GetExpenseType(long id, bool cached = false)
        {
            return
                EntityResult<ExpenseType>.Succeeded(cached
                    ? _expenseTypeRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.itemexpense.byid-{0}", id))
                    : _expenseTypeRepository.Get(x => x.Id == id));
        }

        /// <summary>
        /// The key embeds the raw name, so "Standard" becomes "app.itemexpense.byname-Standard".
        /// Names that differ only in case get separate cache entries.
        /// </summary>
        public EntityResult<ExpenseType> GetExpenseType(string name, bool cached = false)
        {
            return
                EntityResult<ExpenseType>.Succeeded(cached
                    ? _expenseTypeRepository.Table.Where(x => x.Name == name).CachedOne(string.Format("app.itemexpense.byname-{0}", name))
                    : _expenseTypeRepository.Get(x => x.Name == name));
        }

        public EntitySetResult<ExpenseType> GetExpenseTypes(string search, Action<Orderable<ExpenseType>> orderer, bool cached = false)
        {
            var query = _expenseTypeRepository.Table;
            // One key covers the whole set. The search filter and ordering below run on whatever
            // Cached returns, so every search and ordering shares this single cached entry.
            var cacheKeyPattern = string.Format("app.itemexpense.all");
            // Starting from an always-true predicate means a null or empty search applies no
            // filtering at all.
            var predicate = PredicateBuilder.True<ExpenseType>();

            if (cached)
                query = query.Cached(cacheKeyPattern).AsQueryable();

            // The search predicate replaces the default rather than being combined with it, and it
            // compares names ignoring case.
            if (!string.IsNullOrEmpty(search))
                predicate = x => x.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase);


            return query.Where(predicate).Ordered(orderer).Succeeded();
        }

        #endregion 



        #region ###############  Warranty  ###############

        public EntityResult<Warranty> AddWarranty(Warranty warranty)
        {
            Guard.NotNull(warranty, "warranty");

            // The result wraps the same instance that is then inserted. The inserted event is
            // raised only after Insert returns, so if Insert throws, no event is published.
            var result = EntityResult<Warranty>.Succeeded(warranty);
            _warrantyRepository.Insert(warranty);
            _eventPublisher.EntityInserted(warranty);
            return result;
        }

        public EntityResult<Warranty> UpdateWarranty(Warranty warranty)
        {
            Guard.NotNull(warranty, "warranty");

            // The update runs before EntityUpdated, so if the repository call throws, no event is
            // raised.
            _warrantyRepository.Update(warranty);
            _eventPublisher.EntityUpdated(warranty);
            return EntityResult<Warranty>.Succeeded(warranty);
        }

        public EntityResult<Warranty> DeleteWarranty(long id)
        {
            // The uncached lookup's Entity is passed on as it is. If the id matches nothing, the
            // overload's Guard.NotNull check receives whatever the lookup returned.
            return DeleteWarranty(GetWarranty(id).Entity);
        }

        public EntityResult<Warranty> DeleteWarranty(Warranty warranty)
        {
            Guard.NotNull(warranty, "warranty");

            // The event is raised only after Delete returns.
            _warrantyRepository.Delete(warranty);
            _eventPublisher.EntityDeleted(warranty);
            return EntityResult<Warranty>.Succeeded(warranty);
        }

        public EntityResult<Warranty> GetWarranty(long id, bool cached = false)
        {
            return
                EntityResult<Warranty>.Succeeded(cached
                    ? _warrantyRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.warranty.byid-{0}", id))
                    : _warrantyRepository.Get(x => x.Id == id));
        }

        public EntityResult<Warranty> GetWarranty(string name, bool cached = false)
        {
            return
                EntityResult<Warranty>.Succeeded(cached
                    ? _warrantyRepository.Table.Where(x => x.Name == name).CachedOne(string.Format("app.warranty.byname-{0}", name))
                    : _warrantyRepository.Get(x => x.Name == name));
        }

        public EntitySetResult<Warranty> GetWarranties(string search, Action<Orderable<Warranty>> orderer, bool cached = false)
        {
            var query = _warrantyRepository.Table;
            // This single cached set is shared by every search and ordering. Filtering happens
            // after the cache step.
            var cacheKeyPattern = string.Format("app.warranty.all");
            var predicate = PredicateBuilder.True<Warranty>();

            if (cached)
                query = query.Cached(cacheKeyPattern).AsQueryable();

            // A non-empty search replaces the always-true predicate with a case-insensitive name
            // match.
            if (!string.IsNullOrEmpty(search))
                predicate = x => x.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase);


            return query.Where(predicate).Ordered(orderer).Succeeded();
        }

        #endregion 


        #region ###############  Title/Brand  ###############

        public EntityResult<TitleBrand> AddTitleBrand(TitleBrand titleBrand)
        {
            Guard.NotNull(titleBrand, "TitleBrand");

            // The result is built before the insert and refers to the same instance. The event
            // follows only a successful Insert.
            var result = EntityResult<TitleBrand>.Succeeded(titleBrand);
            _titleBrandRepository.Insert(titleBrand);
            _eventPublisher.EntityInserted(titleBrand);
            return result;
        }

        public EntityResult<TitleBrand> UpdateTitleBrand(TitleBrand titleBrand)
        {
            Guard.NotNull(titleBrand, "titleBrand");

            _titleBrandRepository.Update(titleBrand);
            _eventPublisher.EntityUpdated(titleBrand);
            return EntityResult<TitleBrand>.Succeeded(titleBrand);
        }

        public EntityResult<TitleBrand> DeleteTitleBrand(long id)
        {
            // The lookup is uncached, and its Entity goes to the overload's null guard.
            return DeleteTitleBrand(GetTitleBrand(id).Entity);
        }

        public EntityResult<TitleBrand> DeleteTitleBrand(TitleBrand titleBrand)
        {
            Guard.NotNull(titleBrand, "titleBrand");

            // The event is raised only after Delete returns.
            _titleBrandRepository.Delete(titleBrand);
            _eventPublisher.EntityDeleted(titleBrand);
            return EntityResult<TitleBrand>.Succeeded(titleBrand);
        }

        public EntityResult<TitleBrand> GetTitleBrand(long id, bool cached = false)
        {
            return
                EntityResult<TitleBrand>.Succeeded(cached
                    ? _titleBrandRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.titlebrand.byid-{0}", id))
                    : _titleBrandRepository.Get(x => x.Id == id));
        }

        public EntitySetResult<TitleBrand> GetTitleBrands(string search, Action<Orderable<TitleBrand>> orderer, bool cached = false)
        {
            var query = _titleBrandRepository.Table;
            var cacheKeyPattern = string.Format("app.titlebrand.all");
            var predicate = PredicateBuilder.True<TitleBrand>();

            if (cached)
                query = query.Cached(cacheKeyPattern).AsQueryable();

            // Title brand searches match on Description rather than Name, ignoring case.
            if (!string.IsNullOrEmpty(search))
                predicate = x => x.Description.Contains(search, StringComparison.InvariantCultureIgnoreCase);


            return query.Where(predicate).Ordered(orderer).Succeeded();
        }

        #endregion



        #region ###############  PlateTrucking  ###############

        public EntityPagedResult<PlateTrucking> GetPlateTruckings(string search, Action<Orderable<PlateTrucking>> order, int skip, int take, bool cached = false)
        {
            // Make and Model are eager-loaded so the search predicate and the caller can read
            // their names from each returned row.
            var query = _plateTruckingRepository.Table.Include(x => x.Make).Include(x => x.Model);
            var cacheKey = string.Format("app.platetrucking.all");
            // The empty-search test sits inside the expression, so the predicate is always
            // applied. A row matches when its Id text, No, Make name, Model name, Description,
            // ContactInfo or GivenTo contains the lowercased search. For example, the search "AB"
            // matches No "xab12".
            Expression<Func<PlateTrucking, bool>> predicate = x => string.IsNullOrEmpty(search) ||
                                                                    x.Id.ToString().ToLower().Contains(search.ToLower()) ||
                                                                    x.No.ToLower().Contains(search.ToLower()) ||
                                                                    (x.Make != null && x.Make.Name.ToLower().Contains(search.ToLower())) ||
                                                                    (x.Model != null && x.Model.Name.ToLower().Contains(search.ToLower())) ||
                                                                    (!string.IsNullOrEmpty(x.Description) && x.Description.ToLower().Contains(search.ToLower())) ||
                                                                    (!string.IsNullOrEmpty(x.ContactInfo) && x.ContactInfo.ToLower().Contains(search.ToLower())) ||
                                                                    (!string.IsNullOrEmpty(x.GivenTo) && x.GivenTo.ToLower().Contains(search.ToLower())) ;         

            // The cache key does not depend on the search, so one cached entry holds the whole
            // included table, and filtering follows.
            if (cached)
                query = query.Cached(cacheKey).AsQueryable();

            var platetruckings = query.Where(predicate);

            // The count is taken after filtering but before paging, so the total reflects every
            // match. With 53 matches, skip 20 and take 10, rows 21–30 are returned with a total of
            // 53.
            var totalCount = platetruckings.Count();

            return platetruckings.Ordered(order).Paged(skip, take, totalCount).Succeeded();
        }

        public IEnumerable<string> GetDistinctPlateTruckingNos(bool cached = false)
        {
            // This stays null unless caching is requested, and the return below uses the null to
            // choose the uncached query.
            IQueryable<string> query = null;
            // This projects only No and removes duplicates, so repeated numbers appear once.
            var plateTruckingNos = _plateTruckingRepository.Table.Select(x => x.No).Distinct();
            if (cached)
                query = plateTruckingNos.Cached("app.platetrucking.nos").AsQueryable();

            // Without caching, the caller gets the uncached distinct-number query from this
            // method.
            return query ?? plateTruckingNos;
        }

        /// <summary>
        /// Unlike the other lookups, this returns the entity itself rather than an EntityResult.
        /// </summary>
        public PlateTrucking GetPlateTrucking(long id, bool cached = false)
        {
            return !cached
                ? _plateTruckingRepository.Get(x => x.Id == id)
                : _plateTruckingRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.platetrucking.byid-{0}", id));
        }

        public EntityResult<PlateTrucking> AddPlateTrucking(PlateTrucking track)
        {
            Guard.NotNull(track, "track");

            var result = EntityResult<PlateTrucking>.Succeeded(track);
            _plateTruckingRepository.Insert(track);
            _eventPublisher.EntityInserted(track);
            return result;
        }

        public EntityResult<PlateTrucking> UpdatePlateTrucking(PlateTrucking track)
        {
            Guard.NotNull(track, "track");

            _plateTruckingRepository.Update(track);
            _eventPublisher.EntityUpdated(track);
            return EntityResult<PlateTrucking>.Succeeded(track);
        }

        public EntityResult<PlateTrucking> DeletePlateTrucking(long id)
        {
            // This loads the plate trucking uncached and hands the result to the entity overload's
            // null guard.
            return DeletePlateTrucking(GetPlateTrucking(id));
        }

        public EntityResult<PlateTrucking> DeletePlateTrucking(PlateTrucking track)
        {
            Guard.NotNull(track, "option");

            // The deleted event is raised only after the repository Delete returns.
            _plateTruckingRepository.Delete(track);
            _eventPublisher.EntityDeleted(track);
            return EntityResult<PlateTrucking>.Succeeded(track);
        }

        public PlateTruckingStats GetPlateTrackingStats(bool cached = false)
        {
            var stats = new PlateTruckingStats();
            // The always-true predicate leaves every plate trucking in the grouping.
            Expression<Func<PlateTrucking, bool>> predicate = PredicateBuilder.True<PlateTrucking>();
            const string key = "app.platetrucking.stats";
            // Rows are grouped by Status, and each group is projected to its key and row count.
            // When caching is requested, the projection is what gets cached under the stats key.
            var query = _plateTruckingRepository.Table.Where(predicate).GroupBy(x => x.Status).Select(group => new { Status = group.Key, Count = group.Count() });

            if (cached)
                query = query.Cached(key).AsQueryable();

            // Each group adds one entry, with Status cast to PlateTruckingStatus. A status that
            // has no rows produces no entry, so it is not reported as zero.
            foreach (var result in query)
                stats.CountByStatus.Add(new KeyValueEntry<PlateTruckingStatus, int>((PlateTruckingStatus)result.Status, result.Count));

            return stats;
        }

        #endregion
    }
}
