/*
 * Records user actions against a table of activity types and lets administrators search, delete
 * and clear them. Activity types are read through the cache manager: the full list is stored under
 * the prefix key itself and single types under per-id keys. Every insert, update or delete of a
 * type removes all keys that start with that prefix. InsertActivity finds its type by system
 * keyword in that cached list. The acting user comes from the work context unless a caller passes
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Common.Caching;
using Dravafen.Common.Collections.Pagination;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Web.Frame;

namespace Dravafen.Automotive.Frame.Logging
{
    public class UserActivityService : IUserActivityService
    {
        #region Fields

        /// <summary>
        /// Per-id key, for example project.activitytype.id-7 for id 7. It starts with the pattern
        /// prefix, so RemoveByPattern clears it too.
        /// </summary>
        private const string ActivitytypeByIdKey = "project.activitytype.id-{0}";
        /// <summary>
        /// Serves both as the prefix for RemoveByPattern and as the exact key of the cached full
        /// list.
        /// </summary>
        private const string ActivitytypePatternKey = "project.activitytype.";

        private readonly ICacheManager _cacheManager;
        private readonly IRepository<ActivityLog> _activityLogRepository;
        private readonly IRepository<ActivityLogType> _activityLogTypeRepository;
        private readonly IWorkContext _workContext;

        #endregion

        #region Ctor

        public UserActivityService(
            ICacheManager cacheManager,
            IRepository<ActivityLog> activityLogRepository,
            IRepository<ActivityLogType> activityLogTypeRepository,
            IWorkContext workContext)
        {
            _cacheManager = cacheManager;
            _activityLogRepository = activityLogRepository;
            _activityLogTypeRepository = activityLogTypeRepository;
            _workContext = workContext;
        }

        #endregion

        #region Methods

        public virtual void InsertActivityType(ActivityLogType activityLogType)
        {
            if (activityLogType == null)
            {
                throw new ArgumentNullException("activityLogType");
            }

            _activityLogTypeRepository.Insert(activityLogType);
            // Runs after the repository write, so the next read reloads the list and any per-id
            // entries from the table.
            _cacheManager.RemoveByPattern(ActivitytypePatternKey);
        }

        public virtual void UpdateActivityType(ActivityLogType activityLogType)
        {
            if (activityLogType == null)
            {
                throw new ArgumentNullException("activityLogType");
            }

            _activityLogTypeRepository.Update(activityLogType);
            _cacheManager.RemoveByPattern(ActivitytypePatternKey);
        }

        public virtual void DeleteActivityType(ActivityLogType activityLogType)
        {
            if (activityLogType == null)
            {
                throw new ArgumentNullException("activityLogType");
            }

            _activityLogTypeRepository.Delete(activityLogType);
            _cacheManager.RemoveByPattern(ActivitytypePatternKey);
        }

        public virtual IList<ActivityLogType> GetAllActivityTypes()
        {
            // The cached list is ordered by Name. It stays until a type change made through this
            // service removes it.
            return _cacheManager.Get(ActivitytypePatternKey, () =>
            {
                var query = from alt in _activityLogTypeRepository.Table orderby alt.Name select alt;
                return query.ToList();
            });
        }

        public virtual ActivityLogType GetActivityTypeById(int activityLogTypeId)
        {
            // Id 0 means no type: it returns null and creates no cache entry.
            if (activityLogTypeId == 0)
            {
                return null;
            }

            string key = string.Format(ActivitytypeByIdKey, activityLogTypeId);
            return _cacheManager.Get(key, () => _activityLogTypeRepository.Get(activityLogTypeId));
        }

        public virtual ActivityLog InsertActivity(string systemKeyword, string comment)
        {
            // Passes an empty array, so String.Format later gets no arguments and any {0}-style
            // placeholder in the comment throws.
            return InsertActivity(systemKeyword, comment, new object[0]);
        }

        public virtual ActivityLog InsertActivity(string systemKeyword, string comment, params object[] commentParams)
        {
            // The current user is cast with as. If it is null or not an ApplicationUser, the next
            // overload returns null and nothing is recorded.
            return InsertActivity(systemKeyword, comment, _workContext.CurrentUser as ApplicationUser, commentParams);
        }

        public virtual ActivityLog InsertActivity(string systemKeyword, string comment, ApplicationUser user, params object[] commentParams)
        {
            // No user means no record: the method returns null instead of throwing.
            if (user == null)
            {
                return null;
            }

            var activityTypes = GetAllActivityTypes();
            // The keyword match is exact and case-sensitive. If keywords repeat, Find takes the
            // first type in Name order.
            var activityType = activityTypes.ToList().Find(at => at.SystemKeyword == systemKeyword);
            // Unknown or disabled types are skipped silently, and the method returns null.
            if (activityType == null || activityType.Enabled == false)
            {
                return null;
            }

            comment = StringExtensions.EmptyIfNull(comment);
            // Runs after the null check, so a null comment formats as empty. A placeholder with no
            // matching parameter makes String.Format throw.
            comment = String.Format(comment, commentParams);
            comment = StringExtensions.Substring(comment, 4000);

            var activity = new ActivityLog
            {
                ActivityLogType = activityType,
                User = user,
                Comment = comment,
                CreatedOn = DateTime.UtcNow
            };
            _activityLogRepository.Insert(activity);

            return activity;
        }

        public virtual void DeleteActivity(ActivityLog activityLog)
        {
            if (activityLog == null)
            {
                throw new ArgumentNullException("activityLog");
            }

            _activityLogRepository.Delete(activityLog);
        }

        /// <summary>
        /// Each filter is added only when it is given. Null dates, a type id of 0 or less, and a
        /// null or empty email or username all match everything. Both date bounds are inclusive,
        /// and email and username match as substrings of the related user's fields. Rows are sorted
        /// newest first before paging.
        /// </summary>
        public virtual PagedList<ActivityLog> GetAllActivities(DateTime? createdOnFrom, DateTime? createdOnTo,
            string email, string username, int activityLogTypeId, int pageIndex, int pageSize)
        {
            var query = _activityLogRepository.Table;
            if (createdOnFrom.HasValue)
                query = query.Where(al => createdOnFrom.Value <= al.CreatedOn);
            if (createdOnTo.HasValue)
                query = query.Where(al => createdOnTo.Value >= al.CreatedOn);
            if (activityLogTypeId > 0)
                query = query.Where(al => activityLogTypeId == al.ActivityLogTypeId);
            if (!String.IsNullOrEmpty(email))
            {
                query = query.Where(c => c.User.Email.Contains(email));
            }
            if (!String.IsNullOrEmpty(username))
            {
                query = query.Where(c => c.User.UserName.Contains(username));
            }
            query = query.OrderByDescending(al => al.CreatedOn);

            var activityLog = new PagedList<ActivityLog>(query, pageIndex, pageSize);
            return activityLog;
        }

        public virtual ActivityLog GetActivityById(int activityLogId)
        {
            if (activityLogId == 0)
            {
                return null;
            }

            // A missing id returns null. SingleOrDefault throws if more than one row has the id.
            return _activityLogRepository.Table.SingleOrDefault(al => al.Id == activityLogId);
        }

        public virtual void ClearAllActivities()
        {
            // ToList loads every row first, so the deletes do not run while the query is still
            // being enumerated.
            foreach (var activity in _activityLogRepository.Table.ToList())
            {
                _activityLogRepository.Delete(activity);
            }
        }

        #endregion
    }
}
