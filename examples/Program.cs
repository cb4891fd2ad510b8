/*
 * Runs one example chosen by the first argument; with no arguments the empty string falls through
 * to the usage line.
 */
using System;

namespace Examples
{
    /// <summary>
    /// Runs the example named by the first argument, e.g. "examples.exe log".
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "log":
                    LogExample.Run();
                    break;
                case "host":
                    // The whole array goes on with the example name still at index 0, so
                    // HostExample reads its arguments from index 1.
                    HostExample.Run(args);
                    break;
                case "syntax":
                    SyntaxExample.Run();
                    break;
                case "dongle":
                    DongleExample.Run();
                    break;
                default:
                    Console.WriteLine("usage: examples.exe log | syntax | dongle | host PLUGIN URL PAGE [name=value ...]");
                    break;
            }
        }
    }
}
