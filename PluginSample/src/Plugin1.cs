/*
 * Implements the two IHTTPTamper hooks by printing the request or response URL to the console,
 * prefixed with the hook's name.
 */
using SpiderInterface;
namespace PluginSample
{
    public class Plugin1 : IHTTPTamper
    {
        public void BeforeRequest(SpiderInterface.RequestEntry request)
        {
            System.Console.WriteLine("BeforeRequest：" + request.Url);
        }

        public void AfterResponse(SpiderInterface.ResponseEntry response)
        {
            System.Console.WriteLine("AfterResponse：" + response.Url);
        }
    }
}
