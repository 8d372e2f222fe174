/*
 * Runs the application's services against a database that the static constructor drops and
 * recreates before the first test. The constructor also loads the services' assembly and puts a
 * data protection provider into the engine's container. Each test resolves services from
 * EngineContext and builds its rows, items through NewItem. It calls the item, company, partner,
 * logger and user services or the OAuth provider and asserts on what they return. xUnit disposes
 * each test's instance, and Dispose ends the container scope, so scoped services are not carried
 * from one test into the next. Rows added by one test stay in the database for the tests after it.
 */
using System;
using System.Linq;
using Dravafen.Automotive.Common.Data;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Frame.Auto;
using Dravafen.Automotive.Frame.Security;
using Dravafen.Automotive.Frame.OAuth;
using Microsoft.AspNet.Identity;
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;
using Microsoft.Owin.Security.DataProtection;
using Dravafen.Common.Logging;
using Dravafen.Data;
using Dravafen.Data.Entity;
using Dravafen.Web.Frame;
using Xunit;

namespace Dravafen.Tests
{
    /// <summary>
    /// Services resolved from the container that the engine builds from the real registrars, on
    /// MariaDB; each test runs in one scope, as a request does.
    /// </summary>
    public class FrameTests : IDisposable
    {
        /// <summary>
        /// Runs once, before the class's first instance exists, so all tests see one database in
        /// the state earlier tests left it.
        /// </summary>
        static FrameTests()
        {
            // The database is made anew while App.config can still be read.
            using (var context = new ApplicationDbContext())
            {
                // Delete drops whatever database an earlier run left. Initialize(true) makes the
                // context's initializer run even if it already ran in this process, so the schema
                // is created afresh before any service touches it.
                context.Database.Delete();
                context.Database.Initialize(true);
            }
            // Only touches the ItemService type, so its assembly is loaded before
            // EngineContext.Current is first reached on the next line. The returned string is
            // discarded.
            typeof(ItemService).ToString();
            // Registers one PlainProtection as the IDataProtectionProvider instance. Components
            // resolved later that ask for data protection get a protector that returns bytes
            // unchanged.
            EngineContext.Current.ContainerManager.AddComponentInstance(typeof(IDataProtectionProvider), new PlainProtection());
        }

        /// <summary>
        /// Ending the scope after every test drops the scoped services resolved during it, so each
        /// test starts with new ones.
        /// </summary>
        public void Dispose()
        {
            EngineContext.Current.ContainerManager.EndScope();
        }

        /// <summary>
        /// Resolves from the container's current scope, which lasts until Dispose or an explicit
        /// EndScope ends it.
        /// </summary>
        private static T Resolve<T>()
        {
            return EngineContext.Current.Resolve<T>();
        }

        /// <summary>
        /// Builds an unsaved published item and, as a side effect, makes the first stored user the
        /// work context's current user for the rest of the scope; that user's id also goes into
        /// CreatedBy. The VIN is the first 17 of a new GUID's 32 hex digits, so every item gets its
        /// own. The purchase cost is half the price: a price of 9000 gives 4500. Items share the
        /// affiliate "dealer.test" and the year 2005 unless the caller changes them.
        /// </summary>
        private static Item NewItem(string make, decimal price)
        {
            var admin = Resolve<IRepository<Automotive.Common.Domain.Security.ApplicationUser>>().Table.First();
            Resolve<IWorkContext>().CurrentUser = admin;
            return new Item
            {
                DocType = DocType.Published, Make = make, Model = "M", Description = make + " for sale", Year = 2005, Vin = Guid.NewGuid().ToString("N").Substring(0, 17),
                PurchaseDate = DateTime.Today, PurchaseCost = price / 2, RetailCost = price, Affiliate = "dealer.test",
                PurchasedFrom = new Company { Name = "Seller of " + make }, CreatedBy = admin.Id, CreatedOn = DateTime.Now
            };
        }

        [Fact]
        public void CompaniesAreFoundAndTheCacheFollowsTheirChanges()
        {
            var companies = Resolve<ICompanyService>();
            companies.AddCompany(new Company { Name = "Baltic Motors", IsCustomer = true });
            // Searches lower-case text against capitalised names. The final true is the flag that
            // a later test's list lambda calls cached. The next search, without it, must count the
            // same single company.
            var first = companies.FindCompanies("baltic", 0, 10, null, true);
            Assert.True(first.Success);
            Assert.Equal(1, first.TotalCount);
            Assert.Equal(1, companies.FindCompanies("baltic", 0, 10, null).TotalCount);

            // Added after the flagged search has already run, so that search must now count two
            // where it counted one. A flagged result not refreshed by AddCompany would fail here.
            companies.AddCompany(new Company { Name = "Baltic Trucks", IsSupplier = true });
            Assert.Equal(2, companies.FindCompanies("baltic", 0, 10, null, true).TotalCount);
            // Sorted by Name ascending, the second company's name comes after the first's, so a
            // page of size 1 at position 1 holds only it.
            Assert.Equal("Baltic Trucks", companies.FindCompanies("baltic", 1, 1, Dravafen.Common.Collections.Orderable<Company>.CreateHandler("Name", Dravafen.Common.Collections.SortDirection.Ascending), true).Set.Single().Name);
        }

