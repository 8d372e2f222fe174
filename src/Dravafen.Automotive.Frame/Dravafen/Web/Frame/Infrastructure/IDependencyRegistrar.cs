using Autofac;

namespace Dravafen.Web.Frame.Infrastructure
{
    /// <summary>
    /// Registers a part's services with the container; registrars run in the order of Order.
    /// </summary>
    public interface IDependencyRegistrar
    {
        void Register(ContainerBuilder builder, ITypeFinder typeFinder);

        int Order { get; }
    }
}
