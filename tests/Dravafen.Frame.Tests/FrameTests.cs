using System;
using System.Linq;
using Dravafen.Automotive.Common.Data;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Automotive.Frame.Auto;
using Dravafen.Common.Logging;
using Dravafen.Data;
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
        static FrameTests()
        {
            // The database is made anew while App.config can still be read.
            using (var context = new ApplicationDbContext())
            {
                context.Database.Delete();
                context.Database.Initialize(true);
            }
            typeof(ItemService).ToString();
        }

        public void Dispose()
        {
            EngineContext.Current.ContainerManager.EndScope();
        }

        private static T Resolve<T>()
        {
            return EngineContext.Current.Resolve<T>();
        }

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
            var first = companies.FindCompanies("baltic", 0, 10, null, true);
            Assert.True(first.Success);
            Assert.Equal(1, first.TotalCount);

            companies.AddCompany(new Company { Name = "Baltic Trucks", IsSupplier = true });
            Assert.Equal(2, companies.FindCompanies("baltic", 0, 10, null, true).TotalCount);
            Assert.Equal("Baltic Trucks", companies.FindCompanies("baltic", 1, 1, Dravafen.Common.Collections.Orderable<Company>.CreateHandler("Name", Dravafen.Common.Collections.SortDirection.Ascending), true).Set.Single().Name);
        }

        [Fact]
        public void ItemsAreAddedSearchedFlaggedAndMadeSellReady()
        {
            var items = Resolve<IItemService>();
            var volvo = items.AddItem(NewItem("Volvo", 9000)).Entity;
            items.AddItem(NewItem("Saab", 7000));

            var found = items.GetItems("dealer.test", DocType.Published, "volvo", null, null, null, null, null, 0, 10, null, true);
            Assert.True(found.Success, string.Join(" ", found.Errors.Select(e => e.Message)));
            Assert.Equal(volvo.Id, found.Set.Single().Id);

            Assert.Equal(ItemFlags.Marked, items.SetFlag(volvo.Id, ItemFlags.Marked).Entity.Flags);
            Assert.Equal(ItemFlags.None, items.SetFlag(volvo.Id, ItemFlags.Marked).Entity.Flags);

            var saleReady = Resolve<ItemSettings>().SellReadyTitleStatusId;
            Assert.NotEqual(0, saleReady);
            Assert.Equal(saleReady, items.SetSellReady(volvo.Id).Entity.TitleStatusId);
            Assert.Null(items.SetSellReady(volvo.Id, false).Entity.TitleStatusId);

            var statistics = items.GetStatisticData("dealer.test", DocType.Published, null, null, null, null);
            Assert.Equal(2, statistics.TotalCount);
        }

        [Fact]
        public void TheLoggerWritesALogRow()
        {
            Resolve<ILoggerService>().InsertLog(LogLevel.Warning, "Photo sync skipped a file");
            Assert.Contains(Resolve<IRepository<Log>>().Table.ToList(), l => l.ShortMessage == "Photo sync skipped a file");
        }
    }
}
