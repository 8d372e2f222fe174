using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Mvc;
using Dravafen.Common.Domain;
using Dravafen.Common.Logging;
using Dravafen.Common.Security;
using Dravafen.Web.Mvc.ActionResults;
using Dravafen.Web.Mvc.Controllers;

namespace Dravafen.Web.Frame.Mvc.Controllers
{
    /// <summary>
    /// The base of the application's MVC controllers: JSON answers for the pages' Ajax calls, whose
    /// errors have the same shape as the Web API's (an <see cref="HttpError"/>: "Message", and
    /// "ModelState" for an invalid request, the exception's details for a server error), and the
    /// signed-in user of the request.
    /// </summary>
    public abstract class MvcControllerBase : BaseController
    {
        private const string InvalidRequestMessage = "The request is invalid.";

        private IWorkContext _workContext;

        /// <summary>
        /// The signed-in user of the request, or null before sign-in.
        /// </summary>
        protected IUser CurrentUser
        {
            get
            {
                if (_workContext == null)
                {
                    _workContext = EngineContext.Current.Resolve<IWorkContext>();
                }
                return _workContext.CurrentUser;
            }
        }

        /// <summary>
        /// The content serialized as JSON, with status 200.
        /// </summary>
        protected virtual ActionResult JsonContent(object content)
        {
            return new JsonNetResult { Data = content };
        }

        /// <summary>
        /// The message as a JSON error ({"Message": ...}) with the status code; when logError is
        /// set the message is written to the error log as well.
        /// </summary>
        protected virtual ActionResult JsonError(HttpStatusCode statusCode, string message, bool logError)
        {
            if (logError)
            {
                GetLogger().ErrorFormat(message);
            }
            return new StatusJsonResult(statusCode, new HttpError(message));
        }

        /// <summary>
        /// Status 400 with the message.
        /// </summary>
        protected virtual ActionResult BadRequest(string message)
        {
            return JsonError(HttpStatusCode.BadRequest, message, false);
        }

        /// <summary>
        /// Status 400 with the errors of the model state, by key, as the Web API answers an invalid
        /// request.
        /// </summary>
        protected virtual ActionResult BadRequest(ModelStateDictionary modelState)
        {
            if (modelState == null)
            {
                throw new ArgumentNullException("modelState");
            }

            var modelStateError = new HttpError();
            foreach (var entry in modelState.Where(x => x.Value.Errors.Count > 0))
            {
                modelStateError.Add(entry.Key, entry.Value.Errors
                    .Select(e => !string.IsNullOrEmpty(e.ErrorMessage) || e.Exception == null ? e.ErrorMessage : e.Exception.Message)
                    .ToArray());
            }

            var error = new HttpError(InvalidRequestMessage);
            error.Add(HttpErrorKeys.ModelStateKey, modelStateError);
            return new StatusJsonResult(HttpStatusCode.BadRequest, error);
        }

        /// <summary>
        /// Status 400 with the errors of an operation, given as model errors of no key.
        /// </summary>
        protected virtual ActionResult BadRequest(IEnumerable<EntityError> errors)
        {
            var modelState = new ModelStateDictionary();
            foreach (var error in errors ?? Enumerable.Empty<EntityError>())
            {
                modelState.AddModelError(string.Empty, error.Message);
            }
            return BadRequest(modelState);
        }

        /// <summary>
        /// Status 500 with the exception's message, type and stack trace.
        /// </summary>
        protected virtual ActionResult InternalServerError(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            return new StatusJsonResult(HttpStatusCode.InternalServerError, new HttpError(exception, true));
        }

        /// <summary>
        /// Status 500 with the message.
        /// </summary>
        protected virtual ActionResult InternalServerError(string message)
        {
            return JsonError(HttpStatusCode.InternalServerError, message, false);
        }

        /// <summary>
        /// Writes the exception (type, message and stack trace) to the error log, under this
        /// controller's name.
        /// </summary>
        protected virtual void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            GetLogger().ErrorFormat(exception.ToString());
        }

        private ILogger GetLogger()
        {
            var factory = LogManager.LogFactory ?? new TextLoggerFactory();
            return factory.GetLogger(GetType());
        }

        /// <summary>
        /// A JSON answer with a status code other than 200.
        /// </summary>
        private sealed class StatusJsonResult : JsonNetResult
        {
            private readonly HttpStatusCode _statusCode;

            public StatusJsonResult(HttpStatusCode statusCode, object data)
            {
                _statusCode = statusCode;
                Data = data;
            }

            public override void ExecuteResult(ControllerContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                var response = context.HttpContext.Response;
                response.StatusCode = (int)_statusCode;
                // Don't let IIS replace the error answer with its own page
                response.TrySkipIisCustomErrors = true;

                base.ExecuteResult(context);
            }
        }
    }
}
