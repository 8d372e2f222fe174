using System.Collections.Generic;
using System.Linq;
using Dravafen.Common.Caching;

namespace Dravafen.Web.Frame.Caching
{
    /// <summary>
    /// Reads a query once and keeps its result in the static cache under the key.
    /// </summary>
    public static class CacheExtensions
    {
        private static ICacheManager Cache
        {
            get { return EngineContext.Current.Resolve<ICacheManager>("project_cache_static"); }
        }

        public static IEnumerable<T> Cached<T>(this IEnumerable<T> query, string key)
        {
            return Cache.Get(key, () => query.ToList());
        }

        public static T CachedOne<T>(this IEnumerable<T> query, string key)
        {
            return Cache.Get(key, () => query.FirstOrDefault());
        }
    }
}