        [Fact]
        public void ItemsAreAddedSearchedFlaggedAndMadeSellReady()
        {
            var items = Resolve<IItemService>();
            var volvo = items.AddItem(NewItem("Volvo", 9000)).Entity;
            items.AddItem(NewItem("Saab", 7000));

            // The first argument matches the items' affiliate and the third is the search text.
            // The lower-case search must match the first item's capitalised make and not the
            // second's. The assertion message lists the service's errors when it fails.
            var found = items.GetItems("dealer.test", DocType.Published, "volvo", null, null, null, null, null, 0, 10, null);
            Assert.True(found.Success, string.Join(" ", found.Errors.Select(e => e.Message)));
            Assert.Equal(volvo.Id, found.Set.Single().Id);

            // SetFlag toggles: the first call turns Marked on, and the second call with the same
            // flag turns it off again, leaving None.
            Assert.Equal(ItemFlags.Marked, items.SetFlag(volvo.Id, ItemFlags.Marked).Entity.Flags);
            Assert.Equal(ItemFlags.None, items.SetFlag(volvo.Id, ItemFlags.Marked).Entity.Flags);

            // The setting must be non-zero for the next check to prove anything. SetSellReady
            // copies it into TitleStatusId, and passing false clears TitleStatusId to null.
            var saleReady = Resolve<ItemSettings>().SellReadyTitleStatusId;
            Assert.NotEqual(0, saleReady);
            Assert.Equal(saleReady, items.SetSellReady(volvo.Id).Entity.TitleStatusId);
            Assert.Null(items.SetSellReady(volvo.Id, false).Entity.TitleStatusId);

            // Worked numbers: the two items priced 9000 and 7000 give 16000 for the single
            // published doc type. Both being from 2005 gives one year group counting 2.
            var statistics = items.GetStatisticData("dealer.test", DocType.Published, null, null, null, null);
            Assert.Equal(2, statistics.TotalCount);
            Assert.Equal(16000m, statistics.TotalPriceByDocType.Single().Price);
            Assert.Equal(2, statistics.ItemsByYear.Single().Count);
        }

        [Fact]
        public void ItemListsKeepDocTypeDatesStatusKeywordsAndTheCallersOrder()
        {
            var items = Resolve<IItemService>();
            var audi = NewItem("Audi", 5000);
            // Only this item is dated ten days back, shown in the car list and not rebuildable.
            // The next item is saved with the default affiliate and moved to "lists.test" through
            // UpdateItem. The third is Sold, so no published list below may include it.
            audi.Affiliate = "lists.test"; audi.PurchaseDate = DateTime.Today.AddDays(-10); audi.DisplayInCarList = true; audi.Rebuildable = false;
            items.AddItem(audi);
            var bmw = items.AddItem(NewItem("Bmw", 6000)).Entity;
            bmw.Affiliate = "lists.test";
            items.UpdateItem(bmw);
            var sold = NewItem("Citroen", 4000);
            sold.Affiliate = "lists.test"; sold.DocType = DocType.Sold;
            items.AddItem(sold);
            // Descending by make puts the second item, whose make sorts later, before the first;
            // every list below must keep that order.
            var byMake = Dravafen.Common.Collections.Orderable<Item>.CreateHandler("Make", Dravafen.Common.Collections.SortDirection.Descending);
            // The lambda's last argument becomes the trailing flag of GetItems, and each call
            // returns only the ids, in the order the service gives them.
            Func<string, DateTime?, bool, int[]> list = (search, from, cached) =>
                items.GetItems("lists.test", DocType.Published, search, from, null, null, null, null, 0, 10, byMake, cached).Set.Select(x => x.Id).ToArray();

            Assert.Equal(new[] { bmw.Id, audi.Id }, list(null, null, false));
            // A from-date of today drops the first item, purchased ten days earlier, and keeps the
            // second, purchased today.
            Assert.Equal(new[] { bmw.Id }, list(null, DateTime.Today, false));
            // Neither keyword occurs in any make, model or description here, yet each selects only
            // the first item, so they are matched against something other than that text. The
            // second call also sets the cached flag.
            Assert.Equal(new[] { audi.Id }, list("damaged", null, false));
            Assert.Equal(new[] { audi.Id }, list("published", null, true));
            // The overload with the extra null filters must give the same two ids in the same
            // descending order.
            Assert.Equal(new[] { bmw.Id, audi.Id }, items.GetItems("lists.test", DocType.Published, null, null, null, null, null, null, null, null, null, null, null, null, null, 0, 10, byMake).Set.Select(x => x.Id));
            // Statistics take the same filters: from today counts only the second item, and the
            // first item's make as search text counts only the first.
            Assert.Equal(1, items.GetStatisticData("lists.test", DocType.Published, null, DateTime.Today, null, null).TotalCount);
            Assert.Equal(1, items.GetStatisticData("lists.test", DocType.Published, "audi", null, null, null).TotalCount);
        }

