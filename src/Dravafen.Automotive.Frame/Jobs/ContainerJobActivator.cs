/*
 * Lets Hangfire create job instances by resolving each job type from the application's dependency
 * container.
 */
using Dravafen.Web.Frame;
using Hangfire;

namespace Dravafen.Automotive.Frame.Jobs
{
    using System;

    public class ContainerJobActivator : JobActivator
    {
        public override object ActivateJob(Type type)
        {
            return EngineContext.Current.Resolve(type);
        }
    }
}
