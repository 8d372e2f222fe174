/*
 * Registers the Entity Framework context with Autofac and flags the database as installed.
 */
using System.Data.Entity;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Dravafen.Automotive.Common.Data;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Data.Entity;
using Dravafen.Web.Frame.Infrastructure;

namespace Dravafen.Automotive.Frame.Infrastructure
{
    //dependency registration

    public class DependencyHelper
    {
        /// <summary>
        /// Register EF dependencies
        /// </summary>
        /// <param name="builder">Container builder</param>
        /// <param name="typeFinder">WebApplication implementation of Type Finder</param>
        public static void RegisterEfDependencies(ContainerBuilder builder, ITypeFinder typeFinder)
        {

            // One ApplicationDbContext per request, resolvable as IDbContext, DbContext or itself,
            // so every consumer within a request receives the same instance.
            builder.Register<ApplicationDbContext>(c => new ApplicationDbContext()).InstancePerRequest().As<IDbContext>().As<DbContext>()
                .AsSelf();

            DatabaseManager.IsInstalled = true;
        }
    }
}
