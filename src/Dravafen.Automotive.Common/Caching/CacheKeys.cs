/*
 * Holds the string keys for cached data, grouped by entity. Each group has a pattern constant
 * ending in a dot, usually an all key, and templates whose {0} or {1} placeholders are filled by
 * composite formatting. Every key in a group starts with its pattern, so a prefix match on the
 * pattern covers the whole group. All of them are compile-time constants, so every caller gets the
 * same text.
 */
namespace Dravafen.Automotive.Common.Caching
{
    public sealed class CacheKeys
    {
        /// <summary>
        /// The trailing dot means this prefix only matches keys under project.user., not some other
        /// name that merely begins with project.user.
        /// </summary>
        public const string UsersPatternKey = "project.user.";
        public const string UsersAll = "project.user.all";
        /// <summary>
        /// Formatting with 42 gives project.user.byid-42, which still starts with the pattern
        /// above.
        /// </summary>
        public const string UsersById = "project.user.byid-{0}";
        public const string UsersExpress = "project.user.express-{0}";
        public const string UsersByName = "project.user.byname-{0}";
        /// <summary>
        /// The two placeholders are joined with no separator: values 5 and "admin" give
        /// project.user.byclaim-5admin.
        /// </summary>
        public const string UserByClaim = "project.user.byclaim-{0}{1}";
        public const string UsersOnline = "project.user.online";

        /// <summary>
        /// project.role. shares no prefix with project.user., so a match on one pattern never
        /// reaches keys of the other group.
        /// </summary>
        public const string RolesPattern = "project.role.";
        public const string RolesAll = "project.role.all";
        public const string RoleById = "project.role.byid-{0}";
        public const string RoleByUserId = "project.role.byuserid-{0}";
        public const string RoleByName = "project.role.byname-{0}";
        public const string RoleBySysName = "project.role.bysysname-{0}";

        /// <summary>
        /// The trailing dot keeps this pattern from matching activity log type keys: after
        /// activitylog comes a dot here but a t in project.activitylogtype.all.
        /// </summary>
        public const string ActivityLogPattern = "project.activitylog.";
        public const string ActivityLogAll = "project.activitylog.all";
        public const string ActivityLogTypePattern = "project.activitylogtype.";
        public const string ActivityLogTypeAll = "project.activitylogtype.all";

        public const string ItemsPattern = "app.items.";
        /// <summary>
        /// Despite the all in its name, this key takes a parameter, so each argument is its own
        /// entry, such as app.items.all-3.
        /// </summary>
        public const string Items = "app.items.all-{0}";
        /// <summary>
        /// Has no placeholder, so it is a single shared entry, yet it still falls under the items
        /// pattern.
        /// </summary>
        public const string ItemAdvertisments = "app.items.ads";
        public const string ItemsStatisticData = "app.items.stats-{0}";
        public const string ItemsOfBestOffer = "app.items.best-{0}";
        public const string ItemsOfLatestOffer = "app.items.latest-{0}";
        public const string ItemById = "app.items.byid-{0}";
        public const string ItemByVin = "app.items.byvin-{0}";

        public const string ItemOptionPattern = "app.Itemoption.";
        public const string ItemOptions = "app.Itemoption.all";
        public const string ItemOptionById = "app.Itemoption.byid-{0}";
        public const string ItemOptionByName = "app.Itemoption.byname-{0}";

        /// <summary>
        /// app.items. does not match these keys, since the character after items is a dot there and
        /// a t here.
        /// </summary>
        public const string ItemTitleStatusPattern = "app.itemstatus.";
        public const string ItemTitleStatuses = "app.itemstatus.all";
        public const string ItemTitleStatusById = "app.itemstatus.byid-{0}";

        public const string ShoppingCartPattern = "project.cart.";
        /// <summary>
        /// Cart keys use mixed-case segments such as byId and byToken. The text must be the same
        /// where a key is built and where it is looked up.
        /// </summary>
        public const string ShoppingCartById = "project.cart.byId-{0}";
        public const string ShoppingCartByToken = "project.cart.byToken-{0}";
        public const string ShoppingCartByUserId = "project.cart.byUserId-{0}";
        public const string ShoppingCartByUrlAndUserId = "project.cart.byUrlAndUserId-{0}";

        public const string ManufacturerPattern = "app.manufacturer.";
        public const string Manufacturers = "app.manufacturer.all";
        public const string ManufacturerById = "app.manufacturer.byid-{0}";

        /// <summary>
        /// After manufacturer this pattern has m rather than a dot, so the manufacturer pattern
        /// above does not match model keys.
        /// </summary>
        public const string ManufacturerModelPattern = "app.manufacturermodel.";
        public const string ManufacturerModels = "app.manufacturermodel.all";
        public const string ManufacturerModelById = "app.manufacturermodel.byid-{0}";
        public const string ManufacturerModelByName = "app.manufacturermodel.byname-{0}";

