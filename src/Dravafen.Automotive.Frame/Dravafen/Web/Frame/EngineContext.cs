/*
 * Builds the application's Autofac container once, on the first use of Current, and resolves
 * services through the ContainerManager's request or thread scope. The framework's own services
 * are registered first, then every event consumer and settings class that the type finder finds,
 * then each dependency registrar in ascending Order. A later registration of the same service
 * therefore replaces an earlier one.
 */
using System;
using System.Linq;
using Autofac;
using Dravafen.Common.Caching;
using Dravafen.Common.Configuration;
using Dravafen.Common.Notification;
using Dravafen.Data;
using Dravafen.Web.Frame.Caching;
using Dravafen.Web.Frame.Entity;
using Dravafen.Web.Frame.Infrastructure;

namespace Dravafen.Web.Frame
{
    /// <summary>
    /// The engine of the application: the container built from the framework's own services and
    /// every dependency registrar that the type finder finds, in the order of their Order.
    /// </summary>
    public class EngineContext
    {
        /// <summary>
        /// Null until Initialize completes; a later call to Initialize builds and stores a new
        /// engine.
        /// </summary>
        private static EngineContext _current;

        public static EngineContext Current
        {
            get { return _current ?? Initialize(); }
        }

        public static EngineContext Initialize()
        {
            var typeFinder = new AppDomainTypeFinder();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(typeFinder).As<ITypeFinder>();
            builder.RegisterType<MemoryCacheManager>().Named<ICacheManager>("project_cache_static").As<ICacheManager>().SingleInstance();
            builder.RegisterType<EventPublisher>().As<IEventPublisher>().SingleInstance();
            // Each IRepository<T> resolves to an EfRepository<T> that is shared within one request
            // scope, which ContainerManager also opens outside web requests.
            builder.RegisterGeneric(typeof(EfRepository<>)).As(typeof(IRepository<>)).InstancePerRequest();
            builder.RegisterType<WebWorkContext>().As<IWorkContext>().InstancePerRequest();
            builder.RegisterType<WebHelper>().As<Dravafen.Web.Utility.IWebHelper>().SingleInstance();
            foreach (var consumer in typeFinder.FindClassesOfType(typeof(IConsumer<>)))
            {
                // Consumers are registered under all their interfaces, so EventPublisher's resolve
                // of IEnumerable<IConsumer<T>> finds each one.
                builder.RegisterType(consumer).AsImplementedInterfaces().InstancePerRequest();
            }
            foreach (var settings in typeFinder.FindClassesOfType(typeof(ISettings)))
            {
                // load is declared inside the loop, so each lambda keeps its own generic
                // LoadSetting and invokes it, with the single argument 0, whenever those settings
                // are resolved.
                var load = typeof(ISettingService).GetMethod("LoadSetting").MakeGenericMethod(settings);
                builder.Register(c => load.Invoke(c.Resolve<ISettingService>(), new object[] { 0 })).As(settings).InstancePerRequest();
            }

            // Each registrar needs a parameterless constructor. OrderBy is stable, so registrars
            // with equal Order values keep the type finder's order.
            var registrars = typeFinder.FindClassesOfType(typeof(IDependencyRegistrar))
                .Select(t => (IDependencyRegistrar)Activator.CreateInstance(t))
                .OrderBy(r => r.Order);
            foreach (var registrar in registrars)
            {
                registrar.Register(builder, typeFinder);
            }

            return _current = new EngineContext { ContainerManager = new ContainerManager(builder.Build()) };
        }

        public ContainerManager ContainerManager { get; private set; }

        public T Resolve<T>()
        {
            return ContainerManager.Resolve<T>();
        }

        public T Resolve<T>(string name)
        {
            return ContainerManager.Resolve<T>(name);
        }

        public object Resolve(Type type)
        {
            return ContainerManager.Resolve(type);
        }
    }
}
