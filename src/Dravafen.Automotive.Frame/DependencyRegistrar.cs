/*
 * Sets up the Autofac container for the web application. It scans the assemblies that the ASP.NET
 * build system references for MVC and Web API controllers, sends both controller creation paths
 * through one factory type, and registers the OWIN, Identity, logging, localization, settings,
 * mail, permission and domain services. Most services are scoped per HTTP request, so everything
 * resolved during one request shares one instance. Autofac lets the last registration of a service
 * win, so a service that the Entity Framework helper registers and that is also registered below
 * resolves to the later registration.
 */
using Autofac;
using Autofac.Core;
using Autofac.Integration.Mvc;
using Autofac.Integration.WebApi;
using Dravafen.Automotive.Common;
using Dravafen.Automotive.Common.Localization;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Automotive.Common.Security;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Automotive.Frame.Auto;
using Dravafen.Automotive.Frame.Common;
using Dravafen.Automotive.Frame.Configuration;
using Dravafen.Automotive.Frame.Infrastructure;
using Dravafen.Automotive.Frame.Jobs;
using Dravafen.Automotive.Frame.Localization;
using Dravafen.Automotive.Frame.Logging;
using Dravafen.Automotive.Frame.Mail;
using Dravafen.Automotive.Frame.Medias;
using Dravafen.Automotive.Frame.Security;
using Dravafen.Common.Caching;
using Dravafen.Common.Configuration;
using Dravafen.Common.Localization;
using Dravafen.Common.Logging;
using Dravafen.Common.Security;
using Dravafen.Common.Utility;
using Dravafen.Web.Frame.Entity;
using Dravafen.Web.Frame.Infrastructure;
using Dravafen.Web.Frame.Mvc.Controllers;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security.DataProtection;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.Http.Dispatcher;
using System.Web.Mvc;
namespace Dravafen.Automotive.Frame
{
    public class DependencyRegistrar : IDependencyRegistrar
    {
        public virtual void Register(ContainerBuilder builder,ITypeFinder typeFinder)
        {
            // These are the assemblies the ASP.NET build manager knows of, including the bin
            // folder; only controllers inside them get registered.
            var assemblies= BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToArray();


            // The same type is registered as two separate components, so MVC and Web API each get
            // their own factory, and a new one is built on every resolve.
            builder.RegisterType<InternalControllerFactory>().As<IControllerFactory>();

            builder.RegisterType<InternalControllerFactory>().As<IHttpControllerActivator>();

            builder.RegisterControllers(assemblies);
            builder.RegisterApiControllers(assemblies);

            // The authentication manager and the user manager below are built from this OWIN
            // context of the current ASP.NET request.
            builder.Register(ctx => HttpContext.Current.GetOwinContext()).As<IOwinContext>().InstancePerRequest();

            builder.Register(c => c.Resolve<IOwinContext>().Authentication).As<Microsoft.Owin.Security.IAuthenticationManager>().InstancePerRequest();

            builder.RegisterType<ApplicationUserStore>().AsImplementedInterfaces().InstancePerRequest();

            // This one registration is exposed under both types, so within a request both resolve
            // to the same instance.
            builder.Register(c=>ApplicationUserManager.Create(c.Resolve<IdentityFactoryOptions<ApplicationUserManager>>(),c.Resolve<IOwinContext>())).As<ApplicationUserManager>()
                .As<IUserManager>().InstancePerRequest();

            // No lifetime is given, so every resolve builds new options with a new DPAPI provider
            // for the given application name.
            builder.Register<IdentityFactoryOptions<ApplicationUserManager>>(c => new IdentityFactoryOptions<ApplicationUserManager>()
            {
                DataProtectionProvider = new DpapiDataProtectionProvider("CoolProject")
            });

            builder.RegisterType<DatabaseLogger>().As<ILogger>().InstancePerRequest();

            builder.RegisterType<GenericAttributeService>().As<IGenericAttributeService>().InstancePerRequest();

            builder.RegisterType<LocalizationService>().As<ILocalizedResourceProvider>().InstancePerRequest();


            DependencyHelper.RegisterEfDependencies(builder,typeFinder);

            // The cache argument is filled from the ICacheManager registered under this name, not
            // from the default ICacheManager.
            builder.RegisterType<SettingService>().WithParameter(ResolvedParameter.ForNamed<ICacheManager>("project_cache_static")).As<ISettingService>().InstancePerRequest();

            builder.RegisterType<EmailService>().As<IEmailService>().InstancePerRequest();

            builder.RegisterType<PermissionService>().As<IPermissionService>().InstancePerRequest();

            builder.RegisterType<LoggerService>().As<ILoggerService>().InstancePerRequest();

            builder.RegisterType<CompanyService>().As<ICompanyService>().InstancePerRequest();

            builder.RegisterType<ItemService>().As<IItemService>().InstancePerRequest();

            builder.RegisterType<MediaService>().As<IMediaService>().InstancePerRequest();

            builder.RegisterType<PartnerService>().As<IPartnerService>().InstancePerRequest();

            builder.RegisterType<LanguageService>().As<ICultureService>().As<ILanguageService>().InstancePerRequest();

            // This registration is separate from the ILocalizedResourceProvider registration
            // above, so resolving both interfaces in one request yields two instances.
            builder.RegisterType<LocalizationService>().As<ILocalizationService>().InstancePerRequest();

            builder.RegisterType<UserActivityService>().As<IUserActivityService>().InstancePerRequest();

            // One instance is shared across the whole container and all requests.
            builder.RegisterType<CopyImagesToCloud>().As<CopyImagesToCloud>().SingleInstance();
           
        }

        /// <summary>
        /// The value is fixed at 0, and the property is not virtual, so a subclass cannot change
        /// it.
        /// </summary>
        public int Order
        {
            get { return 0; }
        }
    }
}
