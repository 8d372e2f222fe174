using System;
using System.Resources;
using Dravafen.Common.Utility;

namespace Dravafen.Data.Resources
{
    /// <summary>
    /// Resource set that reads its data from a database.
    /// </summary>
    public class DatabaseResourceSet : ResourceSet
    {      
        public DatabaseResourceSet(DatabaseResourceReader reader) 
            : base(reader)
        { }
     
        /// <summary>
        /// Returns the <see cref="Type"/> that represents the default <see cref="IResourceReader"/> class.
        /// </summary>
        /// <returns>The <see cref="Type"/> of the resource reader class.</returns>
        public override Type GetDefaultReader()
        {
            return typeof(DatabaseResourceReader);
        }
    }
}
