/*
 * Adds user and role operations to ApplicationUserManager. It lists users by search text and an
 * optional predicate, pages users and roles, and finds, adds, updates and deletes roles. It also
 * lists online users and replaces a user's roles. Users are read from the manager's Users set,
 * while role repositories and the event publisher are resolved from EngineContext on each call.
 * Cached reads use the same keys as the manager's own methods, such as project.user.all and
 * project.role.byid-, so both see the same cached entries. The paged methods count all matches
 * before cutting the page.
 */
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Data;
using Dravafen.Web.Frame;
using Dravafen.Web.Frame.Caching;
using Microsoft.AspNet.Identity;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dravafen.Automotive.Frame.Security
{
    /// <summary>
    /// ApplicationUserManager extensions
    /// </summary>
    public static class ApplicationUserManagerExtensions
    {
        #region Methods (11) 

        /// <summary>
        /// Gets the application users.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="search">The search.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="orderer">The orderer.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static EntitySetResult<ApplicationUser> GetApplicationUsers(this ApplicationUserManager manager, string search,
                                                                    System.Linq.Expressions.Expression<Func<ApplicationUser, bool>> predicate = null,
                                                                    Action<Orderable<ApplicationUser>> orderer = null,
                                                                    bool cached = false)
        {
            // The search filter and the caller's predicate are joined with And onto an always-true
            // start, so when neither is given, every user matches.
            try
            {
                var query = PredicateBuilder.True<ApplicationUser>();

                // Data
                var dataSet = manager.Users;

                if (cached)
                {
                    // Same key as the manager's GetAllUsers and GetUsersPaged, so all of them
                    // share one cached user list.
                    dataSet = dataSet.Cached("project.user.all").AsQueryable();
                }

                if (!string.IsNullOrEmpty(search))
                {
                    // Search matches the user name, the id as text, or the e-mail when there is
                    // one. For example, ann matches user name joanne and any e-mail containing
                    // ann.
                    query = query.And(x => x.UserName.Contains(search) || x.Id.ToString().Contains(search) || (!string.IsNullOrEmpty(x.Email) && x.Email.Contains(search)));
                }
                if (predicate != null)
                {
                    query = query.And(predicate);
                }

                // Not paged: every match comes back, in the order the orderer sets.
                return EntitySetResult<ApplicationUser>.Succeeded(dataSet.Where(query).Ordered(orderer));

            }
            catch (Exception ex)
            {
                // The exception message is added to the errors explicitly.
                return EntitySetResult<ApplicationUser>.Failed(ex).AddError(ex.Message);
            }
        }

        /// <summary>
        /// Gets the application users paged.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="search">The search.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="orderer">The orderer.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static EntityPagedResult<ApplicationUser> GetUsersPaged(this ApplicationUserManager manager, string search, int skip, int take,
                                                                    System.Linq.Expressions.Expression<Func<ApplicationUser, bool>> predicate = null,
                                                                    Action<Orderable<ApplicationUser>> orderer = null, bool cached = false)
        {
            // Builds the same filter as GetApplicationUsers, from the search text and the optional
            // predicate.
            try
            {
                var query = PredicateBuilder.True<ApplicationUser>();

                // Data
                var dataSet = manager.Users;

                if (cached)
                {
                    dataSet = dataSet.Cached("project.user.all").AsQueryable();
                }
                if (!string.IsNullOrEmpty(search))
                {
                    query = query.And(x => x.UserName.Contains(search) || x.Id.ToString().Contains(search) || (!string.IsNullOrEmpty(x.Email) && x.Email.Contains(search)));
                }
                if (predicate != null)
                {
                    query = query.And(predicate);
                }
                var dataFiltered = dataSet.Where(query);
                // Counted before ordering and paging, so count is the number of all matches, not
                // the page size.
                var count = dataFiltered.Count();

                return dataFiltered.Ordered(orderer).Paged(skip, take, count).Succeeded();

            }
            catch (Exception ex)
            {
                return EntityPagedResult<ApplicationUser>.Failed(ex).AddError(ex.Message);
            }

        }


        /// <summary>
        /// Gets the application user roles.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="search">The search.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <param name="orderer">The orderer.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static EntityPagedResult<ApplicationRole> GetApplicationUserRoles(this ApplicationUserManager manager,
                                                                    string search, int skip, int take, Action<Orderable<ApplicationRole>> orderer,
                                                                    bool cached = false)
        {
            // Uses the same filter and cache key, project.role.all, as the manager's paged
            // GetUserRoles.
            var repository = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            try
            {
                var query = PredicateBuilder.True<ApplicationRole>();

                // Data
                var dataSet = repository.Table;

                if (cached)
                {
                    dataSet = dataSet.Cached("project.role.all").AsQueryable();
                }

                if (!string.IsNullOrEmpty(search))
                {
                    query = query.And(x => x.Name.Contains(search) ||
                                          x.SystemName.Contains(search) || x.Id.ToString().Contains(search));
                }

                var dataFiltered = dataSet.Where(query);
                var count = dataFiltered.Count();

                return dataFiltered.Ordered(orderer).Paged(skip, take, count).Succeeded();

            }
            catch (Exception ex)
            {
                return EntityPagedResult<ApplicationRole>.Failed(ex).AddError(ex.Message);
            }
        }



        /// <summary>
        /// Gets the application user roles.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="orderer">The orderer.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static IEnumerable<ApplicationRole> GetApplicationUserRoles(this ApplicationUserManager manager, long userId,
                                                                Action<Orderable<ApplicationRole>> orderer, bool cached = false)
        {
            // Roles come through the user's join rows, each with its Role loaded. On the uncached
            // path the query runs only when it is enumerated.
            var roles = EngineContext.Current.Resolve<IRepository<ApplicationUserRole>>().Table.Include(x => x.Role).Where(x => x.UserId == userId).Select(x => x.Role);

            if (cached)
            {
                // The manager's GetUserRoles by user id uses this same per-user key.
                roles = roles.Cached(string.Format("project.role.byuserid-{0}", userId)).AsQueryable();
            }

            return roles.Ordered(orderer);
        }



        /// <summary>
        /// Finds the role by identifier.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static EntityResult<ApplicationRole> FindRoleById(this ApplicationUserManager manager, long id, bool cached = false)
        {
            // The manager's instance method uses the same cache key, project.role.byid-{id}, but
            // this version wraps the result with FromEntity instead of Succeeded.
            var dataSet = EngineContext.Current.Resolve<IRepository<ApplicationRole>>().Table;
            System.Linq.Expressions.Expression<Func<ApplicationRole, bool>> cond = x => x.Id == id;
            return EntityResult<ApplicationRole>.FromEntity(cached ? dataSet.Where(cond).CachedOne(string.Format("project.role.byid-{0}", id)) : dataSet.FirstOrDefault(cond));

        }

        /// <summary>
        /// Finds the role by system name.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="systemName">Name of the system.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static EntityResult<ApplicationRole> FindRoleBySysName(this ApplicationUserManager manager, string systemName, bool cached = false)
        {
            // Matches the exact system name and shares the project.role.bysysname- key with the
            // manager's instance method.
            var dataSet = EngineContext.Current.Resolve<IRepository<ApplicationRole>>().Table;
            System.Linq.Expressions.Expression<Func<ApplicationRole, bool>> cond = x => x.SystemName == systemName;
            return EntityResult<ApplicationRole>.FromEntity(cached ? dataSet.Where(cond).CachedOne(string.Format("project.role.bysysname-{0}", systemName)) : dataSet.FirstOrDefault(cond));

        }

        /// <summary>
        /// Deletes the application role.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="role">The role.</param>
        /// <returns></returns>
        public static EntityResult<ApplicationRole> DeleteRole(this ApplicationUserManager manager, ApplicationRole role)
        {
            var repo = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            var eventPublisher = EngineContext.Current.Resolve<IEventPublisher>();
            // The stored row is read first and returned, so the result shows the role as it was
            // stored before the delete.
            var roleResult = repo.Table.FirstOrDefault(x => x.Id == role.Id);
            repo.Delete(role);
            eventPublisher.EntityDeleted(role);
            return EntityResult<ApplicationRole>.FromEntity(roleResult);
        }



        /// <summary>
        /// Adds the application role.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="role">The role.</param>
        /// <returns></returns>
        public static EntityResult<ApplicationRole> AddRole(this ApplicationUserManager manager, ApplicationRole role)
        {
            var repo = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            var eventPublisher = EngineContext.Current.Resolve<IEventPublisher>();
            var roleResult = repo.Table.FirstOrDefault(x => x.Id == role.Id);
            // Inserts the passed role, publishes the insert event afterwards, and returns the
            // passed role.
            repo.Insert(role);
            eventPublisher.EntityInserted(role);
            return EntityResult<ApplicationRole>.FromEntity(role);
        }

        /// <summary>
        /// Updates the application role.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="role">The role.</param>
        /// <returns></returns>
        public static EntityResult<ApplicationRole> UpdateRole(this ApplicationUserManager manager, ApplicationRole role)
        {
            var repo = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            var eventPublisher = EngineContext.Current.Resolve<IEventPublisher>();
            // Updates the role, then publishes the update event.
            repo.Update(role);
            eventPublisher.EntityUpdated(role);
            return EntityResult<ApplicationRole>.FromEntity(role);
        }

        /// <summary>
        /// Gets the online users.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="cached">if set to <c>true</c> [cached].</param>
        /// <returns></returns>
        public static IEnumerable<ApplicationUser> GetOnlineUsers(this ApplicationUserManager manager, bool cached = false)
        {
            // The cache key holds the whole user set. The IsOnline filter is applied to the cached
            // copy on each call, so the online flags are those in that copy.
            var dataSet = manager.Users;
            if (cached)
            {
                dataSet = dataSet.Cached("project.user.online").AsQueryable();
            }

            return dataSet.Where(x => x.IsOnline);
        }

        /// <summary>
        /// Changes the user roles.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="roles">The roles.</param>
        /// <param name="user">The user.</param>
        public static void ChangeUserRoles(this ApplicationUserManager manager, ApplicationUser user, IEnumerable<ApplicationRole> roles)
        {
            // Loops over a copy, because removing from user.Roles while enumerating it would
            // throw. Every existing role link of the user is removed.
            foreach (var role in user.Roles.ToList())
            {
                var userRole = user.Roles.FirstOrDefault(x => x.RoleId == role.RoleId);
                user.Roles.Remove(userRole);
            }


            // One link per given role is then added: a user with roles 1 and 2, given roles 2 and
            // 3, ends with 2 and 3. A role listed twice gets two links. No save is called here, so
            // the change lives on the user object until it is stored.
            foreach (var role in roles)
            {
                user.Roles.Add(new ApplicationUserRole { RoleId = role.Id, UserId = user.Id });
            }
        }
        #endregion Methods
    }

}
