using SpiderInterface;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

namespace PluginSample
{
    /// <summary>
    /// Writes to the console only; the result dictionary is left untouched.
    /// </summary>
    public class Plugin2 : IResultProcesser
    {
        public void Process(ResponseEntry response, Dictionary<string, string> result)
        {
            Console.WriteLine("Process：" + response.Url);
            // Matches only a lowercase "<title>" tag without attributes; the title is printed
            // only when the page has one.
            Match m = Regex.Match(response.RawText, "<title>(?<t>[^<]*)");
            if (m.Success)
            {
                Console.WriteLine(m.Groups["t"].Value);
            }
        }
    }
}
