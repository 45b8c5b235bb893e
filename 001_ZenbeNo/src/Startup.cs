/*
 * Configures the Web API pipeline for the self-hosted server: CORS, the controller's attribute
 * routes, and a conventional api/{controller}/{id} route.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace ZenbeNo
{
    class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            var config = new HttpConfiguration();
            config.EnableCors();
            config.MapHttpAttributeRoutes();
            // If mapping the route throws, the message goes to the Windows event log and UseWebApi
            // is skipped, so the server serves no API.
            try
            {
                config.Routes.MapHttpRoute("DefaultApi",
                "api/{controller}/{id}",
                new { id = RouteParameter.Optional });
                appBuilder.UseWebApi(config);
            }
            catch (Exception ex) { System.Diagnostics.EventLog.WriteEntry("ZalvimexPOS.WindowsService","Startup:"+ ex.Message); }
        }

        private Type valuesControllerType = typeof(ApiServiceController);
    }
}
