using System;

namespace Dravafen.Configuration
{
    /// <summary>
    /// A resource manager whose strings are read from a database.
    /// </summary>
    public interface IDatabaseResourceManager : IDisposable
    {
    }
}
