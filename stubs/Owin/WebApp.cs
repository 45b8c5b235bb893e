// Replacement for Microsoft.Owin.Hosting (not served here): serves a URL with HttpListener and hands
// each request to Web API's own HttpServer for the configuration that the startup class gives.
using Owin;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new AppBuilder();
            typeof(TStartup).GetMethod("Configuration").Invoke(Activator.CreateInstance(typeof(TStartup), true), new object[] { app });
            var invoker = new HttpMessageInvoker(new HttpServer(app.configuration));
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { break; }
                    var ignored = Serve(invoker, context);
                }
            });
            return listener;
        }

        private static async Task Serve(HttpMessageInvoker invoker, HttpListenerContext context)
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
            if (context.Request.HasEntityBody)
                request.Content = new StreamContent(context.Request.InputStream);
            foreach (string name in context.Request.Headers)
            {
                var values = context.Request.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values) && request.Content != null)
                    request.Content.Headers.TryAddWithoutValidation(name, values);
            }
            using (var response = await invoker.SendAsync(request, CancellationToken.None))
            {
                context.Response.StatusCode = (int)response.StatusCode;
                var headers = response.Content == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                foreach (var header in headers.Where(h => h.Key != "Content-Length" && h.Key != "Transfer-Encoding"))
                    context.Response.AddHeader(header.Key, string.Join(", ", header.Value));
                if (response.Content != null)
                    await response.Content.CopyToAsync(context.Response.OutputStream);
            }
            context.Response.Close();
        }

        private class AppBuilder : IAppBuilder
        {
            public HttpConfiguration configuration;

            /// <summary>
            /// Unlike Web API's UseWebApi extension, which adds a stage to the OWIN pipeline, this
            /// stub only keeps the configuration and returns the same builder; a later call
            /// replaces an earlier one, and Start reads it once after Configuration returns.
            /// </summary>
            public IAppBuilder UseWebApi(HttpConfiguration configuration)
            {
                this.configuration = configuration;
                return this;
            }
        }
    }
}
