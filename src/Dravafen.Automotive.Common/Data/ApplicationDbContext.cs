using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Automotive.Common.Configuration;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.Localization;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Data.Entity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Common.Data
{
    /// <summary>
    /// The application's database: the Identity users and roles, the entities that the mapping
    /// classes of this assembly configure and those that services reach through repositories.
    /// The connection string is the one named "DefaultConnection".
    /// </summary>
    public class ApplicationDbContext : IdentityDbContext<ApplicationUser, ApplicationRole, long, ApplicationUserLogin, ApplicationUserRole, ApplicationUserClaim>, IDbContext
    {
        static ApplicationDbContext()
        {
            Database.SetInitializer(new ApplicationDbInitializer());
        }

        public ApplicationDbContext() : base("DefaultConnection")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Configurations.AddFromAssembly(typeof(ApplicationDbContext).Assembly);
            modelBuilder.Entity<Setting>();
            modelBuilder.Entity<Company>();
            modelBuilder.Entity<Partner>();
            modelBuilder.Entity<Media>();
            modelBuilder.Entity<ExpenseType>();
            modelBuilder.Entity<InventoryPartSale>();
            modelBuilder.Entity<UserBlackList>();
            modelBuilder.Entity<Language>();
            modelBuilder.Entity<Log>();
            modelBuilder.Entity<ActivityLog>();
            modelBuilder.Entity<ActivityLogType>();
            modelBuilder.Entity<PermissionRecord>().HasMany(p => p.ApplicationRoles).WithMany()
                .Map(m => m.ToTable("PermissionRecordRoleMapping").MapLeftKey("PermissionRecordId").MapRightKey("RoleId"));
        }

        /// <summary>
        /// Saves the changes. The item services replace an item's expenses, issues and payments by
        /// taking the old rows off its lists (ItemService.ChangeItemExpenses and the like); a row
        /// taken off its item is deleted, as its item is required.
        /// </summary>
        public override int SaveChanges()
        {
            ChangeTracker.DetectChanges();
            DeleteTakenOff<ItemExpense>(x => x.Line);
            DeleteTakenOff<ItemIssue>(x => x.Item);
            DeleteTakenOff<ItemPayment>(x => x.Item);
            return base.SaveChanges();
        }

        /// <summary>
        /// Entities kept in the static cache (CacheExtensions.Cached) outlive the request's context:
        /// once it is disposed they load no more related records, and keep what was loaded.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Configuration.LazyLoadingEnabled = false;
            base.Dispose(disposing);
        }

        private void DeleteTakenOff<T>(Expression<Func<T, Item>> item) where T : class
        {
            foreach (var entry in ChangeTracker.Entries<T>().Where(x => x.State != EntityState.Added && x.State != EntityState.Deleted && x.Reference(item).CurrentValue == null).ToList())
            {
                entry.State = EntityState.Deleted;
            }
        }
    }
}
