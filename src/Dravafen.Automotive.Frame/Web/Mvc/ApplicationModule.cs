/*
 * HTTP module that subscribes a handler to the PreSendRequestHeaders event; the handler and
 * Dispose have empty bodies, so responses pass through unchanged.
 */
using System;
using System.Web;

namespace Dravafen.Automotive.Frame.Web.Mvc
{
    public class ApplicationModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.PreSendRequestHeaders += OnPreSendRequestHeaders;
        }

        public void Dispose()
        {
            
        }

        void OnPreSendRequestHeaders(object sender, EventArgs e)
        {
                
        }
    }
}