        [Fact]
        public void CartsOfAUserTitleTrackSearchesAndATitleStatusWithoutTracks()
        {
            var items = Resolve<IItemService>();
            var item = items.AddItem(NewItem("Fiat", 1000)).Entity;
            // The first cart row records its creator and the second does not, so looking carts up
            // by that user's id must return only the first token.
            items.AddToCart(new ShoppingCart { ItemId = item.Id, Token = "cart-2", Price = 1000, CreatedBy = item.CreatedBy, CreatedOn = DateTime.Now });
            items.AddToCart(new ShoppingCart { ItemId = item.Id, Token = "cart-3", Price = 1000, CreatedOn = DateTime.Now });
            Assert.Equal("cart-2", items.GetCartItems(item.CreatedBy, CartItemStatus.Pending, null).Single().Token);

            // With no track rows yet, the title status computed for the item is null.
            Assert.Null(items.UpdateItemTitStatus(item.Id).Entity.TitStatus);
            // The two tracks differ only in location, so a lower-case search for each location
            // must find exactly its own row.
            foreach (var location in new[] { "DMV", "Bank" })
            {
                items.AddTitleStatusTrack(new ItemTitleStatusTrack { ItemId = item.Id, Status = "Sent", Location = location, GivenById = item.CreatedBy, CreatedBy = item.CreatedBy, CreatedOn = DateTime.Now });
            }
            Assert.Equal("DMV", items.GetTitleStatusTrackList(item.Id, "dmv", null, 0, 10, true).Set.Single().Location);
            Assert.Equal("Bank", items.GetTitleStatusTrackList(item.Id, "bank", null, 0, 10, true).Set.Single().Location);
        }

