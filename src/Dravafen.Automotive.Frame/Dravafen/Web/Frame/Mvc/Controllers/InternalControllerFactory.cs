using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Mvc;
using System.Web.Routing;

namespace Dravafen.Web.Frame.Mvc.Controllers
{
    /// <summary>
    /// Makes MVC and Web API controllers from the lifetime scope of the current request, so that
    /// their per-request services are shared within the request.
    /// </summary>
    public class InternalControllerFactory : DefaultControllerFactory, IHttpControllerActivator
    {
        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            if (controllerType == null)
            {
                return base.GetControllerInstance(requestContext, null);
            }
            return (IController)EngineContext.Current.Resolve(controllerType);
        }

        public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor controllerDescriptor, Type controllerType)
        {
            return (IHttpController)EngineContext.Current.Resolve(controllerType);
        }
    }
}
