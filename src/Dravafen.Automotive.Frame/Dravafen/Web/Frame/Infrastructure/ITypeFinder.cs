using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dravafen.Web.Frame.Infrastructure
{
    /// <summary>
    /// Finds the classes of the application's assemblies.
    /// </summary>
    public interface ITypeFinder
    {
        IList<Assembly> GetAssemblies();

        /// <summary>
        /// The concrete classes that are assignable to the type, or that close it when it is an
        /// open generic type.
        /// </summary>
        IEnumerable<Type> FindClassesOfType(Type assignTypeFrom);
    }
}
