/*
 * Reports a task's progress. The task id comes from the X-SimpleProgress-TaskId header, or is
 * empty when the header is absent, and ProgressManager returns the status string for that id.
 */
using System;
using Dravafen.Web.Interaction;

namespace Dravafen.Web.Mvc.Controllers
{
    public class SimpleProgressController : BaseController
    {
        protected readonly ProgressManager ProgressManager;

        public SimpleProgressController()
        {
            ProgressManager = new ProgressManager();
        }

        public string GetTaskId()
        {
            return Request.Headers["X-SimpleProgress-TaskId"] ?? String.Empty;
        }

        public string Progress()
        {
            string taskId = GetTaskId();
            return ProgressManager.GetStatus(taskId);
        }
    }
}
