/*
 * Sends one HTTP request each time Proc runs and keeps the response body in ResHtml. Set Address,
 * and optionally Referer, WebProxy, extra RequestHeaders and StrPostdata, before calling Proc.
 * Encoding both encodes the POST body and decodes the response.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Cylatra.Http
{
    /// <summary>
    /// One HTTP request: a form POST of StrPostdata when it is set, else a GET. The body, read with
    /// Encoding, lands in ResHtml; a failed request leaves ResHtml empty.
    /// </summary>
    public class HttpProc
    {
        private WebHeaderCollection requestHeaders = new WebHeaderCollection();
        private Encoding encoding = Encoding.UTF8;
        private string resHtml = "";

        public string Address { get; set; }

        public WebHeaderCollection RequestHeaders
        {
            get { return requestHeaders; }
        }

        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }

        public string Referer { get; set; }

        public IWebProxy WebProxy { get; set; }

        public string StrPostdata { get; set; }

        public string ResHtml
        {
            get { return resHtml; }
        }

        public void Proc()
        {
            // Cleared first so that a web or I/O failure below leaves an empty string, not the
            // previous call's body.
            resHtml = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Address);
                request.Proxy = WebProxy;
                // Headers put into RequestHeaders before Proc are added to each new request.
                request.Headers.Add(requestHeaders);
                request.Referer = Referer;
                // A null StrPostdata means GET, but an empty string still sends a POST with
                // Content-Length 0.
                if (StrPostdata != null)
                {
                    byte[] postData = encoding.GetBytes(StrPostdata);
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // The length counts encoded bytes, not characters: "é" in UTF-8 gives 2 bytes.
                    request.ContentLength = postData.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(postData, 0, postData.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    resHtml = reader.ReadToEnd();
                }
            }
            catch (Exception exception) when (exception is WebException || exception is IOException)
            {
            }
        }
    }
}
