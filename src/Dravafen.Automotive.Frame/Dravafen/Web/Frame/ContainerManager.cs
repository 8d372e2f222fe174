using System;
using System.Web;
using Autofac;
using Autofac.Core.Lifetime;

namespace Dravafen.Web.Frame
{
    /// <summary>
    /// Holds the container and resolves from the lifetime scope of the current web request, or,
    /// outside a request, from one scope of the current thread, so that services registered per
    /// request resolve in both.
    /// </summary>
    public class ContainerManager
    {
        private const string ScopeKey = "dravafen.request-scope";

        [ThreadStatic]
        private static ILifetimeScope _threadScope;

        public ContainerManager(IContainer container)
        {
            Container = container;
        }

        public IContainer Container { get; private set; }

        public ILifetimeScope Scope()
        {
            var context = HttpContext.Current;
            if (context == null)
            {
                return _threadScope ?? (_threadScope = NewScope());
            }

            var scope = context.Items[ScopeKey] as ILifetimeScope;
            if (scope == null)
            {
                context.Items[ScopeKey] = scope = NewScope();
            }
            return scope;
        }

        /// <summary>
        /// Disposes the scope of the current request or thread and the services it made.
        /// </summary>
        public void EndScope()
        {
            var context = HttpContext.Current;
            var scope = context != null ? context.Items[ScopeKey] as ILifetimeScope : _threadScope;
            if (scope != null)
            {
                scope.Dispose();
            }
            if (context != null)
            {
                context.Items.Remove(ScopeKey);
            }
            else
            {
                _threadScope = null;
            }
        }

        private ILifetimeScope NewScope()
        {
            return Container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag);
        }

        public T Resolve<T>(string name = null)
        {
            return string.IsNullOrEmpty(name) ? Scope().Resolve<T>() : Scope().ResolveNamed<T>(name);
        }

        public object Resolve(Type type)
        {
            return Scope().Resolve(type);
        }

        public void AddComponentInstance(Type service, object instance)
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(instance).As(service);
            builder.Update(Container);
        }
    }
}
