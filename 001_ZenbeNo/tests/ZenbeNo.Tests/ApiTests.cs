/*
 * Each test starts the OWIN web app from Startup on a free loopback port and sends real HTTP
 * requests to it with HttpClient. One test checks that the display call returns the names of all
 * screens and allows any origin. The other posts models to the update call and reads the result
 * back from the window's static GlobalClass.model field through reflection. It also checks which
 * origins and bodies are refused, and that a refused request leaves the field as it was.
 */
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ZenbeNo.Tests
{
    public class ApiTests
    {
        /// <summary>
        /// Binding to port 0 lets the system choose an unused port. The listener is stopped right
        /// away so that WebApp.Start can bind the same number.
        /// </summary>
        private static int freePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        [Fact]
        public async Task DisplayListsTheScreensNames()
        {
            int port = freePort();
            using (WebApp.Start<Startup>("http://127.0.0.1:" + port + "/"))
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:" + port + "/api/Service/display");
                request.Headers.Add("Origin", "http://pos.example");
                var response = await client.SendAsync(request);

                // The expected text is built the same way the answer is: each screen's DeviceName
                // with its backslashes removed, joined with no separator. NotEmpty makes sure the
                // comparison is not between two empty strings.
                string names = string.Concat(System.Windows.Forms.Screen.AllScreens.Select(s => s.DeviceName.Replace("\\", "")));
                Assert.NotEmpty(names);
                Assert.Equal(names, JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
                // The request carries an Origin header so the CORS answer is present, and it must
                // be exactly "*".
                Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            }
        }

        [Fact]
        public async Task UpdateHandsReadableModelsFromThePosToTheWindow()
        {
            int port = freePort();
            using (WebApp.Start<Startup>("http://127.0.0.1:" + port + "/"))
            using (var client = new HttpClient())
            {
                // A null origin or body leaves the header or the content out entirely, so the
                // helper can also send an update with no Origin or with no body at all.
                async Task<HttpStatusCode> update(string origin, string body, string contentType)
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + port + "/api/Service/update");
                    if (origin != null)
                        request.Headers.Add("Origin", origin);
                    if (body != null)
                        request.Content = new StringContent(body, Encoding.UTF8, contentType);
                    return (await client.SendAsync(request)).StatusCode;
                }

                // The data field is itself a JSON text inside the model, so the inner array
                // travels as a string within the outer object.
                string order = JsonConvert.SerializeObject(new { template = "NewOrder", data = "[{\"name\":\"Çay\",\"quantity\":\"2\",\"amount\":20,\"servicetype\":\"Salon\"}]" });
                Assert.Equal(HttpStatusCode.OK, await update("http://pos.example", order, "application/json"));
                // Looked up once the action has run: under Mono, which has no WPF, the window's
                // nested class loads only through ZenbeNo's own code.
                var global = typeof(Startup).Assembly.GetType("ZenbeNo.MainWindow+GlobalClass").GetField("model");
                // The field is static, so it is read with a null instance.
                Assert.Equal("NewOrder", ((model)global.GetValue(null)).template);
                // A request with no Origin header is accepted.
                Assert.Equal(HttpStatusCode.OK, await update(null, "{\"template\":\"Main\"}", "application/json"));
                Assert.Equal("Main", ((model)global.GetValue(null)).template);

                // Another page may not end the program, even with a form that needs no preflight.
                Assert.Equal(HttpStatusCode.Forbidden, await update("http://other.example", "template=Exit", "application/x-www-form-urlencoded"));
                // Data the window can't read, or no model at all, would end the program too.
                Assert.Equal(HttpStatusCode.BadRequest, await update(null, "{\"template\":\"NewOrder\",\"data\":\"Çay x2\"}", "application/json"));
                Assert.Equal(HttpStatusCode.BadRequest, await update(null, "{\"template\":\"Slider\"}", "application/json"));
                Assert.Equal(HttpStatusCode.BadRequest, await update(null, null, null));
                // The field still holds "Main" from the last accepted update, so none of the three
                // refused requests changed it.
                Assert.Equal("Main", ((model)global.GetValue(null)).template);
            }
        }
    }
}
