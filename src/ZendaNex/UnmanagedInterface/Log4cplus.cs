using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    /// <summary>
    /// The agent's log. Each call appends one line (time, level, thread, calling method, text) to
    /// ZendaNex.log in the logs folder beside the assembly. Logging never throws, so it is safe
    /// from any thread and from finalizers.
    /// </summary>
    public static class Log4cplus
    {
        private static readonly Object m_Guard = new Object();

        private static readonly string m_LogFilePath = Path.Combine(
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ApplicationDefinitions.AGENT_LOG_FOLDER_NAME),
            Assembly.GetExecutingAssembly().GetName().Name + ".log");

        public static void DEBUG_LogMessage(string a_Message) { WriteLine("DEBUG", a_Message); }

        public static void INFO_LogMessage(string a_Message) { WriteLine("INFO", a_Message); }

        public static void WARN_LogMessage(string a_Message) { WriteLine("WARN", a_Message); }

        public static void ERROR_LogMessage(string a_Message) { WriteLine("ERROR", a_Message); }

        /// <summary>
        /// Messages that must be kept whatever the log level is.
        /// </summary>
        public static void Persistent_LogMessage(string a_Message) { WriteLine("PERSISTENT", a_Message); }

        private static void WriteLine(string a_Level, string a_Message)
        {
            try
            {
                MethodBase pCaller = new StackFrame(2, false).GetMethod();
                string szCaller = (pCaller == null) ? string.Empty : string.Format("{0}::{1}", pCaller.DeclaringType == null ? string.Empty : pCaller.DeclaringType.Name, pCaller.Name);
                string szLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3} - {4}{5}", DateTime.Now, a_Level, Thread.CurrentThread.ManagedThreadId, szCaller, a_Message, Environment.NewLine);
                lock (m_Guard)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_LogFilePath));
                    File.AppendAllText(m_LogFilePath, szLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
