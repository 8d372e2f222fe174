using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Compilation;
using System.Web.Hosting;

namespace Dravafen.Web.Frame.Infrastructure
{
    /// <summary>
    /// Finds classes in the assemblies of the application: those that ASP.NET references when
    /// the application is hosted, else those loaded into the application domain.
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        public IList<Assembly> GetAssemblies()
        {
            var assemblies = HostingEnvironment.IsHosted
                ? BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                : AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.Where(a => !a.IsDynamic).ToList();
        }

        public IEnumerable<Type> FindClassesOfType(Type assignTypeFrom)
        {
            foreach (var assembly in GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    types = exception.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types.Where(t => IsClassOf(t, assignTypeFrom)))
                {
                    yield return type;
                }
            }
        }

        /// <summary>
        /// Whether the type is a concrete class of the given type; a type that cannot be loaded
        /// on this runtime is not.
        /// </summary>
        private static bool IsClassOf(Type type, Type assignTypeFrom)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition
                    && (assignTypeFrom.IsAssignableFrom(type) || (assignTypeFrom.IsGenericTypeDefinition && type.GetInterfaces()
                        .Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == assignTypeFrom)));
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
