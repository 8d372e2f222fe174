/*
 * Registers MVC and Web API controllers with the Autofac builder, first from every assembly the
 * build manager lists as referenced, then again from this web assembly, located through
 * HomeController, so its controllers are registered even if that list leaves it out.
 */
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Integration.Mvc;
using Autofac.Integration.WebApi;
using Dravafen.Common.Utility;
using Dravafen.Web.Frame.Infrastructure;
using System.Web.Compilation;
using System.Web.Http.Filters;
using Dravafen.Web.Frame;
using FluentFTP;

namespace Dravafen.Automotive.WebClient
{
	public class DependencyRegistrar : IDependencyRegistrar
	{

		public virtual void Register(ContainerBuilder builder, ITypeFinder typeFinder)
		{
			var referencedAssemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToArray();
			builder.RegisterControllers(referencedAssemblies);

			//force local assembly scan in case webapi is respository referred
			builder.RegisterControllers(typeof (Controllers.HomeController).Assembly);
			builder.RegisterApiControllers(typeof (Controllers.HomeController).Assembly);

			builder.RegisterApiControllers(referencedAssemblies);
		}

	    public int Order
	    {
	        get { return 0; }
	    }
	}
}
