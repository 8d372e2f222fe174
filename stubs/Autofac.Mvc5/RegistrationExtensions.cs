/*
 * Stand-in for Autofac.Mvc5 (Autofac.Integration.Mvc), which no package registry serves: the one
 * member the project calls, RegisterControllers, registers every MVC controller type of the
 * given assemblies by its own type, a new instance for each dependency.
 */
using System.Reflection;
using System.Web.Mvc;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Autofac.Integration.Mvc
{
    public static class RegistrationExtensions
    {
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterControllers(
            this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller"))
                .InstancePerDependency();
        }
    }
}
