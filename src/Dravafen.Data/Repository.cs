/*
 * Defines the base for repositories of one entity type. Subclasses supply insert, update, delete,
 * lookup, counting and filtered fetches. The base makes every repository enumerable by walking its
 * Table query. The data context is stored at construction, and only subclasses can replace it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Data.Entity;
using Model = Dravafen.Common.Domain.Model;
using System.Data.Entity;

namespace Dravafen.Data {
    public abstract class Repository<T> : IRepository<T>, IEnumerable<T> where T : Model {
        protected Repository(IDbContext context) {
            Context = context;
        }

        /// <summary>
        /// The protected setter lets subclasses swap the context after construction.
        /// </summary>
        public IDbContext Context { get; protected set; }

        public abstract bool Insert(T entity);

        public abstract bool Update(T entity);

        public abstract bool Delete(T entity);

        public abstract T Get(int id);

        public abstract T Get(Expression<Func<T, bool>> predicate);

        public abstract IQueryable<T> Table { get; }
        public abstract int Count(Expression<Func<T, bool>> predicate);
        public abstract IQueryable<T> Fetch(Expression<Func<T, bool>> predicate);
        public abstract IQueryable<T> Fetch(Expression<Func<T, bool>> predicate, Action<Dravafen.Common.Collections.Orderable<T>> order);
        public abstract IQueryable<T> Fetch(Expression<Func<T, bool>> predicate, Action<Dravafen.Common.Collections.Orderable<T>> order, int skip, int count);

        #region Implementation of IEnumerable<T>

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
        /// </returns>
        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            // Each enumeration asks Table for a fresh enumerator, so a new foreach sees the
            // current contents.
            return Table.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator() {
            // This non-generic method is public, so a foreach over a Repository<T> variable binds
            // here. Items come out typed as object unless the loop names the element type.
            return Table.GetEnumerator();
        }

        #endregion
    }
}
