/*
 * ItemService operations for an item's title status tracks, shopping cart rows and inventory part
 * sales, all working through repositories held by the class. Reads can go through a cache under
 * string keys built from their arguments, with filtering, counting and paging done afterwards.
 * Writes call the repository first and then raise the matching event on _eventPublisher. Track
 * changes reach the item only through UpdateItemTitStatus, which copies the newest track's status
 * onto the item and saves it with UpdateItem. Cart methods turn exceptions into Failed results;
 * the track and part-sale methods have no try/catch, so any exception reaches the caller.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Common.Security;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Data.Entity;
using Dravafen.Web.Frame;
using Dravafen.Web.Frame.Caching;

#endregion

namespace Dravafen.Automotive.Frame.Auto
{
    /// <summary>
    ///     Item Service
    /// </summary>
    public partial class ItemService : IItemService
    {
        #region

        #region ItemTitleStatusTrack

        /// <summary>
        ///     Gets a ItemTitleStatusTrack paged queryable list cached
        /// </summary>
        /// <param name="itemId">item id</param>
        /// <param name="search">string search</param>
        /// <param name="order">Order action</param>
        /// <param name="skip">number of entities to skip</param>
        /// <param name="take">number of entities to take</param>
        /// <param name="cached"></param>
        /// <returns>EntityPagedResult</returns>
        public EntityPagedResult<ItemTitleStatusTrack>
            GetTitleStatusTrackList(long itemId, string search, Action<Orderable<ItemTitleStatusTrack>> order, int skip, int take, bool cached = false)
        {
            // Every query is limited to the given item; a search adds an OR over Id, the giver's
            // user name and Location, lower-cased on both sides.
            var predicate = (Expression<Func<ItemTitleStatusTrack, bool>>)(x => x.ItemId == itemId);
            var q = _titleStatusTrackRepository.Table.Include(x => x.GivenBy).Include(x => x.CreatedByUser).Include(x => x.LastEditByUser);
            // The key holds both itemId and search, so each search text on an item gets its own
            // cached entry.
            var key = string.Format("app.titlestatustrack.byitemid-{0}-{1}", itemId, search);

            if (!string.IsNullOrEmpty(search))
                predicate = predicate.And(x => string.IsNullOrEmpty(search)
                                 || x.Id.ToString().ToLower().Contains(search.ToLower())
                                 || (x.GivenBy != null && x.GivenBy.UserName.ToLower().Contains(search.ToLower()))
                                 || (!string.IsNullOrEmpty(x.Location) && x.Location.ToLower().Contains(search.ToLower())));

            // When cached, the filtered rows themselves are cached under key, and Count, ordering
            // and paging run on that in-memory copy; otherwise all of them run against the
            // database.
            var items = cached ? q.Where(predicate).Cached(key).AsQueryable() : q.Where(predicate);
            // The count covers all matches and is taken before paging, so the paged result can
            // report the full total.
            var count = items.Count();
            return items.Ordered(order).Paged(skip, take, count).Succeeded();
        }

        /// <summary>
        ///     Gets a ItemTitleStatusTrack by his Id
        /// </summary>
        /// <param name="id">ItemTitleStatusTrack id</param>
        /// <returns>ItemTitleStatusTrack</returns>
        public ItemTitleStatusTrack GetTitleStatusTrack(long id, bool cached = false)
        {
            // The cached path stores the single match under an id-based key; the uncached path
            // reads fresh through the repository's Get.
            return
                cached ?
                    _titleStatusTrackRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.titlestatustrack.byid-{0}", id))
                 : _titleStatusTrackRepository.Get(x => x.Id == id);
        }

        /// <summary>
        ///     Adds a ItemTitleStatusTrack
        /// </summary>
        /// <param name="track">ItemTitleStatusTrack entity</param>
        /// <returns>EntityResult</returns>
        public EntityResult<ItemTitleStatusTrack> AddTitleStatusTrack(ItemTitleStatusTrack track)
        {
            Guard.NotNull(track, "track");
            var result = EntityResult<ItemTitleStatusTrack>.Succeeded(track);
            // The event is raised only after Insert returns; if Insert throws, no event is
            // published and the exception reaches the caller.
            _titleStatusTrackRepository.Insert(track);
            _eventPublisher.EntityInserted(track);
            return result;
        }

        /// <summary>
        ///     Updates a ItemTitleStatusTrack
        /// </summary>
        /// <param name="track">ItemTitleStatusTrack entity</param>
        /// <returns>EntityResult</returns>
        public EntityResult<ItemTitleStatusTrack> UpdateTitleStatusTrack(ItemTitleStatusTrack track)
        {
            Guard.NotNull(track, "track");
            _titleStatusTrackRepository.Update(track);
            _eventPublisher.EntityUpdated(track);
            return EntityResult<ItemTitleStatusTrack>.Succeeded(track);
        }

        /// <summary>
        ///     Deletes a ItemTitleStatusTrack by the entity's is.
        /// </summary>
        /// <param name="id">ItemTitleStatusTrack id</param>
        /// <returns>EntityResult</returns>
        public EntityResult<ItemTitleStatusTrack> DeleteTitleStatusTrack(long id)
        {
            // The lookup skips the cache, so the entity handed to Delete comes from the
            // repository; whatever the lookup yields, null included, meets the Guard.NotNull check
            // in the entity overload.
            return DeleteTitleStatusTrack(GetTitleStatusTrack(id, false));
        }

        /// <summary>
        ///     Deletes a ItemTitleStatusTrack
        /// </summary>
        /// <param name="track">ItemTitleStatusTrack entity</param>
        /// <returns>EntityResult</returns>
        public EntityResult<ItemTitleStatusTrack> DeleteTitleStatusTrack(ItemTitleStatusTrack track)
        {
            Guard.NotNull(track, "track");
            _titleStatusTrackRepository.Delete(track);
            _eventPublisher.EntityDeleted(track);
            return EntityResult<ItemTitleStatusTrack>.Succeeded(track);
        }

        public EntityResult<Item> UpdateItemTitStatus(long itemId)
        {
            var currentUser = _workContext.CurrentUser;

            // The newest track by CreatedOn decides the status; with no tracks, FirstOrDefault
            // gives null and TitStatus is cleared.
            var lastItemTitleStatusTrack = _titleStatusTrackRepository.Table.Where(x => x.ItemId == itemId).OrderByDescending(x => x.CreatedOn)
                .FirstOrDefault();

            var item = GetItem(itemId, false).Entity;
            item.TitStatus = lastItemTitleStatusTrack?.Status;
            // The current user's id and the local server time are stamped as the last edit of the
            // title status; the item is then saved through UpdateItem, whose result is returned.
            item.TitStatusLastEditBy = currentUser.GetIdValue<long>();
            item.TitStatusLastEditOn = DateTime.Now;

            return UpdateItem(item);
        }

        #endregion

        #endregion

        /// <summary>
        /// The predicate is applied after the optional cache step, so in cached mode it filters the
        /// cached collection in memory. The key holds only userId, so different status values share
        /// one cache entry.
        /// </summary>
        public IEnumerable<ShoppingCart> GetCartItems(long userId, CartItemStatus status, Action<Orderable<ShoppingCart>> orderable, bool cached = false)
        {
            var pred = PredicateBuilder.True<ShoppingCart>();
            pred = pred.And(x => x.CreatedBy == userId && x.Status == status);

            var itemsQuery =
                _cartRepository.Table.Include(x => x.Item).Include(x => x.CreatedByUser).Include(x => x.LastEditByUser);

            if (cached)
                itemsQuery = itemsQuery.Cached(string.Format("project.cart.byUserId-{0}", userId)).AsQueryable();

            var items = itemsQuery.Where(pred);

            return items.Ordered(orderable);
        }

        /// <summary>
        /// Token and status are both optional: an empty token or a null status drops that
        /// condition, so with neither the predicate stays True and every cart row is returned.
        /// </summary>
        public IEnumerable<ShoppingCart> GetCartItems(string token, CartItemStatus? status, Action<Orderable<ShoppingCart>> orderable, bool cached = false)
        {
            var pred = PredicateBuilder.True<ShoppingCart>();

            if (!string.IsNullOrEmpty(token)) pred = pred.And(x => x.Token == token);
            if (status.HasValue) pred = pred.And(x => x.Status == status.Value);

            var itemsQuery =
                _cartRepository.Table.Include(x => x.Item).Include(x => x.CreatedByUser).Include(x => x.LastEditByUser);

            // The key holds only the token, so calls with different status values on the same
            // token share one cached entry.
            if (cached)
                itemsQuery = itemsQuery.Cached(string.Format("project.cart.byToken-{0}", token)).AsQueryable();

            var items = itemsQuery.Where(pred);

            return items.Ordered(orderable);
        }
        /// <summary>
        ///     Adds a a entity to the cart
        /// </summary>
        /// <param name="carts">the entity</param>
        /// <returns></returns>
        public EntityResult<ShoppingCart> AddToCart(IEnumerable<ShoppingCart> carts)
        {
            try
            {
                // The null check sits inside try, so a null list comes back as a Failed result
                // rather than an exception. An exception on any cart ends the loop and returns
                // Failed, and carts handled before it are not undone here.
                if (carts == null) throw new ArgumentNullException("carts");
                foreach (var cart in carts)
                {
                    _cartRepository.Insert(cart);
                    _eventPublisher.EntityInserted(cart);
                }
                return EntityResult<ShoppingCart>.Succeeded();
            }
            catch (Exception ex)
            {
                return EntityResult<ShoppingCart>.Failed(ex);
            }
        }

        /// <summary>
        ///     Adds a a entity to the cart
        /// </summary>
        /// <param name="cart">the entity</param>
        /// <returns></returns>
        public EntityResult<ShoppingCart> AddToCart(ShoppingCart cart)
        {
            try
            {
                var result = EntityResult<ShoppingCart>.Succeeded(cart);
                // A null cart throws here and the catch below turns it into a Failed result.
                if (cart == null) throw new ArgumentNullException("cart");
                if (result.Success)
                {
                    _cartRepository.Insert(cart);
                    _eventPublisher.EntityInserted(cart);
                }
                return result;
            }
            catch (Exception ex)
            {
                return EntityResult<ShoppingCart>.Failed(ex);
            }
        }


        public EntityResult<ShoppingCart> DeleteCart(string token)
        {
            try
            {
                // Removes every cart row for the token, whatever its status, in one DeleteWhere;
                // the delete event carries a null entity because no single cart is involved.
                _cartRepository.Context.DeleteWhere<ShoppingCart>(x => x.Token == token);
                _eventPublisher.EntityDeleted((ShoppingCart)null);
                return EntityResult<ShoppingCart>.Succeeded();
            }
            catch (Exception ex)
            {
                return EntityResult<ShoppingCart>.Failed(ex);
            }
        }

        public EntityResult<ShoppingCart> SaveCart(string token, IEnumerable<ShoppingCart> carts)
        {
            try
            {
                // Only the token's Pending rows are replaced and rows in other statuses stay; the
                // new carts are then inserted and committed with one SaveChanges.
                _cartRepository.Context.DeleteWhere<ShoppingCart>(x => (x.Token == token && x.Status == CartItemStatus.Pending));
                _eventPublisher.EntityDeleted((ShoppingCart)null);

                if (carts == null) throw new ArgumentNullException("carts");
                foreach (var cart in carts)
                {
                    _cartRepository.Insert(cart);
                }
                _cartRepository.Context.SaveChanges();
                // One insert event with a null entity stands for the whole batch, unlike the list
                // overload of AddToCart, which raises one per cart.
                _eventPublisher.EntityInserted((ShoppingCart)null);
                
                return EntityResult<ShoppingCart>.Succeeded();
            }
            catch (Exception ex)
            {
                return EntityResult<ShoppingCart>.Failed(ex);
            }
        }

        #region InventoryPartSale

        public EntityResult<InventoryPartSale> AddInventoryPartSale(InventoryPartSale entity)
        {
            Guard.NotNull(entity, "entity");
            var result = EntityResult<InventoryPartSale>.Succeeded(entity);
            // Same insert-then-publish order as the title tracks: the event follows a successful
            // Insert.
            _inventoryForSaleRepository.Insert(entity);
            _eventPublisher.EntityInserted(entity);
            return result;
        }

        public EntityResult<InventoryPartSale> UpdateInventoryPartSale(InventoryPartSale entity)
        {
            Guard.NotNull(entity, "entity");
            _inventoryForSaleRepository.Update(entity);
            _eventPublisher.EntityUpdated(entity);
            return EntityResult<InventoryPartSale>.Succeeded(entity);
        }

        public EntityResult<InventoryPartSale> DeleteInventoryPartSale(long id)
        {
            // Unwraps Entity from an uncached GetInventoryPartSale; whatever it holds goes on to
            // Guard.NotNull in the entity overload.
            return DeleteInventoryPartSale(GetInventoryPartSale(id, false).Entity);
        }

        public EntityResult<InventoryPartSale> DeleteInventoryPartSale(InventoryPartSale entity)
        {
            Guard.NotNull(entity, "entity");
            _inventoryForSaleRepository.Delete(entity);
            _eventPublisher.EntityDeleted(entity);
            return EntityResult<InventoryPartSale>.Succeeded(entity);
        }

        public EntityResult<InventoryPartSale> GetInventoryPartSale(long id, bool cached = false)
        {
            // The lookup result is wrapped with Succeeded whatever it is, including null.
            return EntityResult<InventoryPartSale>.Succeeded(
                cached
                ? _inventoryForSaleRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.inventoryforsale.byid-{0}", id))
                : _inventoryForSaleRepository.Get(x => x.Id == id)
                );
        }

        public EntityPagedResult<InventoryPartSale> GetInventoryPartSales(string search, Action<Orderable<InventoryPartSale>> orderer, int skip, int take, bool cached = false)
        {
            var q = _inventoryForSaleRepository.Table;
            // One fixed key caches the whole part-sale table, and search, count and paging then
            // run on the cached copy.
            var key = string.Format("app.inventoryforsale.all");

            var pred = PredicateBuilder.True<InventoryPartSale>();
            if (cached)
                q = q.Cached(key).AsQueryable();

            // A non-empty search replaces the True predicate with an OR across Id, StockId, lot
            // location, VIN, make, model, names, buyer, notes, issues, color, status and URLs,
            // each null-checked and compared case-insensitively; for example, search abc matches a
            // row whose Comments hold ABC.
            if (!string.IsNullOrEmpty(search))
                pred =
                    x => x.Id.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)
                         || (x.StockId != null && x.StockId.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.LotLocation != null && x.LotLocation.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.Vin != null && x.Vin.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.Make != null && x.Make.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.Model != null && x.Model.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.ShortName != null && x.ShortName.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.LongName != null && x.LongName.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.ShortName != null && x.ShortName.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.LotMarketUrl != null && x.LotMarketUrl.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.SoldTo != null && x.SoldTo.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.SoldToContact != null && x.SoldToContact.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.Comments != null && x.Comments.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.Issues != null && x.Issues.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.Color != null && x.Color.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.SelerNotes != null && x.SelerNotes.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.ShipNotes != null && x.ShipNotes.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.StockStatus != null && x.StockStatus.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         || (x.LotUrl != null && x.LotUrl.Contains(search, StringComparison.InvariantCultureIgnoreCase));

            var items = q.Where(pred);
            // The count covers all matches before ordering and paging, so the page carries the
            // full total.
            int count = items.Count();

            var sorted = items.Ordered(orderer);
            var pagedResult = sorted.Paged(skip, take, count);

            return pagedResult.Succeeded();
        }

        #endregion
    }
}
