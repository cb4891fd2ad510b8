/*
 * Calls each sample plug-in directly and compares exactly what it writes to the console. The
 * expected lines use a full-width colon after the method name, so an ASCII colon would not match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PluginSample;
using SpiderInterface;
using Xunit;

namespace Tests
{
    public class PluginSampleTests
    {
        private const string Url = "http://example.test/page";

        /// <summary>
        /// Console.Out is swapped for a StringWriter and put back in finally, so a call that throws
        /// does not leave later tests writing into the capture.
        /// </summary>
        internal static string Printed(Action call)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void Plugin1PrintsRequestAndResponseUrls()
        {
            Plugin1 plugin = new Plugin1();
            Assert.Equal("BeforeRequest：" + Url + Environment.NewLine, Printed(() => plugin.BeforeRequest(new RequestEntry { Url = Url })));
            Assert.Equal("AfterResponse：" + Url + Environment.NewLine, Printed(() => plugin.AfterResponse(new ResponseEntry { Url = Url, RawText = "" })));
        }

        [Fact]
        public void Plugin3PrintsDownloadUrl()
        {
            Assert.Equal("BeforeDownload：" + Url + Environment.NewLine, Printed(() => new Plugin3().BeforeDownload(new RequestEntry { Url = Url }, new DownloadFile())));
        }

        [Fact]
        public void Plugin2PrintsUrlAndTitleWhenThereIsOne()
        {
            Plugin2 plugin = new Plugin2();
            // Plugin2 prints the URL line and then the text inside <title>, here "Home page".
            string titled = Printed(() => plugin.Process(new ResponseEntry { Url = Url, RawText = "<html><title>Home page</title></html>" }, new Dictionary<string, string>()));
            Assert.Equal("Process：" + Url + Environment.NewLine + "Home page" + Environment.NewLine, titled);
            // With no title element only the URL line is printed.
            string untitled = Printed(() => plugin.Process(new ResponseEntry { Url = Url, RawText = "<html><body>no title</body></html>" }, new Dictionary<string, string>()));
            Assert.Equal("Process：" + Url + Environment.NewLine, untitled);
        }
    }
}
