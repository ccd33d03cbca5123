// Replacement for the launcher framework's tracing: writes to the registered diagnostic logs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Nokia.CareSuite.Framework.SystemInformationProvider;

namespace Nokia.CareSuite.Framework.Diagnostics
{
    /// <summary>
    /// Writes trace messages of the class T.
    /// </summary>
    /// <typeparam name="T">The class that writes.</typeparam>
    public static class CareSuiteTracer<T>
    {
        public static void WriteInformation(string format, params object[] args)
        {
            CareSuiteTraceManager.Write("Information", typeof(T), null, format, args);
        }

        public static void WriteWarning(string format, params object[] args)
        {
            CareSuiteTraceManager.Write("Warning", typeof(T), null, format, args);
        }

        public static void WriteWarning(Exception exception, string message)
        {
            CareSuiteTraceManager.Write("Warning", typeof(T), exception, message, null);
        }

        public static void WriteError(string format, params object[] args)
        {
            CareSuiteTraceManager.Write("Error", typeof(T), null, format, args);
        }

        public static void WriteError(Exception exception, string format, params object[] args)
        {
            CareSuiteTraceManager.Write("Error", typeof(T), exception, format, args);
        }
    }

    /// <summary>
    /// Keeps the diagnostic logs that trace messages go to.
    /// </summary>
    public static class CareSuiteTraceManager
    {
        private static readonly List<TextWriter> s_Writers = new List<TextWriter>();

        /// <summary>
        /// Adds a diagnostic log, in place of one registered before for the same file.
        /// </summary>
        public static void RegisterDiagnosticTrace(TextWriter writer)
        {
            var log = writer as DiagnosticLogTextWriter;
            lock (s_Writers)
            {
                if (log != null)
                {
                    foreach (TextWriter old in s_Writers.FindAll(w => w is DiagnosticLogTextWriter && ((DiagnosticLogTextWriter)w).FilePath == log.FilePath))
                    {
                        s_Writers.Remove(old);
                        old.Dispose();
                    }
                }
                s_Writers.Add(writer);
            }
        }

        internal static void Write(string level, Type source, Exception exception, string format, object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            var line = new StringBuilder();
            line.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}", DateTime.Now, level, source.Name, message);
            if (exception != null)
            {
                line.Append(Environment.NewLine).Append(exception);
            }
            lock (s_Writers)
            {
                foreach (TextWriter writer in s_Writers)
                {
                    writer.WriteLine(line.ToString());
                    writer.Flush();
                }
            }
        }
    }

    /// <summary>
    /// A diagnostic log file, &lt;folder&gt;/&lt;name&gt;.log.
    /// </summary>
    public class DiagnosticLogTextWriter : StreamWriter
    {
        public DiagnosticLogTextWriter(string folderPath, string name)
            : base(OpenLog(folderPath, name))
        {
            FilePath = ((FileStream)BaseStream).Name;
        }

        /// <summary>
        /// Gets the path of the log file.
        /// </summary>
        internal string FilePath { get; private set; }

        private static Stream OpenLog(string folderPath, string name)
        {
            folderPath = folderPath.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(folderPath);
            // The system information file is kept beside the log.
            SystemInformationController.Folder = folderPath;
            return new FileStream(Path.Combine(folderPath, name + ".log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        }
    }
}
