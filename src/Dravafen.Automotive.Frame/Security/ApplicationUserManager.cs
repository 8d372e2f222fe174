/*
 * Extends the Identity user manager with user and role lookups, each of which can read through the
 * cache, and with a black list of users, e-mails and IP addresses. Create builds a configured
 * instance. The store, e-mail service and token protection come from EngineContext, and so do the
 * event publisher and black-list repository in the constructor, so the engine must be set up
 * before any instance is made. Role writes, black-list writes and Update of a user each publish an
 * entity event after the repository call. Cached reads use project.user., project.role. and
 * project.ublack. keys. AppAuthorizationServerProvider passes an ApplicationUser, so its sign-in
 * check binds to IsInBlackList(ApplicationUser).
 */
using System.Data.Entity;
using System.Security.Claims;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Frame.Mail;
using Dravafen.Common.Caching;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Common.Security;
using IUser = Dravafen.Common.Security.IUser;
using Dravafen.Data;
using Dravafen.Web.Frame;
using Dravafen.Web.Frame.Caching;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Dravafen.Automotive.Frame.Security
{
    /// <summary>
    /// Users are keyed by long. The IUserManager members below adapt generic-id and IUser-typed
    /// calls onto the ApplicationUser methods of this class.
    /// </summary>
    public class ApplicationUserManager : UserManager<ApplicationUser, long>, IUserManager
    {
        private readonly IEventPublisher _eventPublisher;
        private readonly IRepository<UserBlackList> _repositoryBlackList;

        /// <summary>
        /// Only the store comes from the caller; everything else is resolved here. An instance made
        /// directly gets none of the validator, lockout, token and e-mail settings that Create
        /// applies.
        /// </summary>
        public ApplicationUserManager(IUserStore<ApplicationUser, long> store)
            : base(store)
        {
            _eventPublisher = EngineContext.Current.Resolve<IEventPublisher>();
            _repositoryBlackList = EngineContext.Current.Resolve<IRepository<UserBlackList>>();
        }

        /// <summary>
        /// Runs Identity's synchronous update through UserManagerExtensions, then publishes the
        /// update event whether or not the result succeeded, so the event also fires for failed
        /// updates.
        /// </summary>
        public IdentityResult Update(ApplicationUser user)
        {
            var result = UserManagerExtensions.Update(this, user);

            _eventPublisher.EntityUpdated(user);

            return result;
        }

        /// <summary>
        /// Passes straight to the base, which builds the claims through the manager's
        /// ClaimsIdentityFactory. AppAuthorizationServerProvider gets its bearer-token identity
        /// from this call.
        /// </summary>
        public override Task<ClaimsIdentity> CreateIdentityAsync(ApplicationUser user, string authenticationType)
        {

            return base.CreateIdentityAsync(user, authenticationType);
        }


        /// <summary>
        /// Each call builds a new manager with the settings below; AppAuthorizationServerProvider
        /// calls it with null options.
        /// </summary>
        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            // The store is resolved from EngineContext, not taken from the OWIN context. Below,
            // user names may hold any characters but e-mails must be unique. A password needs four
            // or more characters, including at least one lowercase letter: abcd passes, while ABCD
            // and abc fail.
            var manager = new ApplicationUserManager(EngineContext.Current.Resolve<IUserStore<ApplicationUser, Int64>>()); ;
            // Configure validation logic for usernames
            manager.UserValidator = new CustomUserValidator(manager)
            {
                AllowOnlyAlphanumericUserNames = false,
                RequireUniqueEmail = true
            };

            // Configure validation logic for passwords
            manager.PasswordValidator = new PasswordValidator
            {
                RequiredLength = 4,
                RequireNonLetterOrDigit = false,
                RequireDigit = false,
                RequireLowercase = true,
                RequireUppercase = false,
            };

            // Configure user lockout defaults
            manager.UserLockoutEnabledByDefault = true;
            // Lockout is on for new users, so five failed sign-ins lock the account for five
            // minutes.
            manager.DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
            manager.MaxFailedAccessAttemptsBeforeLockout = 5;

            // Register two factor authentication providers. This application uses Phone and Emails as a step of receiving a code for verifying the user
            manager.RegisterTwoFactorProvider("PhoneCode", new PhoneNumberTokenProvider<ApplicationUser, Int64>
            {
                MessageFormat = "Your security code is: {0}"
            });
            // The EmailCode provider delivers its code through the manager's EmailService, which
            // is assigned just below.
            manager.RegisterTwoFactorProvider("EmailCode", new EmailTokenProvider<ApplicationUser, Int64>
            {
                Subject = "SecurityCode",
                BodyFormat = "Your security code is {0}"
            });
            // IEmailService is an IIdentityMessageService, so confirmation and security-code
            // messages go out through its SendAsync.
            manager.EmailService = EngineContext.Current.Resolve<IEmailService>();
            var dataProtectionProvider = EngineContext.Current.Resolve<IDataProtectionProvider>();
            // Tokens for password reset and e-mail confirmation are protected under the purpose
            // ASP.NET Identity. A token protected under another purpose does not validate here.
            manager.UserTokenProvider =
                new Microsoft.AspNet.Identity.Owin.DataProtectorTokenProvider<ApplicationUser, Int64>(
                    dataProtectionProvider.Create("ASP.NET Identity"));
            return manager;
        }

        /// <summary>
        /// The id is turned into a long through its text: 42 or "42" give 42. Text that does not
        /// parse leaves idLong at 0, so user 0 is looked up.
        /// </summary>
        public IUser FindById<TKey>(TKey id, bool cached = false)
        {
            long idLong;
            long.TryParse(id.ToString(), out idLong);
            return FindById(idLong, cached).Entity;

        }

        /// <summary>
        /// Completes synchronously: the lookup runs on the calling thread, and the finished value
        /// is wrapped in a task.
        /// </summary>
        public Task<IUser> FindByIdAsync<TKey>(TKey id, bool cached = false)
        {
            return Task.FromResult(FindById<TKey>(id, cached));
        }

        /// <summary>
        /// Explicit implementation. Through an IUserManager reference this returns the bare user;
        /// on the class, the same name returns the EntityResult.
        /// </summary>
        IUser IUserManager.FindByName(string userName, bool cached)
        {
            return FindByName(userName, cached).Entity;
        }

        Task<IUser> IUserManager.FindByNameAsync(string userName, bool cached)
        {
            // Binds to the class's FindByNameAsync and blocks on Result. That method has already
            // finished synchronously, so the wait returns at once.
            var result = FindByNameAsync(userName, cached);
            return Task.FromResult((IUser)result.Result);
        }

        public bool IsInBlackList(IUser user)
        {
            // Casts to ApplicationUser and uses that overload, so the IP, e-mail, user-id and
            // inactive checks all apply.
            return IsInBlackList(user as ApplicationUser);
        }

        /// <summary>
        /// Adapts Update(ApplicationUser) to the IUser contract. The same user goes back, with the
        /// success flag and each error message of the IdentityResult.
        /// </summary>
        public EntityResult<IUser> Update(IUser user)
        {
            IdentityResult identityResult = Update(user as ApplicationUser);
            var result = new EntityResult<IUser>(user, identityResult.Succeeded);
            foreach (var error in identityResult.Errors)
            {
                result.AddError(error);
            }
            return result;
        }


        #region Users

        /// <summary>
        /// Gets all users on the site.
        /// </summary>
        /// <param name="cached">If true then take from cache, otherwise from database</param>
        /// <returns>List of users on the site</returns>
        public IEnumerable<IUser> GetAllUsers(bool cached = false)
        {
            // The predicate is always true, so every user comes back. On the uncached path the
            // query reads the database only when it is enumerated.
            var predicate = PredicateBuilder.True<ApplicationUser>();
            var query = Users;
            if (cached)
            {
                // The key project.user.all is shared with GetApplicationUsers and GetUsersPaged in
                // the extensions, so all three read the same cached list.
                query = query.Cached("project.user.all").AsQueryable();
            }
            return query.Where(predicate);
        }

        public Task<ApplicationUser> FindByNameAsync(string userName, bool cached = false)
        {
            // Loads the claims and the user-role join rows, but not the Role entities behind them,
            // unlike FindByName and FindById.
            var query = Users.Include(x => x.Claims).Include(x => x.Roles);
            Expression<Func<ApplicationUser, bool>> predicate = x => x.UserName == userName;
            // Both paths finish before the task is made; the uncached one blocks on
            // FirstOrDefaultAsync. FindByName uses the same cache key, so a cached hit returns
            // whatever the first caller loaded.
            return Task.FromResult(cached
                ? query.Where(predicate).CachedOne($"project.user.byname-{userName}")
                : query.FirstOrDefaultAsync(predicate).Result);
        }

        public EntityResult<ApplicationUser> FindByClaim(string claimType, string claimValue, bool cached = false)
        {
            var query = Users.Include(x => x.Claims);
            // Matches a user who holds a claim with both the exact type and the exact value. When
            // several users hold it, the first one the query returns is taken, with no ordering.
            Expression<Func<ApplicationUser, bool>> predicate = u => u.Claims.Any(c => c.ClaimType == claimType && c.ClaimValue == claimValue);
            return
                EntityResult<ApplicationUser>.FromEntity(
                    cached
                        ? query.Where(predicate).CachedOne($"project.user.byclaim-{claimType}{claimValue}")
                        : query.Where(predicate).FirstOrDefault());
        }

        /// <summary>
        /// Gets an user by Id
        /// </summary>
        /// <param name="id">User ID</param>
        /// <param name="cached">If true then take from cache, otherwise from database</param>
        /// <returns>Projec user</returns>
        public EntityResult<ApplicationUser> FindById(long id, bool cached = false)
        {
            // Roles come with their Role entities, so role names are available without another
            // query.
            var query = Users.Include(x => x.Claims).Include(x => x.Roles.Select(ur=>ur.Role));
            Expression<Func<ApplicationUser, bool>> predicate = x => x.Id == id;
            return
                EntityResult<ApplicationUser>.FromEntity(cached
                    ? query.Where(predicate).CachedOne($"project.user.byid-{id}")
                    : query.FirstOrDefault(predicate));
        }

        public EntityResult<ApplicationUser> FindExpressUser(long workspaceId, bool cached = false)
        {
            var query = Users.Include(x => x.Claims);
            // The workspace id only goes into the cache key. The query matches the user named
            // express regardless of workspace, so each workspace id caches its own copy of that
            // same user.
            Expression<Func<ApplicationUser, bool>> predicate = x => x.UserName == "express";
            return
                EntityResult<ApplicationUser>.FromEntity(cached
                    ? query.Where(predicate).CachedOne($"project.user.express-{workspaceId}")
                    : query.FirstOrDefault(predicate));
        }

        public EntityResult<ApplicationUser> FindByName(string userName, bool cached = false)
        {
            // Loads the same things as FindById, but matches the exact user name. The IUserManager
            // FindByName returns this result's Entity.
            var query = Users.Include(x => x.Roles.Select(ur => ur.Role)).Include(x => x.Claims);
            Expression<Func<ApplicationUser, bool>> predicate = x => x.UserName == userName;
            return
                EntityResult<ApplicationUser>.FromEntity(cached
                    ? query.Where(predicate).CachedOne($"project.user.byname-{userName}")
                    : query.FirstOrDefault(predicate));
        }
        #endregion

        #region Roles
        /// <summary>
        /// Search matches the role name, the system name, or the id as text. For example, 3 matches
        /// ids 3, 13 and 30 as well as names containing 3.
        /// </summary>
        public EntityPagedResult<ApplicationRole> GetUserRoles(string search,
            int skip,
            int take,
            Action<Orderable<ApplicationRole>> orderer,
            bool cached = false)
        {
            var roleRepository = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            try
            {
                var predicate = PredicateBuilder.True<ApplicationRole>();
                var query = roleRepository.Table;
                if (cached)
                {
                    // The extension GetApplicationUserRoles uses project.role.all too. The search
                    // filter is applied to the cached list after it is read.
                    query = query.Cached("project.role.all").AsQueryable();
                }
                if (!string.IsNullOrEmpty(search))
                {
                    predicate = predicate.And(x => x.Name.Contains(search) || x.SystemName.Contains(search) ||
                                                   x.Id.ToString().Contains(search));
                }

                var filtered = query.Where(predicate);
                // Counted after filtering but before ordering and paging, so the total covers all
                // matches. With 23 matches, a page at skip 20 still reports 23.
                int totalItemCount = filtered.Count();

                return filtered
                    .Ordered(orderer)
                    .Paged(skip, take, totalItemCount)
                    .Succeeded();



            }
            catch (Exception ex)
            {
                // The exception message is added to the errors explicitly.
                var failed = EntityPagedResult<ApplicationRole>.Failed(ex);
                failed.AddError(ex.Message);
                return failed;
            }

        }

        /// <summary>
        /// Reads the roles through the user's join rows, each with its Role loaded. Cached sets are
        /// kept per user under project.role.byuserid-{userId}, the key the extension overload also
        /// uses.
        /// </summary>
        public EntitySetResult<ApplicationRole> GetUserRoles(ApplicationUserManager manager,
            long userId,
            Action<Orderable<ApplicationRole>> orderer, bool cached = false)
        {
            var userRoleRepository = EngineContext.Current.Resolve<IRepository<ApplicationUserRole>>();

            try
            {
                var result =  userRoleRepository.Table.Include(x=>x.Role)
                    .Where(x => x.UserId == userId)
                    .Select(x => x.Role);

                if (cached)
                {
                    result = result.Cached($"project.role.byuserid-{userId}").AsQueryable();
                }

                

                // Ordered but not paged, so every role of the user comes back.
                return result.Ordered(orderer).Succeeded();


            }
            catch (Exception ex)
            {

                return EntitySetResult<ApplicationRole>.Failed(ex);
            }

        }

        /// <summary>
        /// Gets role by ID
        /// </summary>
        /// <param name="id">Role id</param>
        /// <param name="cached">Load from cache otherwise from database</param>
        /// <returns>ApplicationRole entity</returns>
        public EntityResult<ApplicationRole> FindRoleById(ApplicationUserManager manager, long id, bool cached = false)
        {
            // A call written as manager.FindRoleById(id) binds to the extension of the same name,
            // because this instance method needs the manager passed again. Only
            // manager.FindRoleById(manager, id) reaches this one.
            var roleRepository = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            IQueryable<ApplicationRole> query = roleRepository.Table;

            Expression<Func<ApplicationRole, bool>> predicate = x => x.Id == id;

            // Wrapped with Succeeded whether or not a role was found, unlike the extension, which
            // uses FromEntity.
            return EntityResult<ApplicationRole>.Succeeded(cached
                        ? query.Where(predicate).CachedOne($"project.role.byid-{id}")
                        : query.FirstOrDefault(predicate));
        }

        /// <summary>
        /// Gets role by system name
        /// </summary>
        /// <param name="systemName">role System Name</param>
        /// <param name="cached">Load from cache otherwise from database</param>
        /// <returns>ApplicationRole entity</returns>
        public EntityResult<ApplicationRole> FindRoleBySysName(ApplicationUserManager manager, string systemName, bool cached = false)
        {
            // Looks up the role by exact system name. As in FindRoleById, a call without the
            // manager argument binds to the extension instead.
            var roleRepository = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            IQueryable<ApplicationRole> query = roleRepository.Table;

            Expression<Func<ApplicationRole, bool>> predicate = x => x.SystemName == systemName;

            return EntityResult<ApplicationRole>.Succeeded(cached
                        ? query.Where(predicate).CachedOne($"project.role.bysysname-{systemName}")
                        : query.FirstOrDefault(predicate));
        }

        /// <summary>
        /// Deletes a role
        /// </summary>
        /// <param name="role">ApplicationRole role</param>
        /// <returns></returns>
        public EntityResult<ApplicationRole> DeleteRole(ApplicationUserManager manager, ApplicationRole role)
        {
            // The row with the role's id is read before the delete and returned. When the stored
            // row and the passed object are different instances, the result holds the stored one.
            var repositoryUserRole = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            var publisher = EngineContext.Current.Resolve<IEventPublisher>();
            ApplicationRole curRole = repositoryUserRole.Table.FirstOrDefault(x => x.Id == role.Id);
            repositoryUserRole.Delete(role);
            // The event comes after the repository call, the same order used by every write in
            // this class.
            publisher.EntityDeleted(role);
            return EntityResult<ApplicationRole>.Succeeded(curRole);
        }

        public EntityResult<ApplicationRole> AddRole(ApplicationUserManager manager, ApplicationRole role)
        {
            var repositoryUserRole = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            var publisher = EngineContext.Current.Resolve<IEventPublisher>();
            ApplicationRole curRole = repositoryUserRole.Table.FirstOrDefault(x => x.Id == role.Id);
            // Inserts the passed role and returns that same object, with the insert event
            // published afterwards.
            repositoryUserRole.Insert(role);
            publisher.EntityInserted(role);
            return EntityResult<ApplicationRole>.Succeeded(role);
        }

        public EntityResult<ApplicationRole> UpdateRole(ApplicationUserManager manager, ApplicationRole role)
        {
            var repositoryUserRole = EngineContext.Current.Resolve<IRepository<ApplicationRole>>();
            var publisher = EngineContext.Current.Resolve<IEventPublisher>();
            // Updates the passed role and returns it, with the update event published afterwards.
            repositoryUserRole.Update(role);
            publisher.EntityUpdated(role);
            return EntityResult<ApplicationRole>.Succeeded(role);
        }

        #endregion

        #region Deactivated user

        public UserBlackList GetBlackListedUser(long entryId, bool cached = false)
        {
            // Reads straight from the repository by entry id.
            return _repositoryBlackList.Get(x => x.Id == entryId);
        }

        /// <summary>
        /// Passes the caller's predicate to the repository's Get unchanged.
        /// </summary>
        public UserBlackList GetBlackListUser(Expression<Func<UserBlackList, bool>> expression)
        {
            return _repositoryBlackList.Get(expression);
        }

        public EntityResult<UserBlackList> AddBlackListedUser(UserBlackList entry)
        {
            try
            {
                // A null entry throws inside the try, so the caller gets a failed result carrying
                // the ArgumentNullException instead of an exception. The delete and update below
                // behave the same way.
                if (entry == null)
                {
                    throw new ArgumentNullException();
                }
                _repositoryBlackList.Insert(entry);
                // Published only after the insert returns without throwing.
                _eventPublisher.EntityInserted(entry);
                return EntityResult<UserBlackList>.Succeeded(entry);
            }
            catch (Exception ex)
            {
                return EntityResult<UserBlackList>.Failed(ex);
            }
        }

        public EntityResult<UserBlackList> DeleteBlackListedUser(UserBlackList entry)
        {
            try
            {
                if (entry == null)
                {
                    throw new ArgumentNullException();
                }
                _repositoryBlackList.Delete(entry);
                _eventPublisher.EntityDeleted(entry);
                return EntityResult<UserBlackList>.Succeeded(entry);
            }
            catch (Exception ex)
            {
                return EntityResult<UserBlackList>.Failed(ex);
            }
        }

        public EntityResult<UserBlackList> DeleteBlackListedUser(long id)
        {
            try
            {
                // The lookup, delete and event share one try, so an exception from any of them
                // comes back as a failed result.
                UserBlackList entry = _repositoryBlackList.Get(x => x.Id == id);
                _repositoryBlackList.Delete(entry);
                _eventPublisher.EntityDeleted(entry);
                return EntityResult<UserBlackList>.Succeeded(entry);
            }
            catch (Exception ex)
            {
                return EntityResult<UserBlackList>.Failed(ex);
            }
        }

        public EntityResult<UserBlackList> UpdateBlackListedUser(UserBlackList entry)
        {
            try
            {
                if (entry == null)
                {
                    throw new ArgumentNullException();
                }
                _repositoryBlackList.Update(entry);
                _eventPublisher.EntityUpdated(entry);
                return EntityResult<UserBlackList>.Succeeded(entry);
            }
            catch (Exception ex)
            {
                return EntityResult<UserBlackList>.Failed(ex);
            }
        }

        public EntityPagedResult<UserBlackList> GetBannedUsers(string search,
            int skip,
            int take,
            Action<Orderable<UserBlackList>> orderer,
            bool cached = false)
        {
            try
            {
                Expression<Func<UserBlackList, bool>> predicate = PredicateBuilder.True<UserBlackList>();
                // Each entry comes with the users who created it and last edited it.
                var query = _repositoryBlackList.Table.Include(x => x.CreatedByUser).Include(x => x.LastEditByUser);
                
                if (cached)
                {
                    // Cached under project.ublack.all, which is separate from
                    // project.ublack.active, the key the IsInBlackList checks use.
                    query = query.Cached("project.ublack.all").AsQueryable();
                }

                if (!string.IsNullOrEmpty(search))
                {
                    // Search matches the entry id, the user id or the e-mail as text. For example,
                    // 12 matches entry 12, user 412, and any e-mail containing 12.
                    predicate = predicate.And(
                        x =>
                                x.Id.ToString().Contains(search) || x.UserId.ToString().Contains(search) ||
                                (x.Email != null && x.Email.ToString().Contains(search)) || x.Id.ToString().Contains(search));
                }

                var filtered = query.Where(predicate);
                // Counted before ordering and paging, so the total counts every match, not just
                // the page.
                int totalItemCount = filtered.Count();

                return filtered
                    .Ordered(orderer)
                    .Paged(skip, take, totalItemCount)
                    .Succeeded();



            }
            catch (Exception ex)
            {
                return EntityPagedResult<UserBlackList>.Failed(ex);
            }

        }



        /// <summary>
        /// Returns true when another entry, one whose id is not currentId, already has this value
        /// as its e-mail or its IP. Empty stored fields never match, and inactive entries count.
        /// Passing the edited entry's own id as currentId stops it from matching itself.
        /// </summary>
        public bool IsUnique(int currentId, string ipOrEmail)
        {
            Expression<Func<UserBlackList, bool>> predicate =
                x =>
                    x.Id != currentId &&
                    ((!string.IsNullOrEmpty(x.Email) && x.Email == ipOrEmail) ||
                     (!string.IsNullOrEmpty(x.Ip) && x.Ip == ipOrEmail));

            // Only existence is asked, so the entries are read without change tracking.
            return _repositoryBlackList.Table.AsNoTracking().Any(predicate);
        }

        /// <summary>
        /// Returns true when another active entry is tied to the same user id. Entries without a
        /// user id never match.
        /// </summary>
        public bool IsUnique(int currentId, long userId)
        {
            Expression<Func<UserBlackList, bool>> predicate =
                x =>
                    x.Id != currentId && x.Active &&
                    (x.UserId.HasValue && x.UserId == userId);

            return _repositoryBlackList.Table.AsNoTracking().Any(predicate);
        }

        /// <summary>
        /// Compares the text with the e-mail or the IP of each active entry read from the cache
        /// under project.ublack.active. A match must be exact, and empty stored fields never match.
        /// </summary>
        public bool IsInBlackList(string emailOrIp)
        {
            var query = _repositoryBlackList.Table.Where(x => x.Active);

            query = query.Cached("project.ublack.active").AsQueryable();

            Expression<Func<UserBlackList, bool>> predicate =
                x =>
                      (!string.IsNullOrEmpty(x.Email) && x.Email == emailOrIp) ||
                      (!string.IsNullOrEmpty(x.Ip) && x.Ip == emailOrIp);
            return query.Any(predicate);
        }

        /// <summary>
        /// Checks the database directly, without the cache, for an active entry tied to this user
        /// id.
        /// </summary>
        public bool IsInBlackList(long userId)
        {
            Expression<Func<UserBlackList, bool>> predicate =
             x =>
                    x.Active &&
                    (x.UserId.HasValue && x.UserId == userId);

            return _repositoryBlackList.Table.AsNoTracking().Any(predicate);
        }

        public bool IsInBlackList(ApplicationUser user)
        {
            var query = _repositoryBlackList.Table.Where(x => x.Active);

            query = query.Cached("project.ublack.active").AsQueryable();

            Expression<Func<UserBlackList, bool>> predicate =
                x =>
                       (!string.IsNullOrEmpty(x.Ip) &&
                     !string.IsNullOrEmpty(user.LastIpAddress) &&
                     user.LastIpAddress.Contains(x.Ip)) ||
                       (!string.IsNullOrEmpty(x.Email) && !string.IsNullOrEmpty(user.Email) &&
                     x.Email == user.Email) ||
                       (x.UserId.HasValue && x.UserId == user.Id);

            // An inactive user counts as black-listed even when no entry matches.
            return query.Any(predicate) || !user.IsActive;
        }



        #endregion
    }
}
