using System;
using System.Collections.Concurrent;

namespace Dravafen.Web.Interaction
{
    /// <summary>
    /// Keeps the status text of long running tasks by task id, shared by all requests.
    /// </summary>
    public class ProgressManager
    {
        private static readonly ConcurrentDictionary<string, string> Statuses = new ConcurrentDictionary<string, string>();

        public void SetStatus(string taskId, string status)
        {
            Statuses[taskId] = status;
        }

        public string GetStatus(string taskId)
        {
            string status;
            return Statuses.TryGetValue(taskId, out status) ? status : String.Empty;
        }
    }
}
