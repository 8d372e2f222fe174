using System;
using System.Linq;
using System.Linq.Expressions;

namespace Dravafen.Common.Collections
{
    /// <summary>
    /// Collects the ordering that a caller applies to a query of <typeparamref name="T"/>: the
    /// first order given sorts the query, each further one breaks its ties.
    /// </summary>
    public class Orderable<T>
    {
        private IQueryable<T> _queryable;
        private bool _ordered;

        public Orderable(IQueryable<T> queryable)
        {
            _queryable = queryable;
        }

        public IQueryable<T> Queryable
        {
            get { return _queryable; }
        }

        /// <summary>
        /// An ordering by the property of the given name.
        /// </summary>
        public static Action<Orderable<T>> CreateHandler(string propertyName, SortDirection direction)
        {
            return orderable => orderable.By(propertyName, direction);
        }

        private void By(string propertyName, SortDirection direction)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            var property = Expression.Property(parameter, propertyName);
            var method = (_ordered ? "ThenBy" : "OrderBy") + (direction == SortDirection.Descending ? "Descending" : "");
            var call = Expression.Call(typeof(System.Linq.Queryable), method, new[] { typeof(T), property.Type },
                _queryable.Expression, Expression.Quote(Expression.Lambda(property, parameter)));
            _queryable = _queryable.Provider.CreateQuery<T>(call);
            _ordered = true;
        }
    }
}
