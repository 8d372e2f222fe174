/*
 * Keeps values in one in-process MemoryCache until they are removed; EngineContext registers it as
 * the single instance named project_cache_static. Get fills a missing key from acquire, and
 * removal works by key prefix.
 */
using System;
using System.Linq;
using System.Runtime.Caching;
using Dravafen.Common.Caching;

namespace Dravafen.Web.Frame.Caching
{
    /// <summary>
    /// Keeps values in the process's memory until they are removed.
    /// </summary>
    public class MemoryCacheManager : ICacheManager
    {
        private readonly MemoryCache _cache = new MemoryCache("project_cache_static");

        public T Get<T>(string key, Func<T> acquire)
        {
            var value = _cache.Get(key);
            // A null read counts as a miss, and a null result is never stored, so acquire runs
            // again on each such call.
            if (value != null)
            {
                return (T)value;
            }
            var acquired = acquire();
            if (acquired != null)
            {
                _cache.Set(key, acquired, ObjectCache.InfiniteAbsoluteExpiration);
            }
            return acquired;
        }

        public void RemoveByPattern(string pattern)
        {
            // Keys are copied to a list before removal, so the cache is not changed while it is
            // being enumerated; the prefix match ignores case.
            foreach (var key in _cache.Select(x => x.Key).Where(k => k.StartsWith(pattern, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                _cache.Remove(key);
            }
        }

        public void Clear()
        {
            // The empty prefix matches every key.
            RemoveByPattern("");
        }
    }
}
