using System;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace Dravafen.Web.Mvc.ActionResults
{
    /// <summary>
    /// A wrapper result that will serialize a controller's returned object using the Newtonsoft.Json serializer before sending back to the client. 
    /// </summary>
    public class JsonNetResult : JsonResult
    {
        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            var response = context.HttpContext.Response;

            response.ContentType = !string.IsNullOrEmpty(ContentType)
              ? ContentType
              : "application/json";

            if (ContentEncoding != null)
                response.ContentEncoding = ContentEncoding;

            string json = JsonConvert.SerializeObject(Data, Formatting.Indented);
            response.Write(json);
        }
    }
}
