using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Dravafen.Common.Domain;
using Dravafen.Common.Security;

namespace Dravafen.Web.Frame.Http
{
    /// <summary>
    /// The base of the application's Web API controllers: results answered as JSON, the errors of
    /// an operation answered as an invalid request, and the user manager, work context and
    /// signed-in user of the request.
    /// </summary>
    public abstract class AdvancedApiController : ApiController
    {
        private IUserManager _userManager;
        private IWorkContext _workContext;

        /// <summary>
        /// The user manager of the request.
        /// </summary>
        protected IUserManager UserManager
        {
            get
            {
                if (_userManager == null)
                {
                    _userManager = EngineContext.Current.Resolve<IUserManager>();
                }
                return _userManager;
            }
        }

        /// <summary>
        /// Who the request acts for.
        /// </summary>
        protected IWorkContext WorkContext
        {
            get
            {
                if (_workContext == null)
                {
                    _workContext = EngineContext.Current.Resolve<IWorkContext>();
                }
                return _workContext;
            }
        }

        /// <summary>
        /// The signed-in user of the request, or null before sign-in.
        /// </summary>
        protected IUser CurrentUser
        {
            get { return WorkContext.CurrentUser; }
        }

        /// <summary>
        /// The content serialized as JSON (with the configuration's JSON formatter), with status 200.
        /// </summary>
        protected virtual IHttpActionResult Content<T>(T content)
        {
            var formatter = Configuration != null && Configuration.Formatters.JsonFormatter != null
                ? Configuration.Formatters.JsonFormatter
                : new JsonMediaTypeFormatter();
            return Content(HttpStatusCode.OK, content, formatter);
        }

        /// <summary>
        /// Status 400 with the errors of an operation, given as model errors of no key, as an
        /// invalid request is answered.
        /// </summary>
        protected virtual IHttpActionResult BadRequest(IEnumerable<EntityError> errors)
        {
            return BadRequest((errors ?? Enumerable.Empty<EntityError>()).Select(x => x.Message));
        }

        /// <summary>
        /// Status 400 with the error messages (such as an identity result's), given as model errors
        /// of no key, as an invalid request is answered.
        /// </summary>
        protected virtual IHttpActionResult BadRequest(IEnumerable<string> errors)
        {
            var modelState = new ModelStateDictionary();
            foreach (var error in errors ?? Enumerable.Empty<string>())
            {
                modelState.AddModelError(string.Empty, error);
            }
            return BadRequest(modelState);
        }
    }
}
