/*
 * The static constructor runs TranslateService.Program.Serve on a free loopback port and makes it
 * the default proxy for the whole process, so the plugin's HTTP posts go there. The service
 * answers each line as "[from>to] line", so the markers on a field show which steps it went
 * through. Processed runs the plug-in on the dictionary it is given and returns that same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cylatra.Http;
using Xunit;

namespace Tests
{
    /// <summary>
    /// plugin.Process as the spider calls it, with the translation service's stand-in as the proxy.
    /// </summary>
    public class TranslationTests
    {
        private static readonly string NL = Environment.NewLine;

        static TranslationTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // IsBackground keeps the endless Serve loop from holding the test process open.
            new Thread(() => TranslateService.Program.Serve(listener)) { IsBackground = true }.Start();
            // Port 0 asked the OS for a free port, and LocalEndpoint reads back the port it chose.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        }

        private static Dictionary<string, string> Processed(Dictionary<string, string> result)
        {
            new 百度翻译.plugin().Process(new SpiderInterface.ResponseEntry { Url = "http://example.test/", RawText = "" }, result);
            return result;
        }

        [Fact]
        public void DefaultTranslatesOnlyContentFromChineseToEnglish()
        {
            // With no 翻译标签, only 内容 is translated, from zh to en, and the result ends with a
            // newline.
            var result = Processed(new Dictionary<string, string> { { "内容", "你好" }, { "标题", "标题" } });
            Assert.Equal("[zh>en] 你好" + NL, result["内容"]);
            Assert.Equal("标题", result["标题"]);
        }

        [Fact]
        public void NamedFieldsPassEachStepOfTheDirection()
        {
            var result = Processed(new Dictionary<string, string>
            {
                { "内容", "你好" }, { "标题", "\"早\"" }, { "翻译标签", "标题, 内容, 没有" }, { "翻译方向", "zh>en>ja" }
            });
            // "zh>en>ja" runs two passes, zh>en and then en>ja, so the markers stack with the last
            // step outermost; the quotes in 标题 come back unchanged.
            Assert.Equal("[en>ja] [zh>en] 你好" + NL, result["内容"]);
            Assert.Equal("[en>ja] [zh>en] \"早\"" + NL, result["标题"]);
            // A listed name with no field in the result is skipped, not added.
            Assert.False(result.ContainsKey("没有"));
        }

        [Fact]
        public void DirectionWithoutSourceLanguageIsIgnored()
        {
            // A direction with no source language is expected to fall back to the default zh>en.
            var result = Processed(new Dictionary<string, string> { { "内容", "你好" }, { "翻译方向", ">ja" } });
            Assert.Equal("[zh>en] 你好" + NL, result["内容"]);
        }

        [Fact]
        public void TagsStayWhereTheyStood()
        {
            // Text wrapped in a single tag is translated in place, and no newline is added.
            var result = Processed(new Dictionary<string, string> { { "内容", "<p>你好</p>" }, { "标题", "<b>b</b>" }, { "翻译标签", "内容,标题" } });
            Assert.Equal("<p>[zh>en] 你好</p>", result["内容"]);
            Assert.Equal("<b>[zh>en] b</b>", result["标题"]);
            result = Processed(new Dictionary<string, string> { { "内容", "<br>你好" }, { "标题", "早<br>你好" }, { "翻译标签", "内容,标题" } });
            // <br> splits the text into lines: "早<br>你好" gives "[zh>en] 早", a newline, then
            // "<br>[zh>en] 你好" and a newline, with each <br> kept at the start of the piece after
            // it.
            Assert.Equal("<br>[zh>en] 你好" + NL, result["内容"]);
            Assert.Equal("[zh>en] 早" + NL + "<br>[zh>en] 你好" + NL, result["标题"]);
        }

        [Fact]
        public void FailedRequestLeavesResHtmlEmptyAndTheFieldAsItWas()
        {
            // The test expects a request to port 1 on loopback to fail, and ResHtml to be ""
            // rather than null.
            HttpProc http = new HttpProc { Address = "http://127.0.0.1:1/" };
            http.Proc();
            Assert.Equal("", http.ResHtml);
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // With the proxy pointed at the same port, the plug-in's request fails and the field
            // has to keep its original text.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                Assert.Equal("你好", Processed(new Dictionary<string, string> { { "内容", "你好" } })["内容"]);
            }
            finally
            {
                // The proxy is put back in finally because every other test in this class shares
                // it.
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