        public const string AddressPattern = "app.address.";
        public const string Addresses = "app.address.all";
        public const string AddressById = "app.address.byid-{0}";

        public const string CompanyPattern = "app.company.";
        public const string Companies = "app.company.all";
        public const string CompanyById = "app.company.byid-{0}";
        public const string CompanyByName = "app.company.byname-{0}";
        /// <summary>
        /// Customers and Suppliers share the company prefix, so a match on the company pattern
        /// covers them along with the by-id and by-name keys.
        /// </summary>
        public const string Customers = "app.company.customers";
        public const string Suppliers = "app.company.suppliers";

        public const string CountryPattern = "app.country.";
        public const string Countries = "app.country.all";
        public const string CountryById = "app.country.byid-{0}";

        public const string PartnersPattern = "app.partners.";
        public const string PartnerList = "app.partners.all";
        public const string PartnersById = "app.partners.byid-{0}";
        public const string PartnersByName = "app.partners.byname-{0}";

        public const string StateProvincePattern = "app.stateprovince.";
        public const string StateProvinces = "app.stateprovince.all";
        public const string StateProvinceById = "app.stateprovince.byid-{0}";
        public const string StateProvinceByAbb = "app.stateprovince.byabb-{0}";

        public const string ItemExpensePattern = "app.itemexpense.";
        public const string ItemExpenses = "app.itemexpense.all";
        public const string ItemExpensesByLineId = "app.itemexpense.bylineId-{0}";
        public const string ItemExpenseById = "app.itemexpense.byid-{0}";
        public const string ItemExpenseByName = "app.itemexpense.byname-{0}";

        public const string WarrantyPattern = "app.warranty.";
        public const string Warranties = "app.warranty.all";
        public const string WarrantyById = "app.warranty.byid-{0}";
        public const string WarrantyByName = "app.warranty.byname-{0}";

        public const string TitleBrandPattern = "app.titlebrand.";
        public const string TitleBrands = "app.titlebrand.all";
        public const string TitleBrandById = "app.titlebrand.byid-{0}";
        public const string TitleBrandByName = "app.titlebrand.byname-{0}";

        public const string MediaPattern = "app.media.";
        public const string MediaAll = "app.media.all";
        public const string MediaById = "app.media.byid-{0}";
        public const string MediaByInitial = "app.media.byinitial-{0}";
        public const string MediaByName = "app.media.byName-{0}";

        public const string GenericAttributePattern = "project.genericattribute.";
        /// <summary>
        /// Both placeholders are needed: 12 and "Customer" give
        /// project.genericattribute.12-Customer, which starts with the pattern above.
        /// </summary>
        public const string GenericAttributeByKey = "project.genericattribute.{0}-{1}";

        public const string UserBlackListPatternKey = "project.ublack.";
        public const string UserBlackList = "project.ublack.all";
        /// <summary>
        /// This is a fixed key with no argument and is separate from UserBlackList. Both fall under
        /// the ublack pattern.
        /// </summary>
        public const string UserBlackListActive = "project.ublack.active";
        public const string UserBlackListById = "project.ublack.byid-{0}";

        public const string PlateTruckingPattern = "app.platetrucking.";
        public const string PlateTruckingList = "app.platetrucking.all";
        public const string PlateTruckingById = "app.platetrucking.byid-{0}";
        public const string PlateTruckingStats = "app.platetrucking.stats";
        public const string PlateTruckingNos = "app.platetrucking.nos";

        public const string TitleStatusTrackPattern = "app.titlestatustrack.";
        public const string TitleStatusTrackList = "app.titlestatustrack.all";
        public const string TitleStatusTrackById = "app.titlestatustrack.byid-{0}";
        /// <summary>
        /// Formatting with 7 gives app.titlestatustrack.byitemid-7, which is distinct from the
        /// by-id key for the same number.
        /// </summary>
        public const string TitleStatusTrackByItemId = "app.titlestatustrack.byitemid-{0}";

        public const string InventoryForSalePattern = "app.inventoryforsale.";
        public const string InventoryForSales = "app.inventoryforsale.all";
        public const string InventoryForSaleById = "app.inventoryforsale.byid-{0}";
        public const string InventoryForSaleByName = "app.inventoryforsale.byname-{0}";

        public const string TitleStatusDuePattern = "app.titlestatusdue.";
        public const string TitleStatusDue = "app.titlestatusdue.all";
        public const string TitleStatusDueById = "app.titlestatusdue.byid-{0}";
        public const string TitleStatusDueByName = "app.titlestatusdue.byname-{0}";
    }


}
