/*
 * Checks the data model and its mapping rules from two sides. The first test wipes and rebuilds
 * the configured database. It checks the seeded roles, the admin account and the title-status
 * setting, then saves an item with one row in each child collection and reads it back in a fresh
 * context. The other tests run in memory: they map the item graph from ItemWithAggregates to
 * ItemModel under different retrieval options, copy model edits back with ApplyValues, round-trip
 * enums through DataContractSerializer, and check the cart and plate trucking conversions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Dravafen.Automotive.Common.Caching;
using Dravafen.Automotive.Common.Configuration;
using Dravafen.Automotive.Common.Data;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Domain.Finance;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.ViewModels;
using Dravafen.Automotive.Common.ViewModels.Auto;
using Dravafen.Automotive.Common.ViewModels.Common;
using Microsoft.AspNet.Identity;
using Xunit;

namespace Dravafen.Tests
{
    /// <summary>
    /// The schema on MariaDB (through MySql.Data.Entity, App.config) and the mapping rules of Dravafen.Automotive.Common.
    /// </summary>
    public class DomainTests
    {
        /// <summary>
        /// Builds a published item with fixed values that later asserts rely on, notably
        /// PurchaseCost 3000 and the single affiliate dealer.test; the seller is a new Company, so
        /// adding the item to a context inserts the seller with it.
        /// </summary>
        private static Item NewItem(long userId, Company seller)
        {
            return new Item
            {
                DocType = DocType.Published, Make = "Volvo", Model = "V70", Year = 2004, Vin = "YV1SW61R041234567",
                PurchaseDate = DateTime.Now.AddDays(-10), PurchaseCost = 3000, RetailCost = 4500,
                PurchasedFrom = seller, CreatedBy = userId, CreatedOn = DateTime.Now, Affiliate = "dealer.test"
            };
        }

        [Fact]
        public void EmptyDatabaseGetsTheSchemaAndSeedAndItemsKeepTheirAggregates()
        {
            using (var context = new ApplicationDbContext())
            {
                // Dropping the database first makes Initialize(true) run the initializer against
                // an empty store, so schema and seed are created fresh and the Single() checks
                // below hold on every run.
                context.Database.Delete();
                context.Database.Initialize(true);

                // Sorting the names makes the comparison independent of the order in which the
                // rows come back.
                Assert.Equal(new[] { "Administrators", "Registered" }, context.Roles.Select(r => r.SystemName).OrderBy(n => n).ToArray());
                // Single() asserts that the seed creates exactly one user; Include loads its role
                // links for the role check below.
                var admin = context.Users.Include(u => u.Roles).Single();
                Assert.Equal("admin", admin.UserName);
                Assert.Equal(PasswordVerificationResult.Success, new PasswordHasher().VerifyHashedPassword(admin.PasswordHash, "Admin-123"));
                var administrators = context.Roles.Single(r => r.Name == "Administrators").Id;
                Assert.Equal(administrators, admin.Roles.Single().RoleId);
                // The setting stores a title status key as text, so it is parsed before Find; the
                // status it points at must be the seeded one named Sale Ready.
                var saleReady = context.Set<Setting>().Single(s => s.Name == "itemsettings.sellreadytitlestatusid").Value;
                Assert.Equal("Sale Ready", context.Set<ItemTitleStatus>().Find(int.Parse(saleReady)).Name);

                // Child rows are attached only through the item's collections; adding the item
                // puts the whole graph, seller included, into the context, so one SaveChanges
                // writes all of them.
                var item = NewItem(admin.Id, new Company { Name = "Auction Ltd", IsSupplier = true });
                item.MediaList.Add(new Media { MediaId = Guid.NewGuid(), MediaName = "front.jpg", MediaPath = "/pic/front.jpg", MediaSize = "lg", CreatedOn = DateTime.Now });
                item.Options.Add(new ItemOption { Name = "Sunroof", Value = "yes", Category = "Comfort" });
                item.ExpenseList.Add(new ItemExpense { ExpenseType = "Towing", ExpenseAmount = 120, ExpenseDate = DateTime.Today, CreatedBy = admin.Id, CreatedOn = DateTime.Now });
                item.Issues.Add(new ItemIssue { IssueName = "Brakes", RepairCost = 300, EstimatedOn = DateTime.Today, CreatedBy = admin.Id, CreatedOn = DateTime.Now });
                item.Payments.Add(new ItemPayment { PaymentAmount = 1000, PaymentDate = DateTime.Today, PaymentMethodId = 1, PaymentTypeId = 1, CreatedBy = admin.Id, CreatedOn = DateTime.Now });
                context.Set<Item>().Add(item);
                context.SaveChanges();
            }

            // A second context makes the reads below come from the database rather than from
            // entities still tracked by the first one.
            using (var context = new ApplicationDbContext())
            {
                // Every navigation is included explicitly, so the assertions show that each child
                // row and reference was stored and joined back to the item.
                var item = context.Set<Item>().Include(x => x.MediaList).Include(x => x.Options).Include(x => x.ExpenseList)
                    .Include(x => x.Issues).Include(x => x.Payments).Include(x => x.PurchasedFrom).Include(x => x.CreatedByUser).Single();
                Assert.Equal("Auction Ltd", item.PurchasedFrom.Name);
                Assert.Equal("admin", item.CreatedByUser.UserName);
                Assert.Equal("front.jpg", item.MediaList.Single().MediaName);
                Assert.Equal("Sunroof", item.Options.Single().Name);
                Assert.Equal(120, item.ExpenseList.Single().ExpenseAmount);
                Assert.Equal("Brakes", item.Issues.Single().IssueName);
                Assert.Equal(1000, item.Payments.Single().PaymentAmount);
            }
        }

        /// <summary>
        /// Builds an unsaved item with an id and one child in each collection for the mapping
        /// tests. The media rows are added out of order, so the mapping must pick the large image
        /// with the lowest MediaOrder (/lg1.jpg) and the only small one (/sm.jpg). Expenses 120 on
        /// top of PurchaseCost 3000 gives the expected 3120 including expenses.
        /// </summary>
        private static Item ItemWithAggregates()
        {
            var item = NewItem(1, new Company { Name = "Auction Ltd" });
            item.Id = 7;
            item.DamageType = 3;
            item.Expenses = 120;
            item.MediaList.Add(new Media { MediaPath = "/sm.jpg", MediaSize = "sm", MediaOrder = 2 });
            item.MediaList.Add(new Media { MediaPath = "/lg2.jpg", MediaSize = "lg", MediaOrder = 2 });
            item.MediaList.Add(new Media { MediaPath = "/lg1.jpg", MediaSize = "lg", MediaOrder = 1 });
            item.Options.Add(new ItemOption { Name = "Sunroof" });
            item.ExpenseList.Add(new ItemExpense { ExpenseAmount = 120 });
            item.Issues.Add(new ItemIssue { IssueName = "Brakes" });
            item.Payments.Add(new ItemPayment { PaymentAmount = 1000, PaymentTypeId = 1, PaymentMethodId = 1 });
            // With default ItemSettings, the test expects a title status named Sale Ready to make
            // the model sell ready.
            item.TitleStatus = new ItemTitleStatus { Name = "Sale Ready" };
            item.CreatedByUser = new ApplicationUser { UserName = "admin" };
            item.LastEditByUser = new ApplicationUser { UserName = "clerk" };
            return item;
        }

        [Fact]
        public void RetrievalOptionsChooseWhatTheItemModelCarries()
        {
            // ToModel without options is expected to carry everything, including costs, user names
            // and the internal lists.
            var settings = new ItemSettings();
            var all = ItemWithAggregates().ToModel(settings);
            Assert.Equal(3000, all.PurchaseCost);
            Assert.Equal(3120, all.PurchaseCostIncExpenses);
            Assert.Equal("admin", all.CreatedByUser);
            Assert.Equal("clerk", all.LastEditByUser);
            Assert.Equal("/lg1.jpg", all.ImageLg);
            Assert.Equal("/sm.jpg", all.ImageSm);
            Assert.Single(all.Options);
            Assert.Single(all.ExpenseList);
            Assert.Single(all.Issues);
            Assert.Single(all.Payments);
            Assert.True(all.IsSellReady);
            Assert.Equal("Auction Ltd", all.PurchasedFrom);
            // The stored single affiliate string becomes a one-element array.
            Assert.Equal(new[] { "dealer.test" }, all.Affiliate);
            // DamageType 3 is used as an index into ItemModel.Damages to give the condition text.
            Assert.Equal(ItemModel.Damages[3], all.CarCondition);

            // Minimal leaves the collections and the cost fields null rather than empty.
            var minimal = ItemWithAggregates().ToModel(settings, ItemRetrievalOptions.Minimal);
            Assert.Null(minimal.MediaList);
            Assert.Null(minimal.Options);
            Assert.Null(minimal.ExpenseList);
            Assert.Null(minimal.Payments);
            Assert.Null(minimal.PurchaseCost);
            Assert.Null(minimal.PurchaseCostIncExpenses);

            // Default carries all three media rows and the options, but not the expenses or the
            // issues.
            var forTheSite = ItemWithAggregates().ToModel(settings, ItemRetrievalOptions.Default);
            Assert.Equal(3, forTheSite.MediaList.Count());
            Assert.Single(forTheSite.Options);
            Assert.Null(forTheSite.ExpenseList);
            Assert.Null(forTheSite.Issues);
        }

        [Fact]
        public void EnumsPassTheDataContractSerializerAndPartnerKeysShareTheirPattern()
        {
            // The flags value combines two members, so the round trip must keep both bits.
            foreach (var value in new object[] { PaymentMethod.Cash, ItemFlags.Marked | ItemFlags.Colored })
            {
                var serializer = new DataContractSerializer(value.GetType());
                // The stream is rewound before reading; otherwise ReadObject would start at its
                // end.
                var stream = new MemoryStream();
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                Assert.Equal(value, serializer.ReadObject(stream));
            }

            // Both partner keys must begin with PartnersPattern, so that prefix matches lookups by
            // id and by name alike.
            Assert.StartsWith(CacheKeys.PartnersPattern, CacheKeys.PartnersById);
            Assert.StartsWith(CacheKeys.PartnersPattern, CacheKeys.PartnersByName);
        }

        [Fact]
        public void ApplyValuesCopiesTheModelOntoTheStoredItem()
        {
            var stored = ItemWithAggregates();
            var model = stored.ToModel(new ItemSettings());
            model.Make = "Saab";
            model.Affiliate = new[] { "a.test", "b.test" };
            model.DamageType = 6;
            // ApplyValues joins the Affiliate array with commas and derives IsDamaged from
            // DamageType: 6 gives false here and 3 gives true below. Options still holds one
            // entry, so applying does not duplicate child rows.
            model.ApplyValues(stored);
            Assert.Equal("Saab", stored.Make);
            Assert.Equal("a.test,b.test", stored.Affiliate);
            Assert.False(stored.IsDamaged);
            Assert.Single(stored.Options);

            model.DamageType = 3;
            // ApplyValues returns the item it changed, which allows the chained check.
            Assert.True(model.ApplyValues(stored).IsDamaged);
            model.Affiliate = null;
            // A null Affiliate array is expected to become an empty string, not null, on a new
            // entity.
            Assert.Equal("", model.ToEntity().Affiliate);
        }

        [Fact]
        public void CartAndPlateTruckingMappings()
        {
            // The cart model takes ImageUrl from the linked Item and shows the status as the
            // enum's name; the token survives the trip back to an entity.
            var cart = new ShoppingCart { ItemId = 7, Token = "t1", Price = 4500, Status = CartItemStatus.Pending, Item = new Item { ImageUrl = "/lg1.jpg", Description = "Volvo V70" } };
            var cartModel = cart.ToModel();
            Assert.Equal("/lg1.jpg", cartModel.ImageUrl);
            Assert.Equal(CartItemStatus.Pending.ToString(), cartModel.StatusText);
            Assert.Equal("t1", cartModel.ToEntity().Token);

            // DaysLate counts from ExpectedDate to ReturnDate: today minus 5 to today minus 2
            // gives 3.
            var late = new PlateTruckingModel { ExpectedDate = DateTime.Today.AddDays(-5), ReturnDate = DateTime.Today.AddDays(-2) }.ToEntity();
            Assert.Equal(3, late.DaysLate);
            // A return before the expected date gives 0, not a negative count.
            var early = new PlateTruckingModel { ExpectedDate = DateTime.Today, ReturnDate = DateTime.Today.AddDays(-2) }.ToEntity();
            Assert.Equal(0, early.DaysLate);
            // With no ReturnDate the count runs to today, so an expected date four days ago gives
            // 4.
            var out4 = new PlateTruckingModel { ExpectedDate = DateTime.Today.AddDays(-4) }.ToEntity();
            Assert.Equal(4, out4.DaysLate);
        }
    }
}
