/*
 * Keeps the application's log in the database. Every level but Debug is written. An entry made
 * from a level and messages records, when a web request is being served, the client's address
 * and the page's address, and the user's id when a user is given; its time is UTC.
 */
using System;
using System.Linq;
using System.Web;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Common.Collections.Pagination;
using Dravafen.Common.Logging;
using Dravafen.Data;

namespace Dravafen.Automotive.Frame.Logging
{
    public class LoggerService : ILoggerService
    {
        private readonly IRepository<Log> _logRepository;

        public LoggerService(IRepository<Log> logRepository)
        {
            _logRepository = logRepository;
        }

        public virtual bool IsEnabled(LogLevel level)
        {
            return level != LogLevel.Debug;
        }

        public virtual void DeleteLog(Log log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _logRepository.Delete(log);
        }

        public virtual void ClearLog()
        {
            // ToList loads every row first, so the deletes do not run while the query is still
            // being enumerated.
            foreach (var log in _logRepository.Table.ToList())
            {
                _logRepository.Delete(log);
            }
        }

        /// <summary>
        /// Each filter is added only when it is given; both dates are inclusive and the message
        /// matches as a part of the short or the full message. Newest first.
        /// </summary>
        public virtual IPagedList<Log> GetAllLogs(DateTime? fromUtc, DateTime? toUtc, string message, LogLevel? logLevel,
            int pageIndex, int pageSize)
        {
            var query = _logRepository.Table;
            if (fromUtc.HasValue)
            {
                var from = fromUtc.Value;
                query = query.Where(l => from <= l.CreatedOn);
            }
            if (toUtc.HasValue)
            {
                var to = toUtc.Value;
                query = query.Where(l => to >= l.CreatedOn);
            }
            if (logLevel.HasValue)
            {
                var level = logLevel.Value;
                query = query.Where(l => level == l.LogLevel);
            }
            if (!string.IsNullOrEmpty(message))
            {
                query = query.Where(l => l.ShortMessage.Contains(message) || l.FullMessage.Contains(message));
            }

            var totalCount = query.Count();
            var page = query
                .OrderByDescending(l => l.CreatedOn)
                .ThenByDescending(l => l.Id)
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .ToList();

            return new PagedList<Log>(page, pageIndex, pageSize, totalCount);
        }

        public virtual Log GetLogById(int logId)
        {
            if (logId == 0)
            {
                return null;
            }

            return _logRepository.Get(logId);
        }

        public virtual Log InsertLog(LogLevel logLevel, string shortMessage, string fullMessage = "", ApplicationUser user = null)
        {
            var request = CurrentRequest();
            var log = new Log
            {
                LogLevel = logLevel,
                ShortMessage = shortMessage ?? string.Empty,
                FullMessage = fullMessage ?? string.Empty,
                IpAddress = request != null ? request.UserHostAddress : null,
                PageUrl = request != null && request.Url != null ? request.Url.ToString() : null,
                // Only the id is set: the user may come from the cache or another context, and
                // would otherwise be inserted again with the entry.
                UserId = user != null ? (long?)user.Id : null,
                CreatedOn = DateTime.UtcNow
            };

            return InsertLog(log);
        }

        public virtual Log InsertLog(Log log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _logRepository.Insert(log);

            return log;
        }

        /// <summary>
        /// The request being served, or null outside one (a background job, or the application's
        /// start, where asking for it throws).
        /// </summary>
        private static HttpRequest CurrentRequest()
        {
            var context = HttpContext.Current;
            if (context == null)
            {
                return null;
            }

            try
            {
                return context.Request;
            }
            catch (HttpException)
            {
                return null;
            }
        }
    }
}
