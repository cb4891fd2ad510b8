// Stand-in for the web spider's interface library, which is not here: only the interfaces and
// entries that the plug-ins in this code base implement and read.
using System.Collections.Generic;

namespace SpiderInterface
{
    public interface IHTTPTamper
    {
        void BeforeRequest(RequestEntry request);
        void AfterResponse(ResponseEntry response);
    }

    public interface IResultProcesser
    {
        void Process(ResponseEntry response, Dictionary<string, string> result);
    }

    public interface IFileDownloader
    {
        void BeforeDownload(RequestEntry request, DownloadFile downloadFile);
    }

    public class RequestEntry
    {
        public string Url { get; set; }
    }

    public class ResponseEntry
    {
        public string Url { get; set; }
        public string RawText { get; set; }
    }

    public class DownloadFile
    {
    }
}
