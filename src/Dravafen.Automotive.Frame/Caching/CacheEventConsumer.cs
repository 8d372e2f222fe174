/*
 * Keeps the static project cache consistent with entity changes by clearing groups of cache keys
 * whenever a change notification arrives for one of the listed entity types. Each HandleEvent
 * overload receives a ModelChanged message for one entity type, ignores the message contents, and
 * calls RemoveByPattern with one or two fixed key prefixes. A change to one entity can therefore
 * clear another entity's keys as well: item expenses, options, title statuses and media all also
 * clear "app.items.". Users, roles and carts use "project." prefixes while the rest use "app.".
 */
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Caching;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Web.Frame;

namespace Dravafen.Automotive.Frame.Caching
{
    public class CacheEventConsumer
        : IConsumer<ModelChanged<Item>>
        , IConsumer<ModelChanged<ApplicationUser>>
        , IConsumer<ModelChanged<ApplicationRole>>
        , IConsumer<ModelChanged<Media>>
        , IConsumer<ModelChanged<ItemExpense>>
        , IConsumer<ModelChanged<ItemOption>>
        , IConsumer<ModelChanged<Company>>
        , IConsumer<ModelChanged<ItemTitleStatus>>
        , IConsumer<ModelChanged<Manufacturer>>
        , IConsumer<ModelChanged<ManufacturerModel>>
        , IConsumer<ModelChanged<ExpenseType>>
        , IConsumer<ModelChanged<TitleBrand>>
        , IConsumer<ModelChanged<Warranty>>
        , IConsumer<ModelChanged<ShoppingCart>>
        , IConsumer<ModelChanged<Partner>>
        , IConsumer<ModelChanged<PlateTrucking>>
        , IConsumer<ModelChanged<InventoryPartSale>>
        , IConsumer<ModelChanged<TitleStatusDue>>
        , IConsumer<ModelChanged<ItemTitleStatusTrack>>
    {
        /// <summary>
        /// Resolved once per consumer instance and shared by every handler; all prefixes below are
        /// cleared from this one named cache.
        /// </summary>
        private readonly ICacheManager _cacheManager;

        public CacheEventConsumer()
        {
            // Looked up through the engine's service locator by the name "project_cache_static"
            // rather than taken as a constructor parameter, so the consumer can be built with no
            // arguments.
            _cacheManager = EngineContext.Current.Resolve<ICacheManager>("project_cache_static");
        }

        public void HandleEvent(ModelChanged<Item> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.items.");
        }

        public void HandleEvent(ModelChanged<ItemExpense> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.items.");
        }
        
        public void HandleEvent(ModelChanged<ItemOption> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.items.");
            // The second prefix is spelled with a capital I; it only matches keys written with
            // that same casing if the cache compares keys case-sensitively.
            _cacheManager.RemoveByPattern("app.Itemoption.");
        }
        
        public void HandleEvent(ModelChanged<Company> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.company.");
        }

        public void HandleEvent(ModelChanged<ItemTitleStatus> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.items.");
            _cacheManager.RemoveByPattern("app.itemstatus.");
        }

        public void HandleEvent(ModelChanged<Manufacturer> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.manufacturer.");
            // Manufacturer changes also clear the model prefix, so cached model data that includes
            // manufacturer details is rebuilt.
            _cacheManager.RemoveByPattern("app.manufacturermodel.");
        }

        public void HandleEvent(ModelChanged<ManufacturerModel> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.manufacturermodel.");
        }

        public void HandleEvent(ModelChanged<ExpenseType> eventMessage)
        {
            // Expense type changes clear the item expense prefix rather than a prefix named for
            // expense types.
            _cacheManager.RemoveByPattern("app.itemexpense.");
        }

        public void HandleEvent(ModelChanged<TitleBrand> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.titlebrand.");
        }

        public void HandleEvent(ModelChanged<Warranty> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.warranty.");
        }

        public void HandleEvent(ModelChanged<Media> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.media.");
            _cacheManager.RemoveByPattern("app.items.");
        }

        public void HandleEvent(ModelChanged<PlateTrucking> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.platetrucking.");
        }

        public void HandleEvent(ModelChanged<ApplicationUser> eventMessage)
        {
            _cacheManager.RemoveByPattern("project.user.");
        }

        public void HandleEvent(ModelChanged<ApplicationRole> eventMessage)
        {
            _cacheManager.RemoveByPattern("project.role.");
        }
        
        public void HandleEvent(ModelChanged<Partner> eventMessage)
        {
            // PartnerService caches under keys starting with this prefix, such as
            // "app.partners.byid-5" and "app.partners.all", so one call covers every cached
            // partner lookup.
            _cacheManager.RemoveByPattern("app.partners.");
        }

        public void HandleEvent(ModelChanged<ItemTitleStatusTrack> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.titlestatustrack.");
        }

        public void HandleEvent(ModelChanged<InventoryPartSale> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.inventoryforsale.");
        }

        public void HandleEvent(ModelChanged<TitleStatusDue> eventMessage)
        {
            _cacheManager.RemoveByPattern("app.titlestatusdue.");
        }

        public void HandleEvent(ModelChanged<ShoppingCart> eventMessage)
        {
            _cacheManager.RemoveByPattern("project.cart.");
        }
    }
}
