using System;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Data.Entity;

namespace Dravafen.Data
{
    /// <summary>
    /// Stores and queries the entities of one type.
    /// </summary>
    public interface IRepository<T> where T : class
    {
        IDbContext Context { get; }
        IQueryable<T> Table { get; }
        bool Insert(T entity);
        bool Update(T entity);
        bool Delete(T entity);
        T Get(int id);
        T Get(Expression<Func<T, bool>> predicate);
    }
}
