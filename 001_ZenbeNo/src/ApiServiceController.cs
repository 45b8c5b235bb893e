/*
 * Receives display commands over HTTP and passes them to the window. update checks the caller's
 * origin and the data, then swaps in the shared model that the window's timer reads. display
 * reports the attached screens.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;

namespace ZenbeNo
{
    [RoutePrefix("api/Service")]
    public class ApiServiceController : ApiController
    {

        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "X-My-Header")]
        [Route("update")]
        [HttpPost]
        public async Task<string> update(model model)
        {
            // A browser sends the page's origin; only the pages named in the origins setting may
            // change the display.
            if (Request.Headers.Contains("Origin") && !(ConfigurationManager.AppSettings["origins"] ?? "").Split(',').Select(o => o.Trim()).Contains(Request.Headers.GetValues("Origin").First()))
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            // The window reads the model on its own thread, where data it can't read would end
            // the program.
            if (model == null || model.template == "NewOrder" && !readable<OrderRow>(model.data) || model.template == "Slider" && !readable<Slider>(model.data))
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            // This replaces the shared reference as a whole, and the window's next tick, within
            // about 200 ms, picks it up. Templates other than NewOrder and Slider reach this line
            // without any data check.
            MainWindow.GlobalClass.model = model;
            return "";
        }

        /// <summary>
        /// Tells whether data parses as a JSON list of T with no null entries. A JSON null or any
        /// exception, such as one from malformed text, gives false.
        /// </summary>
        private static bool readable<T>(string data)
        {
            try
            {
                List<T> rows = JsonConvert.DeserializeObject<List<T>>(data);
                return rows != null && rows.All(row => row != null);
            }
            catch (Exception)
            {
                return false;
            }
        }


        [EnableCors(origins: "*", headers: "*", methods: "*", exposedHeaders: "X-My-Header")]
        [Route("display")]
        [HttpGet]
        public async Task<string> display()
        {
            string str = "";
            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;

            foreach (var screen in screens)
            {
                // Backslashes are dropped and the names run together, so \\.\DISPLAY1 and
                // \\.\DISPLAY2 give .DISPLAY1.DISPLAY2.
                str += screen.DeviceName.Replace("\\", "");
            }

            return str;
        }
    }
}
