/*
 * Seeds a newly created database in an order that matters. First come two system roles and a title
 * status, saved together so the status gets its id. Next a setting holding that id is saved. Last,
 * Identity's UserManager creates the first administrator on the same context and puts that user in
 * the Administrators role. The class derives from CreateDatabaseIfNotExists, so Entity Framework
 * calls Seed just after it has created the database, never against one that already existed.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using Dravafen.Automotive.Common.Configuration;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Dravafen.Automotive.Common.Data
{
    /// <summary>
    /// Creates the schema on an empty database and seeds what the application needs to start:
    /// the roles Administrators and Registered, the first administrator (appSettings AdminUserName,
    /// AdminEmail and AdminPassword) and the title status that ItemSettings names as sale ready.
    /// </summary>
    public class ApplicationDbInitializer : CreateDatabaseIfNotExists<ApplicationDbContext>
    {
        protected override void Seed(ApplicationDbContext context)
        {
            foreach (var name in new[] { "Administrators", "Registered" })
            {
                context.Roles.Add(new ApplicationRole { Name = name, SystemName = name, Active = true, IsSystemRole = true });
            }

            var saleReady = context.Set<ItemTitleStatus>().Add(new ItemTitleStatus { Name = "Sale Ready" });
            // This first save has to come before the setting is built. With EF's default identity
            // key, saleReady.Id is filled in by the insert, and reading it earlier would store
            // "0". The save also writes the roles that AddToRole looks up further down.
            context.SaveChanges();
            context.Set<Setting>().Add(new Setting("itemsettings.sellreadytitlestatusid", saleReady.Id.ToString()));
            context.SaveChanges();

            var settings = ConfigurationManager.AppSettings;
            // The store wraps the same context, so the user is written to the same database and
            // finds the roles saved above.
            var manager = new UserManager<ApplicationUser, long>(
                new UserStore<ApplicationUser, ApplicationRole, long, ApplicationUserLogin, ApplicationUserRole, ApplicationUserClaim>(context));
            var administrator = new ApplicationUser
            {
                UserName = settings["AdminUserName"],
                Email = settings["AdminEmail"],
                EmailConfirmed = true,
                SystemName = "Administrator",
                IsActive = true,
                IsSystemAccount = true,
                CreatedOn = DateTime.Now,
                LastActivityDate = DateTime.Now
            };
            // Create validates the user and password and stores the user with a hashed password.
            // On success administrator.Id holds the new key that AddToRole uses.
            var created = manager.Create(administrator, settings["AdminPassword"]);
            if (!created.Succeeded)
            {
                // Throwing aborts the seed with Identity's error texts. The roles, title status
                // and setting saved above remain in the database.
                throw new InvalidOperationException("The first administrator was not created: " + string.Join(" ", created.Errors));
            }
            // AddToRole finds the role by its name, so it depends on the Administrators role
            // written by the first SaveChanges.
            manager.AddToRole(administrator.Id, "Administrators");
        }
    }
}
