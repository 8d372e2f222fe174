using System;

namespace Dravafen.Common.Caching
{
    /// <summary>
    /// A cache of values by key.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// The cached value of the key, or the value that acquire gives, which is then cached.
        /// </summary>
        T Get<T>(string key, Func<T> acquire);

        /// <summary>
        /// Removes every value whose key starts with the pattern.
        /// </summary>
        void RemoveByPattern(string pattern);

        void Clear();
    }
}
