/*
 * Gives repository access to one entity type through the request's Entity Framework context, which
 * must be a DbContext. Each write calls SaveChanges at once, and Table wraps its queries in
 * StoreQueryable.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Data;
using Dravafen.Data.Entity;

namespace Dravafen.Web.Frame.Entity
{
    /// <summary>
    /// The entities of one type in the request's Entity Framework context; each change is saved
    /// at once.
    /// </summary>
    public class EfRepository<T> : IRepository<T> where T : class
    {
        private readonly DbContext _context;

        public EfRepository(IDbContext context)
        {
            Context = context;
            // This cast throws InvalidCastException at construction when the IDbContext is not a
            // DbContext.
            _context = (DbContext)context;
        }

        public IDbContext Context { get; private set; }

        public IQueryable<T> Table
        {
            get { return new StoreQueryable<T>(_context.Set<T>()); }
        }

        public T Get(int id)
        {
            // Find looks among tracked entities first, queries only on a miss, and gives null for
            // an unknown key.
            return _context.Set<T>().Find(id);
        }

        public T Get(Expression<Func<T, bool>> predicate)
        {
            return _context.Set<T>().FirstOrDefault(predicate);
        }

        public bool Insert(T entity)
        {
            _context.Set<T>().Add(entity);
            // True when SaveChanges wrote at least one row.
            return _context.SaveChanges() > 0;
        }

        public bool Update(T entity)
        {
            // A detached entity is attached and marked Modified, so every column is written; a
            // tracked entity keeps its state, so only its detected changes are saved.
            if (_context.Entry(entity).State == EntityState.Detached)
            {
                _context.Set<T>().Attach(entity);
                _context.Entry(entity).State = EntityState.Modified;
            }
            _context.SaveChanges();
            return true;
        }

        public bool Delete(T entity)
        {
            _context.Set<T>().Remove(entity);
            return _context.SaveChanges() > 0;
        }
    }
}
