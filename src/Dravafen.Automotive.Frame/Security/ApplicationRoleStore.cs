/*
 * Implements the ASP.NET Identity role store over an Entity Framework DbContext that the caller
 * supplies. Create, delete and update each save at once, one SaveChanges per call, and the lookups
 * return null when no role matches.
 */
using Dravafen.Automotive.Common.Domain.Security;
using Microsoft.AspNet.Identity;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Dravafen.Automotive.Frame.Security
{
    public class ApplicationRoleStore : IRoleStore<ApplicationRole, int>, IDisposable
    {
        private DbContext _context;

        public ApplicationRoleStore(DbContext dbContext)
        {
            if (dbContext == null)
            {
                throw new ArgumentNullException("dbContext");
            }
            _context = dbContext;
        }

        public Task CreateAsync(ApplicationRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            _context.Set<ApplicationRole>().Add(role);

            return _context.SaveChangesAsync();
        }

        public Task DeleteAsync(ApplicationRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            _context.Set<ApplicationRole>().Remove(role);

            return _context.SaveChangesAsync();
        }

        public Task<ApplicationRole> FindByIdAsync(int roleId)
        {
            return _context.Set<ApplicationRole>().Where(r => r.Id == roleId).FirstOrDefaultAsync();
        }

        public Task<ApplicationRole> FindByNameAsync(string roleName)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }
            // Both sides are lowercased, so "Admins" finds a role stored as "ADMINS"; a null or
            // empty name throws instead of returning null.
            return _context.Set<ApplicationRole>().Where(r => r.Name.ToLower() == roleName.ToLower()).FirstOrDefaultAsync();

        }

        public Task UpdateAsync(ApplicationRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            // Attach plus Modified marks every column as changed, so the whole row is written;
            // Attach throws if another instance with the same key is already tracked.
            _context.Set<ApplicationRole>().Attach(role);
            _context.Entry(role).State = EntityState.Modified;

            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// The context is not disposed and stays with whoever supplied it; calls made after this
        /// hit the null field.
        /// </summary>
        public void Dispose()
        {
            _context = null;

        }
    }
}
