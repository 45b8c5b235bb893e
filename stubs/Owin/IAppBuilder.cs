// Replacement for the Owin and Microsoft.AspNet.WebApi.Owin packages, which are not served here:
// only the member that ZenbeNo calls.
using System.Web.Http;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder UseWebApi(HttpConfiguration configuration);
    }
}
