/*
 * Implements the repository contract over an in-memory list; the context is only passed to the
 * base class. Entities are matched through their Equals method. Predicates are compiled and run as
 * LINQ to Objects, so the Table and Fetch queries read the list as it stands when they are
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Utility;
using Dravafen.Data.Entity;

namespace Dravafen.Data {
    public class ListRepository<T> : Repository<T> where T : Model {
        private readonly IList<T> _innerList = new List<T>();

        public ListRepository(IDbContext context) : base(context) {
        }

        #region Overrides of Repository<T>

        /// <summary>
        /// Gets an IQueryable&lt;T&gt; that represents the elements ins the repository.
        /// </summary>
        /// <remarks>
        /// Used for complex queries if you want to define filtering, sorting or paging yourself.
        /// </remarks>
        public override IQueryable<T> Table {
            get { return _innerList.AsQueryable(); }
        }

        public override bool Insert(T entity) {
            _innerList.Add(entity);
            return true;
        }

        public override bool Update(T entity) {
            // The first stored entity equal to the argument receives the argument's values through
            // CopyValuesTo. The stored instance itself stays in the list.
            // An entity with no equal stored one updates nothing and reports false.
            var old = _innerList.FirstOrDefault(entity.Equals);
            if (old == null) return false;
            entity.CopyValuesTo(old);
            return true;
        }

        public override bool Delete(T entity) {
            var old = _innerList.FirstOrDefault(entity.Equals);
            // Remove returns false when no equal entity was found, and that becomes the result.
            return _innerList.Remove(old);            
        }

        public override T Get(int id) {
            return null;  
        }

        public override T Get(Expression<Func<T, bool>> predicate) {
            // The expression is compiled into a delegate on each call and run over the list. The
            // result is the first match or null.
            return _innerList.FirstOrDefault(predicate.Compile());            
        }

        public override int Count(Expression<Func<T, bool>> predicate) {
            // Counts the list items for which the compiled predicate returns true.
            return _innerList.Count(predicate.Compile());
        }

        public override IQueryable<T> Fetch(Expression<Func<T, bool>> predicate) {
            return _innerList.Where(predicate.Compile()).AsQueryable();
        }

        public override IQueryable<T> Fetch(Expression<Func<T, bool>> predicate, Action<Orderable<T>> order) {
            return _innerList.Where(predicate.Compile()).Ordered(order);
        }

        public override IQueryable<T> Fetch(Expression<Func<T, bool>> predicate, Action<Orderable<T>> order, int skip,
                                            int count) {
            return _innerList.Where(predicate.Compile()).Ordered(order).Skip(skip).Take(count);
        }

        #endregion
    }
}
