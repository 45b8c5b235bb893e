using System;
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
            MainWindow.GlobalClass.model = model;
            return "";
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
                str += screen.DeviceName.Replace("\\", "");
            }

            return str;
        }
    }
}
