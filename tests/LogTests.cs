/*
 * Each test points Log at a file in a new temporary folder, runs some writes, reads the whole file
 * back and checks the level names, logger type names and exception text. The assembly attribute
 * turns off parallel test runs because Log, DogUSB's status handler and WebRequest.DefaultWebProxy
 * are shared across the whole process.
 */
using System;
using System.IO;
using System.Threading;
using Cylatra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LogTests
    {
        private static string Logged(Action write)
        {
            // A GUID-named folder keeps each call's file apart from those of other tests and
            // earlier runs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Log.Init(folder, "test.log");
            write();
            // FileShare.ReadWrite lets the read succeed even if the logger still has the file open
            // for writing.
            using (var stream = new FileStream(Path.Combine(folder, "test.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void WriteLogsEachLevelWithExceptionAndType()
        {
            string text = Logged(() =>
            {
                Log.Write("plain debug", Log.MessageType.Debug);
                Log.Write("typed info", Log.MessageType.Info, typeof(LogTests));
                Log.Write("warn with error", Log.MessageType.Warn, new InvalidOperationException("boom"));
                Log.Write("typed error", Log.MessageType.Error, new ArgumentException("bad"), typeof(LogTests));
                Log.Write("plain fatal", Log.MessageType.Fatal);
            });
            // An untyped Debug line has no logger name to match on, so the test only checks that
            // DEBUG comes before the message.
            Assert.Contains("DEBUG", text.Substring(0, text.IndexOf("plain debug")));
            Assert.Contains("INFO  Tests.LogTests - typed info", text);
            // Writes without a type are expected under System.Object, and the two spaces after
            // WARN and INFO show the level is padded to five characters.
            Assert.Contains("WARN  System.Object - warn with error", text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            Assert.Contains("ERROR Tests.LogTests - typed error", text);
            Assert.Contains("System.ArgumentException: bad", text);
            Assert.Contains("FATAL", text.Substring(text.IndexOf("typed error")));
        }

        [Fact]
        public void AssertLogsOnlyFalseConditionsAtInfo()
        {
            string text = Logged(() =>
            {
                Log.Assert(true, "holds");
                Log.Assert(false, "broken");
            });
            Assert.DoesNotContain("holds", text);
            // A failed Assert is expected to be logged at INFO, and a passing one not at all.
            Assert.Contains("INFO", text);
            Assert.Contains("broken", text);
        }

        [Fact]
        public void ExceptionHandlersLogAtErrorAndFatal()
        {
            string text = Logged(() =>
            {
                // A null sender is accepted; the UI handler is expected to log at ERROR, and the
                // unhandled-exception handler at FATAL with the IsTerminating flag in the text.
                Log.Application_ThreadException(null, new ThreadExceptionEventArgs(new Exception("ui failed")));
                Log.CurrentDomain_NonUI_UnhandledException(null, new UnhandledExceptionEventArgs(new Exception("worker failed"), true));
            });
            Assert.Contains("ERROR System.Object - UI Exception:", text);
            Assert.Contains("ui failed", text);
            Assert.Contains("FATAL System.Object - No-UI Exception:(IsTerminating:True)", text);
            Assert.Contains("worker failed", text);
        }
    }
}
