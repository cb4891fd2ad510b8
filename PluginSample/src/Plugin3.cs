/*
 * Implements the IFileDownloader hook by printing the request URL to the console, prefixed with
 * the hook's name.
 */
using SpiderInterface;

namespace PluginSample
{
    public class Plugin3 : IFileDownloader
    {
        public void BeforeDownload(RequestEntry request, DownloadFile downloadFile)
        {
            System.Console.WriteLine("BeforeDownload：" + request.Url);
        }
    }
}
