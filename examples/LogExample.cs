using System;
using Cylatra;

namespace Examples
{
    /// <summary>
    /// Writes a line at each level and a failing Assert to System/Logs/examples.log.txt beside the program.
    /// </summary>
    public static class LogExample
    {
        public static void Run()
        {
            Log.Init();
            AppDomain.CurrentDomain.UnhandledException += Log.CurrentDomain_NonUI_UnhandledException;
            foreach (Log.MessageType level in Enum.GetValues(typeof(Log.MessageType)))
                Log.Write("example line at " + level, level, typeof(LogExample));
            Log.Assert(false, "example assert failed");
            Console.WriteLine("logged to " + AppDomain.CurrentDomain.BaseDirectory + "System/Logs/");
        }
    }
}
