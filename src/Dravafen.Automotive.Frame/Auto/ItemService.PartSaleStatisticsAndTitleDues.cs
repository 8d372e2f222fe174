/*
 * Computes filtered totals over inventory part sales and provides create, update, delete and
 * lookup operations for title status due records. The statistics read the rows cached under one
 * key, filter them with an optional case-insensitive substring search across many fields, then
 * count and sum them. Each title status due write calls the repository first and then publishes
 * the matching entity event. Lookups read either straight from the repository or through cache
 * keys. The paged search counts every match before ordering and paging.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Services.Auto;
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
		public InventoryPartSaleStatisticData GetInventoryPartSalesStatisticData(string search, int skip, int take)
		{
			var queryable = _inventoryForSaleRepository.Table;

			// Starts as an always-true predicate, so an empty or null search counts and sums every
			// row.
			Expression<Func<InventoryPartSale, bool>> selector = PredicateBuilder.True<InventoryPartSale>();

			// Filtering runs over the rows cached under this key, not over a fresh query of the
			// table.
			queryable = queryable.Cached("app.inventoryforsale.all").AsQueryable();

			if (!string.IsNullOrEmpty(search))
			{
				// A non-empty search replaces the predicate, and a row matches when any listed
				// non-null field contains the text, ignoring case. Id and StockId are compared by
				// their string form, so the search "12" matches Id 312. The null checks come
				// before Contains so rows with missing fields are skipped instead of throwing.
				selector = x =>
					x.Id.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.StockId != null && x.StockId.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.LotLocation != null && x.LotLocation.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Vin != null && x.Vin.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Make != null && x.Make.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Model != null && x.Model.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.ShortName != null && x.ShortName.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.LongName != null && x.LongName.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.ShortName != null && x.ShortName.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.LotMarketUrl != null && x.LotMarketUrl.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.SoldTo != null && x.SoldTo.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.SoldToContact != null && x.SoldToContact.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Comments != null && x.Comments.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Issues != null && x.Issues.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Color != null && x.Color.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.SelerNotes != null && x.SelerNotes.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.ShipNotes != null && x.ShipNotes.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.StockStatus != null && x.StockStatus.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.LotUrl != null && x.LotUrl.Contains(search, StringComparison.InvariantCultureIgnoreCase);
			}

			queryable = queryable.Where(selector);

			var statsData = new InventoryPartSaleStatisticData();
			// Each aggregate below enumerates the filtered set again.
			statsData.TotalCount = queryable.Count();
			// Casting to decimal? and coalescing with ?? 0 makes an empty match set give 0 instead
			// of null or a provider error on an empty sum.
			statsData.LotExpenseAmount = queryable.Sum(x => (decimal?)x.LotExpenseAmount) ?? 0;
			statsData.LotNetAmoumt = queryable.Sum(x => (decimal?)x.LotNetAmoumt) ?? 0;
			statsData.TotalLotCost = queryable.Sum(x => (decimal?)x.LotCost) ?? 0;
			statsData.TotalLotShippingCost = queryable.Sum(x => (decimal?)x.LotShippingCost) ?? 0;

			return statsData;
		}

		public EntityResult<TitleStatusDue> AddTitleStatusDue(TitleStatusDue entity)
		{
			Guard.NotNull(entity, nameof(entity));

			// The result wraps the same instance that is passed to Insert, so any values the
			// repository sets on it during the insert are visible to the caller.
			var result = EntityResult<TitleStatusDue>.Succeeded(entity);
			_titleStatusDueRepository.Insert(entity);
			// The event is published only after the insert call returns, so subscribers receive
			// the entity as it was handed to the repository.
			_eventPublisher.EntityInserted(entity);

			return result;
		}

		public EntityResult<TitleStatusDue> UpdateTitleStatusDue(TitleStatusDue entity)
		{
			Guard.NotNull(entity, nameof(entity));

			_titleStatusDueRepository.Update(entity);
			_eventPublisher.EntityUpdated(entity);

			return EntityResult<TitleStatusDue>.Succeeded(entity);
		}

		public EntityResult<TitleStatusDue> DeleteTitleStatusDue(long id)
		{
			// Looks the record up without the cache. If no record has this id, the null Entity
			// reaches the Guard.NotNull check in the overload below.
			return DeleteTitleStatusDue(GetTitleStatusDue(id).Entity);
		}

		public EntityResult<TitleStatusDue> DeleteTitleStatusDue(TitleStatusDue entity)
		{
			Guard.NotNull(entity, nameof(entity));

			_titleStatusDueRepository.Delete(entity);
			_eventPublisher.EntityDeleted(entity);

			return EntityResult<TitleStatusDue>.Succeeded(entity);
		}


		public EntityResult<TitleStatusDue> GetTitleStatusDue(long id, bool cached = false)
		{
			// The cached path uses one key per id. For id 7 the key is
			// "app.titlestatusdue.byid-7".
			return EntityResult<TitleStatusDue>.Succeeded(cached ?
				 _titleStatusDueRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.titlestatusdue.byid-{0}", id)) :
				 _titleStatusDueRepository.Get(x => x.Id == id)
			);
		}

		public EntityPagedResult<TitleStatusDue> GetTitleStatusDue(string search, Action<Orderable<TitleStatusDue>> orderer, int skip, int take, bool cached = false)
		{
			var queryable = _titleStatusDueRepository.Table;
			// The key is the same for every search, because the cache holds the unfiltered table
			// and the search is applied afterwards.
			var cacheKey = string.Format("app.titlestatusdue.all");
			Expression<Func<TitleStatusDue, bool>> predicate = PredicateBuilder.True<TitleStatusDue>();

			if (cached)
			{
				queryable = queryable.Cached(cacheKey).AsQueryable();
			}

			if (!string.IsNullOrEmpty(search))
			{
				predicate = x =>
					x.Id.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Name != null && x.Name.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.TitleStatus != null && x.TitleStatus.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Vin != null && x.Vin.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.PinkSlip != null && x.PinkSlip.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.YearModel != null && x.YearModel.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.PlateNumber != null && x.PlateNumber.Contains(search, StringComparison.InvariantCultureIgnoreCase) ||
					x.Sent != null && x.Sent.Contains(search, StringComparison.InvariantCultureIgnoreCase);
			}

			var query = queryable.Where(predicate);
			// The count is taken before ordering and paging, so the total covers all matches and
			// not just one page.
			var totalCount = query.Count();
			// The orderer callback sets the sort order before skip and take select the page.
			return query.Ordered(orderer).Paged(skip, take, totalCount).Succeeded();
		}
    }
}
