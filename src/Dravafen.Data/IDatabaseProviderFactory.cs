/*
 * Contract that gives database providers, either one by its name or all of them.
 */
namespace Dravafen.Data
{
    using System.Collections.Generic;

    public interface IDatabaseProviderFactory
    {
        IDatabaseProvider GetProvider(string providerName);
        IEnumerable<IDatabaseProvider> GetProviders();
    }
}
