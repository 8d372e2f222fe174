using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Mvc;

namespace Dravafen.Web.Frame
{
    /// <summary>
    /// The web application: at start the engine builds the container, the areas are registered,
    /// views are found whatever the case of the URL, and MVC and Web API make their controllers
    /// through the container; at the end of each
    /// request the request's services are disposed.
    /// </summary>
    public class MvcApp : HttpApplication
    {
        protected void Application_Start()
        {
            EngineContext.Initialize();
            AreaRegistration.RegisterAllAreas();
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new Mvc.CaseInsensitiveRazorViewEngine());
            ControllerBuilder.Current.SetControllerFactory(EngineContext.Current.Resolve<IControllerFactory>());
            GlobalConfiguration.Configuration.Services.Replace(typeof(IHttpControllerActivator), EngineContext.Current.Resolve<IHttpControllerActivator>());
        }

        protected void Application_EndRequest()
        {
            EngineContext.Current.ContainerManager.EndScope();
        }
    }
}
