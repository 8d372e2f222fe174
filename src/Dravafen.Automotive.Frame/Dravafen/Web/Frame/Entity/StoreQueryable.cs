/*
 * Wraps an Entity Framework query so that, just before it runs, static three-argument string
 * Contains calls are replaced by the instance string.Contains that the store can translate. The
 * wrapping provider keeps the wrapper around every operator composed on it. The rewrite happens
 * only at enumeration or at Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Dravafen.Web.Frame.Entity
{
    /// <summary>
    /// A repository's query that the store can run: before Entity Framework translates it, the
    /// string search Contains(value, StringComparison), which Entity Framework does not know,
    /// becomes the plain Contains(value), compared by the database's case-insensitive collation.
    /// Include is handed on, so related entities still load.
    /// </summary>
    public class StoreQueryable<T> : IOrderedQueryable<T>
    {
        private readonly IQueryable<T> _inner;

        public StoreQueryable(IQueryable<T> inner)
        {
            _inner = inner;
        }

        public Expression Expression
        {
            get { return _inner.Expression; }
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public IQueryProvider Provider
        {
            // A new wrapper is made on each access, so operators composed through it return a
            // StoreQueryable again.
            get { return new StoreQueryProvider(_inner.Provider); }
        }

        /// <summary>
        /// Entity Framework's Include extension calls a public Include(string) on a source that is
        /// not its own query type, so this keeps the include on the inner query.
        /// </summary>
        public IQueryable<T> Include(string path)
        {
            return new StoreQueryable<T>(_inner.Include(path));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _inner.Provider.CreateQuery<T>(StoreQueryProvider.Rewrite(_inner.Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class StoreQueryProvider : IQueryProvider
    {
        private static readonly MethodInfo PlainContains = typeof(string).GetMethod("Contains", new[] { typeof(string) });
        private readonly IQueryProvider _inner;

        public StoreQueryProvider(IQueryProvider inner)
        {
            _inner = inner;
        }

        public IQueryable CreateQuery(Expression expression)
        {
            // The element type is the first generic argument of the expression's type, so
            // IQueryable<Item> gives Item.
            return (IQueryable)Activator.CreateInstance(typeof(StoreQueryable<>).MakeGenericType(expression.Type.GetGenericArguments()[0]),
                _inner.CreateQuery(expression));
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new StoreQueryable<TElement>(_inner.CreateQuery<TElement>(expression));
        }

        public object Execute(Expression expression)
        {
            // Execute serves single results such as FirstOrDefault or Count, so these are
            // rewritten too.
            return _inner.Execute(Rewrite(expression));
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return _inner.Execute<TResult>(Rewrite(expression));
        }

        public static Expression Rewrite(Expression expression)
        {
            return new ContainsRewriter().Visit(expression);
        }

        private class ContainsRewriter : ExpressionVisitor
        {
            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.Name == "Contains" && node.Method.IsStatic && node.Arguments.Count == 3
                    && node.Arguments[0].Type == typeof(string) && node.Arguments[2].Type == typeof(StringComparison))
                {
                    // x.Vin.Contains(s, StringComparison.OrdinalIgnoreCase) becomes
                    // x.Vin.Contains(s). The comparison argument is dropped, and both operands are
                    // visited so that nested calls are rewritten too.
                    return Expression.Call(Visit(node.Arguments[0]), PlainContains, Visit(node.Arguments[1]));
                }
                return base.VisitMethodCall(node);
            }
        }
    }
}