        [Fact]
        public void SqlRunsOnTheRepositorysDatabaseAndComesBackAsATable()
        {
            // RunSql runs the raw SELECT on the repository's own database and returns a DataTable;
            // exactly the two role names must come back, sorted.
            var table = Resolve<IRepository<Item>>().Context.Database.RunSql("SELECT Name FROM AspNetRoles ORDER BY Name");
            Assert.Equal(new[] { "Administrators", "Registered" }, table.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]));
        }

        [Fact]
        public void TheLoggerWritesALogRow()
        {
            Resolve<ILoggerService>().InsertLog(LogLevel.Warning, "Photo sync skipped a file");
            // The message must land in the ShortMessage of a stored log row.
            Assert.Contains(Resolve<IRepository<Log>>().Table.ToList(), l => l.ShortMessage == "Photo sync skipped a file");
        }

        [Fact]
        public void ItemAggregatesAreChangedAndKeptOnUpdate()
        {
            var items = Resolve<IItemService>();
            var item = items.AddItem(NewItem("Lada", 2000)).Entity;
            var sunroof = items.AddItemOption(new ItemOption { Name = "Sunroof", Category = "Comfort" }).Entity;
            // Options, expenses, issues and payments are changed on the in-memory item and only
            // saved by the UpdateItem that follows.
            items.ChangeItemOptions(item, new[] { sunroof });
            items.ChangeItemExpenses(item, new[] { new ItemExpense { ExpenseType = "Towing", ExpenseAmount = 80, ExpenseDate = DateTime.Today, CreatedBy = item.CreatedBy, CreatedOn = DateTime.Now } });
            items.ChangeItemIssues(item, new[] { new ItemIssue { IssueName = "Brakes", EstimatedOn = DateTime.Today, CreatedBy = item.CreatedBy, CreatedOn = DateTime.Now } });
            items.UpdateItemPayments(item, new[] { new ItemPayment { PaymentAmount = 500, PaymentDate = DateTime.Today, CreatedBy = item.CreatedBy, CreatedOn = DateTime.Now } });
            items.UpdateItem(item);
            // Ending the scope here drops the context that still tracks the item, so GetItem below
            // must read the four collections back from the database.
            EngineContext.Current.ContainerManager.EndScope();

            var stored = Resolve<IItemService>().GetItem(item.Id).Entity;
            Assert.Equal("Sunroof", stored.Options.Single().Name);
            Assert.Equal(80, stored.ExpenseList.Single().ExpenseAmount);
            Assert.Equal("Brakes", stored.Issues.Single().IssueName);
            Assert.Equal(500, stored.Payments.Single().PaymentAmount);
            // A partial lower-case search must find the option that was added.
            Assert.Equal(sunroof.Id, Resolve<IItemService>().GetItemOptions("sun", null, true).Set.Single().Id);
        }

        [Fact]
        public void CatalogPlateTruckingCartTitleTrackingAndPartSales()
        {
            var items = Resolve<IItemService>();
            var volvo = items.AddMakeIfNotExists("Volvo");
            // Adding a make that already exists returns the stored row rather than a second one,
            // so both calls give the same id.
            Assert.Equal(volvo.Id, items.AddMakeIfNotExists("Volvo").Id);
            var v70 = items.AddManufacturerModel(new ManufacturerModel { Name = "V70", ManufacturerId = volvo.Id }).Entity;
            Assert.Single(items.GetManufacturers("volv", null, true).Set);

            items.AddPlateTrucking(new PlateTrucking { No = "PL-1", MakeId = volvo.Id, ModelId = v70.Id, GivenDate = DateTime.Today, Status = (int)PlateTruckingStatus.GivenToCustomer });
            Assert.Equal(1, items.GetPlateTruckings("PL-1", null, 0, 10, true).TotalCount);
            // The stats count rows per status, and the one row added here must be counted under
            // GivenToCustomer.
            Assert.Contains(items.GetPlateTrackingStats().CountByStatus, c => c.Key == PlateTruckingStatus.GivenToCustomer && c.Value == 1);

            var item = items.AddItem(NewItem("Opel", 3000)).Entity;
            items.AddToCart(new ShoppingCart { ItemId = item.Id, Token = "cart-1", Price = 3000, CreatedOn = DateTime.Now });
            Assert.Single(items.GetCartItems("cart-1", CartItemStatus.Pending, null));
            // Saving an empty set of rows for a token leaves that cart empty whatever status is
            // asked for.
            items.SaveCart("cart-1", new ShoppingCart[0]);
            Assert.Empty(items.GetCartItems("cart-1", null, null));

            items.AddTitleStatusTrack(new ItemTitleStatusTrack { ItemId = item.Id, Status = "Sent", Location = "DMV", GivenById = item.CreatedBy, CreatedBy = item.CreatedBy, CreatedOn = DateTime.Now });
            Assert.Equal("DMV", items.GetTitleStatusTrackList(item.Id, null, null, 0, 10, true).Set.Single().Location);
            items.AddTitleStatusDue(new TitleStatusDue { Name = "Opel title", Vin = item.Vin, DatePurchase = DateTime.Today, DateDue = DateTime.Today.AddDays(30) });
            // The due entry is found by a lower-case search of its name.
            Assert.Equal(1, items.GetTitleStatusDue("opel", null, 0, 10).TotalCount);

            items.AddInventoryPartSale(new InventoryPartSale { ShortName = "Mirror", LotCost = 10, LotSoldPrice = 25 });
            Assert.Equal(1, items.GetInventoryPartSales("mirror", null, 0, 10).TotalCount);
            Assert.NotNull(items.GetInventoryPartSalesStatisticData(null, 0, 10));
        }

        [Fact]
        public void PartnersAreAddedAndPaged()
        {
            var partners = Resolve<IPartnerService>();
            partners.AddPartner(new Partner { Name = "Tow & Co", Ratio = 0.5m });
            // The partner is found by a lower-case part of its name.
            Assert.Equal(1, partners.GetPartnersPaged("tow", 0, 10, null, true).TotalCount);
        }

        /// <summary>
        /// The host's data protection that Startup hands to the container; here it keeps data as it is.
        /// </summary>
        private class PlainProtection : IDataProtectionProvider, IDataProtector
        {
            /// <summary>
            /// Returns itself for every list of purposes, and Protect and Unprotect hand back the
            /// same array, so whatever the identity code protects is kept as plain bytes.
            /// </summary>
            public IDataProtector Create(params string[] purposes) { return this; }
            public byte[] Protect(byte[] userData) { return userData; }
            public byte[] Unprotect(byte[] protectedData) { return protectedData; }
        }

        [Fact]
        public void UsersAreCreatedFoundGivenRolesAndBlackListed()
        {
            // Both arguments of Create are null here.
            var manager = ApplicationUserManager.Create(null, null);
            var user = new ApplicationUser { UserName = "buyer", Email = "buyer@dealer.test", IsActive = true, CreatedOn = DateTime.Now, LastActivityDate = DateTime.Now };
            Assert.True(manager.Create(user, "secret").Succeeded);
            // A second user whose email is already taken is refused, and so is a third whose
            // two-character password fails the manager's password rules.
            Assert.False(manager.Create(new ApplicationUser { UserName = "other", Email = "buyer@dealer.test" }, "secret").Succeeded);
            Assert.False(manager.Create(new ApplicationUser { UserName = "third", Email = "third@dealer.test" }, "X1").Succeeded);

            manager.AddToRole(user.Id, "Registered");
            Assert.True(manager.IsInRole(user.Id, "Registered"));
            Assert.True(manager.CheckPassword(manager.FindByName("buyer").Entity, "secret"));
            Assert.False(manager.CheckPassword(manager.FindByName("buyer").Entity, "wrong"));

            // Blacklisting by email alone must make the user with that email count as blacklisted
            // when checked through the IUser interface.
            manager.AddBlackListedUser(new UserBlackList { Email = "buyer@dealer.test", Active = true });
            Assert.True(manager.IsInBlackList((Dravafen.Common.Security.IUser)user));
        }

        [Fact]
        public void UsersAreFoundByClaimValueAndBannedEntriesAreSearched()
        {
            var manager = ApplicationUserManager.Create(null, null);
            foreach (var region in new[] { "north", "south" })
            {
                var user = new ApplicationUser { UserName = region, Email = region + "@dealer.test", IsActive = true, CreatedOn = DateTime.Now, LastActivityDate = DateTime.Now };
                manager.Create(user, "secret");
                // Each user gets a claim whose value is its region, so FindByClaim must pick the
                // one user whose value matches, not just any user with that claim type.
                manager.AddClaim(user.Id, new System.Security.Claims.Claim("region", region));
            }
            Assert.Equal("south", manager.FindByClaim("region", "south").Entity.UserName);

            manager.AddBlackListedUser(new UserBlackList { Ip = "10.0.0.7", Active = true });
            manager.AddBlackListedUser(new UserBlackList { Email = "spam@dealer.test", Active = true });
            // Of the two entries, only the one by email contains the search text, so exactly that
            // one comes back.
            var banned = manager.GetBannedUsers("spam", 0, 10, null, true);
            Assert.True(banned.Success);
            Assert.Equal("spam@dealer.test", banned.Set.Single().Email);
        }

        /// <summary>
        /// Builds a grant context on an empty OwinContext with a null client id and no scopes, and
        /// blocks until the provider finishes. Callers then read IsValidated, Ticket or Error from
        /// the context itself.
        /// </summary>
        private static OAuthGrantResourceOwnerCredentialsContext Grant(string userName, string password)
        {
            var context = new OAuthGrantResourceOwnerCredentialsContext(new OwinContext(), new OAuthAuthorizationServerOptions(), null, userName, password, new string[0]);
            new AppAuthorizationServerProvider().GrantResourceOwnerCredentials(context).Wait();
            return context;
        }

        [Fact]
        public void TokensAreGrantedForTheRightPasswordOfAnActiveUserOnly()
        {
            var manager = ApplicationUserManager.Create(null, null);
            manager.Create(new ApplicationUser { UserName = "driver", Email = "driver@dealer.test", IsActive = true, CreatedOn = DateTime.Now, LastActivityDate = DateTime.Now }, "wheel");
            manager.Create(new ApplicationUser { UserName = "idle", Email = "idle@dealer.test", IsActive = false, CreatedOn = DateTime.Now, LastActivityDate = DateTime.Now }, "wheel");

            // Only the right password of the active user is granted, with the user name as the
            // identity's name. A wrong password, an unknown user and an inactive user are all
            // refused with the same invalid_grant error.
            var granted = Grant("driver", "wheel");
            Assert.True(granted.IsValidated);
            Assert.Equal("driver", granted.Ticket.Identity.Name);
            Assert.Equal("invalid_grant", Grant("driver", "brake").Error);
            Assert.Equal("invalid_grant", Grant("nobody", "wheel").Error);
            Assert.Equal("invalid_grant", Grant("idle", "wheel").Error);
        }
    }
}
