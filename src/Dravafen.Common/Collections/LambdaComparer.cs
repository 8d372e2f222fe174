using System;
using System.Collections.Generic;

namespace Dravafen.Common.Collections
{
    /// <summary>
    /// Compares two values with the given function. Every value has the same hash code, so that
    /// the function alone decides equality.
    /// </summary>
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _comparer;

        public LambdaComparer(Func<T, T, bool> comparer)
        {
            _comparer = comparer;
        }

        public bool Equals(T x, T y)
        {
            return _comparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
