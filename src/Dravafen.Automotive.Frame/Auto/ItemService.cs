/*
 * Reads, writes and flags items through the request's item repository, publishing an entity event
 * after each save. Every write goes to the repository, which saves at once, and then to the event
 * publisher, so consumers see each insert, update and delete only after it is stored. SetFlag and
 * SetSellReady stamp the current user's id and the local time as the last edit before saving, and
 * SetFlag hands its save to UpdateItem. Reads load related entities with Include and, when asked,
 * come from the static memory cache under keys built from the id, the Vin or the affiliate. A
 * cached entry is filled at the first cached read and kept until it is removed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Utility;
using Dravafen.Common.Caching;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Common.Notification;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Web;
using Dravafen.Web.Frame;
using Dravafen.Web.Frame.Caching;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.Domain;
using Dravafen.Data;
using Dravafen.Automotive.Common.Domain.Security;

namespace Dravafen.Automotive.Frame.Auto
{

    public partial class ItemService : IItemService
    {
        private readonly IEventPublisher _eventPublisher;
        private readonly IRepository<Item> _itemRepository;
        private readonly IRepository<ItemOption> _itemOptionRepository;
        private readonly IRepository<ItemTitleStatus> _itemStatusRepository;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<ManufacturerModel> _manufacturerModelRepository;
        private readonly IRepository<ExpenseType> _expenseTypeRepository;
        private readonly IRepository<TitleBrand> _titleBrandRepository;
        private readonly IRepository<Warranty> _warrantyRepository;
        private readonly IRepository<InventoryPartSale> _inventoryForSaleRepository;
        private readonly IRepository<TitleStatusDue> _titleStatusDueRepository;
        private readonly IRepository<PlateTrucking> _plateTruckingRepository;

		private readonly IRepository<ItemTitleStatusTrack> _titleStatusTrackRepository;
        private readonly IRepository<ShoppingCart> _cartRepository;

        /// <summary>
        /// Supplies SellReadyTitleStatusId, the title status that SetSellReady assigns.
        /// </summary>
        private readonly ItemSettings _itemSettings;

        private readonly ICacheManager _cacheManager;
        private readonly IWorkContext _workContext;


        /// <summary>
        /// EngineContext registers the repositories and the work context once per request scope,
        /// and the event publisher and cache manager as single instances.
        /// </summary>
        public ItemService(
            IEventPublisher eventPublisher,
            IRepository<Item> vehicleRepository,
            IRepository<ItemOption> vehicleOptionRepository,
            IRepository<Manufacturer> manufacturerRepository,
            IRepository<ManufacturerModel> manufacturerModelRepository,
            IRepository<ItemTitleStatus> itemStatusRepository,
            IRepository<ExpenseType> expenseTypeRepository,
            IRepository<TitleBrand> titleBrandRepository,
            IRepository<Warranty> warrantyRepository,
            ItemSettings itemSettings,
            ICacheManager cacheManager,
            IWorkContext workContext,
            IRepository<PlateTrucking> plateTruckingRepository,
			IRepository<ItemTitleStatusTrack> titleStatusTrackRepository,
            IRepository<ShoppingCart> cartRepository,
            IRepository<InventoryPartSale> inventoryForSaleRepository,
            IRepository<TitleStatusDue> titleStatusDueRepository)
        {
            _eventPublisher = eventPublisher;
            _itemRepository = vehicleRepository;
            _itemOptionRepository = vehicleOptionRepository;
            _manufacturerRepository = manufacturerRepository;
            _manufacturerModelRepository = manufacturerModelRepository;
            _itemStatusRepository = itemStatusRepository;
            _expenseTypeRepository = expenseTypeRepository;
            _titleBrandRepository = titleBrandRepository;
            _warrantyRepository = warrantyRepository;
            _itemSettings = itemSettings;
            _cacheManager = cacheManager;
            _workContext = workContext;
            _plateTruckingRepository = plateTruckingRepository;
			_titleStatusTrackRepository = titleStatusTrackRepository;
            _cartRepository = cartRepository;
            _inventoryForSaleRepository = inventoryForSaleRepository;
            _titleStatusDueRepository = titleStatusDueRepository;
        }

        public EntityResult<Item> SetFlag(long itemId, ItemFlags value)
        {
            // Get returns null when no item has the id, so an unknown id fails at the next line. A
            // found item is tracked by the request's context, so the later update saves the
            // change.
            var item = _itemRepository.Get(x => x.Id == itemId);
            // A null Flags counts as no flags set.
            var flags = item.Flags.GetValueOrDefault();
            // HasFlag is true only when every bit of value is set, so value is toggled as a whole.
            // With flags 5 and value 4 the result is 1, and with value 2 it is 7. With flags 1 and
            // value 3, the missing bit makes it an add, giving 3.
            if (flags.HasFlag(value))
            {
                flags &= ~value;
            }
            else
            {
                flags |= value;
            }
            item.Flags = flags;

            item.LastEditBy = _workContext.CurrentUser.GetIdValue<long>();
            item.LastEditOn = DateTime.Now;
            // UpdateItem saves the item and publishes the update event.
            return UpdateItem(item);
        }

        /// <summary>
        /// Sets the flag to ready for sale or not
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="ready"></param>
        /// <returns></returns>
        public EntityResult<Item> SetSellReady(long itemId, bool ready = true)
        {
            // This is an uncached read with all related entities; an unknown id gives a null
            // entity.
            var item = GetItem(itemId).Entity;
            //uses the "Sell Ready" defined in settings by ID number
            item.TitleStatusId = ready ? this._itemSettings.SellReadyTitleStatusId : (int?)null;

            item.LastEditBy = _workContext.CurrentUser.GetIdValue<long>();
            item.LastEditOn = DateTime.Now;
            // Saves through the repository directly rather than through UpdateItem, and then
            // publishes the same update event itself.
            _itemRepository.Update(item);
            //publish event
            _eventPublisher.EntityUpdated(item);

            // The result is read again through GetItem after the save, with its related entities
            // included.
            return EntityResult<Item>.Succeeded(GetItem(itemId).Entity);
        }

        public EntityResult<Item> AddItem(Item item)
        {
            Guard.NotNull(item, "item");
            // The result wraps this same instance, so a key the store assigns when Insert saves
            // shows in it.
            var result = EntityResult<Item>.Succeeded(item);
            _itemRepository.Insert(item);
            //publish event
            _eventPublisher.EntityInserted(item);
            return result;
        }

        public EntityResult<Item> DeleteItem(Item item)
        {
            Guard.NotNull(item, "item");
            // Entity Framework's Remove needs an entity that the request's context tracks, such as
            // one read through this repository in the same request.
            _itemRepository.Delete(item);
            //publish event
            _eventPublisher.EntityDeleted(item);
            return EntityResult<Item>.Succeeded(item);
        }

        public EntityResult<Item> UpdateItem(Item item)
        {
            Guard.NotNull(item, "item");
            // The repository attaches a detached item and marks it fully modified; a tracked item
            // saves only its detected changes.
            _itemRepository.Update(item);
            //publish event
            _eventPublisher.EntityUpdated(item);
            return EntityResult<Item>.Succeeded(item);
        }

        public EntityResult<Item> GetItem(long id, bool cached = false)
        {
            var query = _itemRepository.Table
                .Include(x => x.MediaList)
                .Include(x => x.TitleStatus)
                .Include(x => x.TitStatusLastEditByUser)
                .Include(x => x.TitleStatusIdLastEditByUser)
                .Include(x => x.Warranty)
                .Include(x => x.Brand)
                .Include(x => x.ExpenseList.Select(e => e.CreatedByUser))
                .Include(x => x.ExpenseList.Select(e => e.LastEditByUser))
                .Include(x => x.Issues.Select(e => e.CreatedByUser))
                .Include(x => x.Issues.Select(e => e.LastEditByUser))
                .Include(x => x.Payments.Select(e => e.CreatedByUser))
                .Include(x => x.Payments.Select(e => e.LastEditByUser))
                .Include(x => x.Options);
            // Cached reads use the key app.items.byid- plus the id (for id 42, app.items.byid-42).
            // A missing item is not stored, because the cache keeps no nulls, so it is queried
            // again on each call.
            return EntityResult<Item>.Succeeded(cached ?
                query.Where(x => x.Id == id).CachedOne("app.items.byid-" + id) :
                query.FirstOrDefault(x => x.Id == id));
        }

        public EntityResult<Item> GetItem(string vin, bool cached = false)
        {
            // The Vin read loads no related entities. Its cache key is app.items.byvin- plus the
            // vin, and a null vin gives the bare prefix.
            return EntityResult<Item>.Succeeded(cached ?
                _itemRepository.Table
                .Where(x => x.Vin == vin)
                .CachedOne("app.items.byvin-" + vin) :
                _itemRepository.Get(x => x.Vin == vin));
        }

        /// <summary>
        /// Gets all items for a given doc type.
        /// </summary>
        /// <param name="docType"></param>
        /// <returns></returns>
        public EntitySetResult<Item> GetItems(string affiliate, DocType docType, Action<Orderable<Item>> orderer, bool cached = false)
        {
            // Kept as an expression so that the uncached query runs the filter in the store.
            // Contains here is the plain instance string method, which the store query passes on
            // unchanged.
            System.Linq.Expressions.Expression<Func<Item, bool>> where = x => x.DocType == docType && x.Affiliate.Contains(affiliate);

            var query = this._itemRepository.Table
                .Include(x => x.CreatedByUser)
                .Include(x => x.LastEditByUser)
                .Include(x => x.SoldTo)
                .Include(x => x.PurchasedFrom)
                .Include(x => x.Warranty)
                .Include(x => x.TitleStatus);

            // The key depends only on the affiliate, but the cached list is the whole included
            // query before any filter, so it holds items of every doc type and affiliate.
            var cacheKey = "app.items.all-" + affiliate;
            if (cached)
            {
                // Materializes all items once into the static cache. Where and the ordering below
                // then run in memory on that list, where string Contains compares ordinally.
                query = query.Cached(cacheKey).AsQueryable();
            }

            // Uncached, the filter and the order compose into one store query.
            return query.Where(where).Ordered(orderer).Succeeded();
        }
    }
}
