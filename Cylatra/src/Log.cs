/*
 * Builds a log4net configuration from an embedded text resource, rewrites its log file name and
 * folder, and applies it through XmlConfigurator. Callers then write through static Write and
 * Assert, which fetch a log4net logger into a thread-static field and call the ILog method
 * matching the MessageType. The two exception handlers turn unhandled UI and non-UI exceptions
 * into Error and Fatal entries.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using log4net.Config;
using System.Threading;

namespace Cylatra
{
    /// <summary>
    /// 日志操作（log4net）
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 日志信息类型
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// DoLog maps each member to the ILog method of the same name.
            /// </summary>
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }

        /// <summary>
        /// 记录日志方式
        /// </summary>
        public enum LogMode
        {
            /// <summary>
            /// 记录错误信息
            /// </summary>
            Error = 0,
            /// <summary>
            /// 记录成功信息
            /// </summary>
            Success = 1,
            /// <summary>
            /// 记录提示信息
            /// </summary>
            Information = 2
        }

        #region Members
        //log仓库名称
        private const string LOG_REPOSITORY = "Default";

        /// <summary>
        /// ThreadStatic gives each thread its own slot, and both DoLog overloads overwrite it
        /// before use.
        /// </summary>
        [ThreadStatic]
        private static log4net.ILog m_log;
        #endregion

        #region Constructors
        /// <summary>
        /// Every member is static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private Log()
        {

        }
        #endregion

        #region Public Functions
        #region SetConfig Functions
        /// <summary>
        /// 初始化Log配置
        /// </summary>
        public static void Init()
        {
            // GetManifestResourceStream returns null when no resource has this name, so the Length
            // read below would throw.
            Stream streamConfig = Assembly.GetExecutingAssembly().GetManifestResourceStream("Cylatra.config.txt");

            Byte[] bytes = new Byte[streamConfig.Length];
            streamConfig.Read(bytes, 0, Convert.ToInt32(streamConfig.Length));
            streamConfig.Close();

            // The resource bytes are decoded as UTF-8 so the placeholders below can be replaced as
            // plain text.
            string strConfig = Encoding.UTF8.GetString(bytes);
            //全路径
            string fileFullName = AppDomain.CurrentDomain.FriendlyName.Replace(".vshost.exe", "").Replace(".exe", "");
            // For example, a friendly name of "App.vshost.exe" or "App.exe" becomes "App", so
            // every "log.txt" in the config becomes "App.log.txt".
            string strConfigNew = strConfig.Replace("log.txt", fileFullName + ".log.txt");
            //linux路径
            strConfigNew = strConfigNew.Replace(@"\\", Path.DirectorySeparatorChar.ToString());
            //debug
            if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "RunTime"))
            {
                // This runs after the double-backslash collapse, so the pattern uses the path
                // separator that the collapse left, and would not match the raw config text.
                strConfigNew = strConfigNew.Replace(Path.Combine("System", "Logs") + Path.DirectorySeparatorChar, Path.Combine("RunTime", "Logs") + Path.DirectorySeparatorChar);
            }

            // The rewritten text is fed back from memory, so log4net reads the edited
            // configuration rather than any file on disk.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strConfigNew));
            XmlConfigurator.Configure(stream);
            stream.Close();
        }

        /// <summary>
        /// Unlike the parameterless Init, this one replaces the folder unconditionally and uses
        /// LogName as the whole file name rather than prefixing the application name.
        /// </summary>
        public static void Init(string FolderName, string LogName)
        {
            Stream streamConfig = Assembly.GetExecutingAssembly().GetManifestResourceStream("Cylatra.config.txt");

            Byte[] bytes = new Byte[streamConfig.Length];
            streamConfig.Read(bytes, 0, Convert.ToInt32(streamConfig.Length));
            streamConfig.Close();

            string strConfig = Encoding.UTF8.GetString(bytes);
            // Replace swaps every occurrence of "log.txt", including inside longer names in the
            // config.
            string strConfigNew = strConfig.Replace("log.txt", LogName);
            //linux路径
            strConfigNew = strConfigNew.Replace(@"\\", Path.DirectorySeparatorChar.ToString());
            // FolderName replaces the default folder. The result always ends with the path
            // separator, so FolderName should not end with one.
            strConfigNew = strConfigNew.Replace(Path.Combine("System", "Logs") + Path.DirectorySeparatorChar, FolderName + Path.DirectorySeparatorChar);
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strConfigNew));
            XmlConfigurator.Configure(stream);
            stream.Close();
        }
        #endregion

        #region Write Functions
        /// <summary>
        /// This overload goes through the two-argument DoLog, the only path that swallows logging
        /// errors.
        /// </summary>
        public static void Write(string message, MessageType messageType)
        {
            DoLog(message, messageType);
        }

        public static void Write(string message, MessageType messageType, Type type)
        {
            // Passing null for the exception logs the message alone.
            DoLog(message, messageType, null, type);
        }

        public static void Write(string message, MessageType messageType, Exception ex)
        {
            // Type.GetType("System.Object") resolves to typeof(object), so these entries use the
            // logger named after System.Object.
            DoLog(message, messageType, ex, Type.GetType("System.Object"));
        }

        public static void Write(string message, MessageType messageType, Exception ex, Type type)
        {
            DoLog(message, messageType, ex, type);
        }

        #endregion

        #region Localize Functions
        public static void Assert(bool condition, string message)
        {
            Assert(condition, message, Type.GetType("System.Object"));
        }
        public static void Assert(bool condition, string message, Type type)
        {
            // Assert never throws; a false condition only produces an Info entry, and true writes
            // nothing.
            if (condition == false)
                Write(message, MessageType.Info, type);
        }

        #endregion
        #endregion

        #region Private Functions
        private static void DoLog(string message, MessageType messageType)
        {
            // The empty catch discards any exception from GetLogger or the appenders, so a logging
            // failure never reaches the caller.
            try
            {
                m_log = LogManager.GetLogger("");
                switch (messageType)
                {

                    case MessageType.Debug:
                        m_log.Debug(message);
                        break;
                    case MessageType.Info:
                        m_log.Info(message);
                        break;
                    case MessageType.Warn:
                        m_log.Warn(message);
                        break;
                    case MessageType.Error:
                        m_log.Error(message);
                        break;
                    case MessageType.Fatal:
                        m_log.Fatal(message);
                        break;
                    default:
                        break;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// This overload has no try/catch, so failures from GetLogger or the appenders propagate to
        /// the caller of Write.
        /// </summary>
        private static void DoLog(string message, MessageType messageType, Exception ex, Type type)
        {
            // Each call replaces this thread's m_log, so its value is only meaningful within
            // the current call.
            m_log = LogManager.GetLogger(type);

            switch (messageType)
            {

                case MessageType.Debug:
                    m_log.Debug(message, ex);
                    break;
                case MessageType.Info:
                    m_log.Info(message, ex);
                    break;
                case MessageType.Warn:
                    m_log.Warn(message, ex);
                    break;
                case MessageType.Error:
                    m_log.Error(message, ex);
                    break;
                case MessageType.Fatal:
                    m_log.Fatal(message, ex);
                    break;
                // An int cast to MessageType outside the five members falls through here and
                // writes nothing.
                default:
                    break;
            }
        }
        #endregion

        #region UI异常处理
        /// <summary>
        /// The signature fits ThreadExceptionEventHandler, so it can be attached to a Windows Forms
        /// ThreadException event.
        /// </summary>
        public static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            var exception = e.Exception;

            // A null exception is ignored rather than logged as an empty entry.
            if (exception == null)
                return;

            Log.Write("UI Exception:"
                , Log.MessageType.Error
                , exception);
        }
        #endregion

        #region No-UI异常处理
        /// <summary>
        /// The signature fits UnhandledExceptionEventHandler, so it can be attached to
        /// AppDomain.UnhandledException.
        /// </summary>
        public static void CurrentDomain_NonUI_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object, so the as-cast yields null for thrown values that
            // are not Exceptions.
            var exception = e.ExceptionObject as Exception;

            if (exception == null)//非System.Exception类的异常
                return;

            // For example, a terminating failure gives the message "No-UI
            // Exception:(IsTerminating:True)", since bool converts to "True" or "False".
            Log.Write("No-UI Exception:(IsTerminating:" + e.IsTerminating + ")"
                , Log.MessageType.Fatal
                , exception);
        }
        #endregion
    }
}
