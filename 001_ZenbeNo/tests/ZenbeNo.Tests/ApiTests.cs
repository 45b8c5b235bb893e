using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace ZenbeNo.Tests
{
    public class ApiTests
    {
        [Fact]
        public async Task DisplayListsTheScreensNames()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (WebApp.Start<Startup>("http://127.0.0.1:" + port + "/"))
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:" + port + "/api/Service/display");
                request.Headers.Add("Origin", "http://pos.example");
                var response = await client.SendAsync(request);

                string names = string.Concat(System.Windows.Forms.Screen.AllScreens.Select(s => s.DeviceName.Replace("\\", "")));
                Assert.NotEmpty(names);
                Assert.Equal(names, JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
                Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            }
        }
    }
}
