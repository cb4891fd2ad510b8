/*
 * Turns the name=value arguments into one result dictionary, loads the plug-in assembly, creates
 * each exported class that implements any of the three spider interfaces and hands it the URL and
 * the page text. The same dictionary goes to every result processer in the order the types come
 * back, so a later plug-in sees the fields an earlier one changed, and it is printed once all have
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SpiderInterface;

namespace Examples
{
    /// <summary>
    /// Plays the spider's part: "host PLUGIN.dll URL PAGE-FILE name=value ..." loads the plug-in
    /// assembly, calls each plug-in as the spider does, then prints the result fields.
    /// </summary>
    public static class HostExample
    {
        /// <summary>
        /// args[0] is the example name that Program.Main chose, so args[1] to args[3] are required,
        /// and fewer than four arguments throw IndexOutOfRangeException.
        /// </summary>
        public static void Run(string[] args)
        {
            string url = args[2];
            string page = File.ReadAllText(args[3]);
            Dictionary<string, string> result = new Dictionary<string, string>();
            for (int index = 4; index < args.Length; index++)
            {
                // The split is at the first '=', so "a=b=c" gives key "a" and value "b=c"; a
                // repeated name keeps its last value, and an argument with no '=' makes
                // Substring(0, -1) throw.
                int equals = args[index].IndexOf('=');
                result[args[index].Substring(0, equals)] = args[index].Substring(equals + 1);
            }

            foreach (Type type in Assembly.LoadFrom(args[1]).GetExportedTypes())
            {
                // Interfaces, abstract classes and classes that implement none of the three are
                // skipped; Activator.CreateInstance needs a public parameterless constructor.
                if (!type.IsClass || type.IsAbstract || !(typeof(IHTTPTamper).IsAssignableFrom(type)
                    || typeof(IResultProcesser).IsAssignableFrom(type) || typeof(IFileDownloader).IsAssignableFrom(type)))
                {
                    continue;
                }
                object plugin = Activator.CreateInstance(type);
                // A class that implements several interfaces gets every matching call, tamper
                // first, then processer, then downloader, each with new entry objects.
                if (plugin is IHTTPTamper tamper)
                {
                    tamper.BeforeRequest(new RequestEntry { Url = url });
                    tamper.AfterResponse(new ResponseEntry { Url = url, RawText = page });
                }
                if (plugin is IResultProcesser processer)
                {
                    processer.Process(new ResponseEntry { Url = url, RawText = page }, result);
                }
                if (plugin is IFileDownloader downloader)
                {
                    downloader.BeforeDownload(new RequestEntry { Url = url }, new DownloadFile());
                }
            }

            foreach (KeyValuePair<string, string> field in result)
            {
                Console.WriteLine(field.Key + "=" + field.Value);
            }
        }
    }
}
