/*
 * Writes timestamped log entries to one log file per process. Each entry records the caller's
 * file, member, line and thread, and can also hold stack frames and a formatted message.
 * CallerInfo captures the call site. The CSeErrorLogFile constructor works out the log directory,
 * the file name and the level flags once, using the process name and an INI file, and then writes
 * a first entry. Every public Add method funnels into InternalAddStringLogToFile. That method
 * builds the text and then appends it under a byte-range lock that other processes sharing the
 * file also honour. ErrorLogSingleton builds one shared instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ReadOnlyIniFile;
using _calvoNor;

namespace ErrorLog
{
    public class CallerInfo
    {
        /// <summary>
        /// The compiler fills the three defaulted parameters with the location of the code that
        /// calls GetCurrent, so callers must pass no arguments or the recorded location will be
        /// whatever they pass.
        /// </summary>
        public static CallerInfo GetCurrent(
            [CallerFilePath] string filePath = "",
            [CallerMemberName] string memberName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new CallerInfo(filePath, memberName, lineNumber);
        }

        /// <summary>
        /// Private, so instances only come from GetCurrent and always carry compiler-supplied
        /// call-site values.
        /// </summary>
        private CallerInfo(string filePath, string memberName, int lineNumber)
        {
            CallerFilePath = filePath;
            CallerMemberName = memberName;
            CallerLineNumber = lineNumber;
        }

        public string CallerFilePath { get; }
        public string CallerMemberName { get; }
        public int CallerLineNumber { get; }
    }

    public class CSeErrorLogFile
    {
        /// <summary>
        /// The log flag is passed as the console switch by the plain and exception methods, while
        /// the trace flag below is used by the Info and Debug methods.
        /// </summary>
        protected readonly bool m_WriteLogToConsole = false;
        protected readonly bool m_WriteTraceToConsole = false;

        /// <summary>
        /// Get-only with no initializer, so it stays false unless the INI section is read; when
        /// false, nothing reaches the file.
        /// </summary>
        public bool m_NeedToLog { get; }       // flag for error message logging
        public string m_LogDir { get; } = "";             // log file place
        public string m_LogFileName { get; } = "";        // log file name
        public bool m_DebugLog { get; } = false;          // debug logging flag
        public bool m_InfoLog { get; } = false;           // info logging flag
        protected readonly bool m_CutOff = true;                 // cut off process of log file
        /// <summary>
        /// The 64 MiB default survives only when no application directory is known; otherwise the
        /// INI value in KiB replaces it.
        /// </summary>
        protected readonly long m_CutOffSizeInBytes = 64 * 1024 * 1024;
        protected readonly bool m_UseTempDirectory = true;
        public bool m_IsHttpServerCertCheckRequired { get; } = true;
        public bool m_IsHttpServerCertRevocationCheckRequired { get; } = false;

        /// <summary>
        /// Guards both the one-time header flag and the whole open-lock-write-close sequence within
        /// this process.
        /// </summary>
        protected readonly object m_LockObject = new object();
        protected readonly string m_ModuleName = "";
        protected readonly string m_SourceRootFolderLowerCase = "";
        protected readonly string m_HeaderString = "";

        /// <summary>
        /// Set on the first call that gets past the early return, whether or not the file is then
        /// written, so the header appears at most once per instance.
        /// </summary>
        protected bool m_ErrLogCreated;

        public CSeErrorLogFile(
            string version,
            string branch,
            string sourceRootFolder,
            bool logToConsole,
            bool traceToConsole)
        {
            bool atLeastOneFileFlagExplicit = false;
            bool flagFound;

            m_WriteLogToConsole = logToConsole;
            m_WriteTraceToConsole = traceToConsole;
            m_LogFileName = "";
            m_SourceRootFolderLowerCase = sourceRootFolder.ToLower();

            // Going through Uri and UriBuilder turns the assembly location into an unescaped local
            // path, for example turning %20 back into a space.
            string fullAsmPath = Path.GetFullPath(Uri.UnescapeDataString(new UriBuilder(new Uri(Assembly.GetExecutingAssembly().Location)).Path));

            // ProcessPath can be null, in which case the assembly path also names the process.
            string callerProcessPath = Environment.ProcessPath ?? fullAsmPath;
            string appPath = "";

            string processExeName = Path.GetFileName(callerProcessPath);
            string logFileName = Path.GetFileNameWithoutExtension(processExeName);

            // For these host executables the log keeps the host's name, but the directory and the
            // INI file come from the folder that holds this assembly.
            if (
                processExeName.Equals("DLLHOST.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("REGSVR32.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("REGASM.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("MSIEXEC.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("W3WP.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("DOTNET.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("IISEXPRESS.EXE", StringComparison.InvariantCultureIgnoreCase) ||
                processExeName.Equals("PHP-CGI.EXE", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                appPath = Path.GetDirectoryName(fullAsmPath) ?? "";

                if (processExeName.Equals("W3WP.EXE", StringComparison.InvariantCultureIgnoreCase))
                {
                    string arguments;
                    try
                    {
                        // StartInfo on a process that was not started through Process.Start throws
                        // InvalidOperationException, so the full command line is used instead.
                        arguments = Process.GetCurrentProcess().StartInfo.Arguments;
                    }
                    catch (InvalidOperationException)
                    {
                        arguments = Environment.CommandLine;
                    }

                    // Captures the value after -ap or /ap, quoted or bare. For example, w3wp.exe
                    // -ap "Pool A" yields the log name w3wp_Pool A.
                    Match match = Regex.Match(arguments, @"[-/]ap\s+(""[^""]+""|[^\s""]+)", RegexOptions.IgnoreCase);

                    if (match.Success && (match.Groups.Count == 2))
                    {
                        logFileName += "_" + match.Groups[1].Value.Trim().Trim('"');
                    }
                }

                // Marks a hosted process; if no INI setting is later found, logs go next to the
                // assembly instead of into the temp folder.
                atLeastOneFileFlagExplicit = true;
            }
            else
            {
                appPath = Path.GetDirectoryName(callerProcessPath) ?? "";
            }

            if (String.IsNullOrWhiteSpace(logFileName))
            {
                logFileName = "UNKNOWN";
            }

            logFileName += ".log";

            // Apply ini settings

            flagFound = false;

            // A missing or unreadable INI file acts as an empty one, so every flag keeps its
            // default and flagFound stays false.
            if (!String.IsNullOrEmpty(appPath))
            {
                ReadOnlyIniFileReader iniReader = new ReadOnlyIniFileReader(Path.Combine(appPath, "ModuleSettings.ini"));

                bool debugFlagFound;

                // The flags cascade: OTHERLOG=true turns on info and file logging as well, and
                // APPLOG=true turns on info and file logging. With neither key, m_NeedToLog is
                // false.
                m_DebugLog = iniReader.GetAsBool("DEBUG", "OTHERLOG", out debugFlagFound);
                flagFound |= debugFlagFound;

                m_InfoLog = m_DebugLog || iniReader.GetAsBool("DEBUG", "APPLOG", out debugFlagFound);
                flagFound |= debugFlagFound;

                m_NeedToLog = m_InfoLog || iniReader.GetAsBool("DEBUG", "APPLOG", out debugFlagFound);
                flagFound |= debugFlagFound;

                m_CutOff = iniReader.GetAsBool("DEBUG", "APPLOGCUTOFF", out debugFlagFound, true);
                flagFound |= debugFlagFound;

                m_UseTempDirectory = iniReader.GetAsBool("DEBUG", "UseTempDirectory", out debugFlagFound, true);
                flagFound |= debugFlagFound;

                // The size is given in KiB and defaults to 4096 KiB. A key whose value does not
                // parse counts as not found.
                long cutOffSize = iniReader.GetAsLong("DEBUG", "APPLOGCUTOFFSIZEINKBYTE", out debugFlagFound, 4 * 1024);
                flagFound |= debugFlagFound;

                m_LogDir = iniReader.GetAsString("DEBUG", "Directory", out debugFlagFound);
                flagFound |= debugFlagFound;

                m_IsHttpServerCertCheckRequired = iniReader.GetAsBool("SETTINGS", "HTTPCheckServerCert", out debugFlagFound, true);
                flagFound |= debugFlagFound;

                m_IsHttpServerCertRevocationCheckRequired = iniReader.GetAsBool("SETTINGS", "HTTPCheckServerCertRevocation", out debugFlagFound);
                flagFound |= debugFlagFound;

                // Sizes below 512 KiB are raised to 512 KiB. For example, 100 becomes 524288
                // bytes, and the default 4096 becomes 4194304 bytes.
                if (cutOffSize < 512)
                {
                    cutOffSize = 512;
                }
                m_CutOffSizeInBytes = cutOffSize * 1024;
            }

            if (atLeastOneFileFlagExplicit && !flagFound)
            {
                m_UseTempDirectory = false;
            }

            // Trailing separators are removed so that the emptiness checks and Path.Combine see
            // the same form; C:\Logs\ becomes C:\Logs.
            m_LogDir = m_LogDir.TrimEnd(['\\', '/']);

            // The order of fallbacks is the INI Directory, then the application folder (only when
            // the temp directory is not preferred), then the system temp path.
            if (string.IsNullOrEmpty(m_LogDir))
            {
                if (!m_UseTempDirectory)
                {
                    m_LogDir = appPath.TrimEnd(['\\', '/']);
                }

                if (string.IsNullOrWhiteSpace(m_LogDir))
                {
                    m_LogDir = Path.GetTempPath().TrimEnd(['\\', '/']);
                }
            }

            // An empty file name makes every later write skip the file, leaving only console
            // output.
            if (string.IsNullOrWhiteSpace(m_LogDir))
            {
                // At least we tried ...
                m_LogFileName = "";
            }
            else
            {
                m_LogFileName = Path.Combine(m_LogDir, logFileName);
            }

            string processStartTimeString = Process.GetCurrentProcess().StartTime.ToString("yyyy.MM.dd HH:mm:ss.fff");

            StringBuilder stringBuilder = new StringBuilder(1024);
            stringBuilder.AppendLine("************************************************************************");
            stringBuilder.AppendLine($"NEW RUN, module ({fullAsmPath})");
            stringBuilder.AppendLine($"    of process ({callerProcessPath})");
            stringBuilder.AppendLine($"    created at:{processStartTimeString}");
            stringBuilder.AppendLine($"    Module Version:{version} Branch:{branch}");
            stringBuilder.AppendLine("************************************************************************");
            m_HeaderString = stringBuilder.ToString();

            m_ModuleName = Path.GetFileNameWithoutExtension(fullAsmPath);
            if (String.IsNullOrWhiteSpace(m_ModuleName))
            {
                m_ModuleName = "UNKNOWN";
            }

            // First log message caller is not a client specific methods, but the log constructor
            m_ErrLogCreated = false;
            // The call site recorded here is this constructor. skipFrames 1 drops the internal
            // method's own frame, and maxFrames 1 dumps a single frame.
            InternalAddStringLogToFile(CallerInfo.GetCurrent(), false, 1, 1, null, "Logging started, logging switched on");
        }

        /// <summary>
        /// Keeps only the newest half of the cutoff size. The method reads 64 KiB chunks starting
        /// m_CutOffSizeInBytes/2 bytes before the end and copies them to the start, stopping at the
        /// first short read. For example, with a 4 MiB cutoff and a 4.2 MiB file, the last 2 MiB
        /// move to offset 0. The file length must exceed that half, because seeking before the
        /// start fails; the caller ensures this by truncating only above the full cutoff.
        /// </summary>
        protected void TruncateFile(FileStream file)
        {
            int bufferSize = 65536; /* 64 kB */
            byte[] buffer = new byte[bufferSize];
            int readBytes;
            long writeLocation;
            long readLocation = -(m_CutOffSizeInBytes >> 1);
            writeLocation = 0;


            do
            {
                /* In each iteration we move a buffer size amount of bytes
                 * starting from the middle of the file to the beginning.
                 */
                file.Seek(readLocation, SeekOrigin.End);
                readBytes = file.Read(buffer, 0, bufferSize);
                if (readBytes > 0)
                {
                    file.Seek(writeLocation, SeekOrigin.Begin);
                    // The full buffer is written even after a short read; SetLength below cuts
                    // those extra bytes off.
                    file.Write(buffer, 0, bufferSize);
                }

                writeLocation += readBytes;
                readLocation += readBytes;
            } while (readBytes == bufferSize);

            file.SetLength(writeLocation);
            // The position is left at the new end so that the caller's next write appends.
            file.Seek(writeLocation, SeekOrigin.Begin);
        }

        protected void InternalAddStringLogToFile(
            CallerInfo ci,
            bool writeToConsole,
            int skipFrames,
            int maxFrames,
            IFormatProvider? provider,
            string format,
            params object[] args)
        {
            StringBuilder sb = new StringBuilder("", 1024);

            string logFmt = String.Empty;
            // Nothing is built when the entry goes neither to the file nor to the console.
            if (!m_NeedToLog && !writeToConsole)
            {
                return;
            }

            lock (m_LockObject)
            {
                // Is it needed to write header first time
                if (!m_ErrLogCreated)
                {
                    sb.Append(m_HeaderString);
                    m_ErrLogCreated = true;
                }
            }

            sb.AppendFormat("{0} Module={1} File={2} Line={3} Function={4} ThreadID={5}",
                DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.fff"),
                m_ModuleName,
                ci.CallerFilePath,
                ci.CallerLineNumber,
                ci.CallerMemberName,
                Environment.CurrentManagedThreadId);

            // Call stack trace addition required?
            if (maxFrames != 0)
            {
                StackTrace stackDump = new StackTrace(skipFrames, true);
                bool onlyFreshFrame = true;
                int framesDumpCount = 0;

                foreach (StackFrame frame in stackDump.GetFrames())
                {
                    // Frames without line information are not printed, and a run of them is shown
                    // as a single "..." before the next printed frame, but they still count toward
                    // maxFrames.
                    if (frame.GetFileLineNumber() > 0)
                    {
                        if (!onlyFreshFrame)
                        {
                            sb.AppendLine("        ...");
                        }

                        onlyFreshFrame = true;
                        sb.Append("        ");
                        sb.AppendLine(frame.ToString());
                    }
                    else
                    {
                        onlyFreshFrame = false;
                    }

                    framesDumpCount++;

                    if (framesDumpCount == maxFrames)
                    {
                        break;
                    }
                }
            }

            // User log string required?
            if (!String.IsNullOrWhiteSpace(format))
            {
                // User log string additions
                if (provider == null)
                {
                    logFmt = String.Format(format, args);
                }
                else
                {
                    logFmt = String.Format(provider, format, args);
                }

                sb.Append("    ");    // Indent?
                sb.AppendLine(logFmt);
            }

            if (!String.IsNullOrWhiteSpace(m_LogFileName) && m_NeedToLog)
            {
                // The text is encoded before any lock is taken, which keeps the locked section
                // short.
                byte[] logLineBytes = Encoding.UTF8.GetBytes(sb.ToString());
                bool writeSuccess = false;

                Stopwatch writeTimer = Stopwatch.StartNew();
                do
                {
                    try
                    {
                        lock (m_LockObject)
                        {
                            using (FileStream logFile = new FileStream(m_LogFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                            {
                                writeSuccess = false;
                                // Waits for the shared byte lock in 10 ms steps with no time
                                // limit, because another process may hold it.
                                while (!writeSuccess)
                                {
                                    try
                                    {
                                        // Every writer locks the same single byte at a fixed
                                        // offset, so processes sharing the file take turns. The
                                        // offset is a uint literal, kept so for .NET Framework.
                                        logFile.Lock(0xfffffffe, 1);
                                        writeSuccess = true;
                                    }
                                    catch (IOException)
                                    {
                                        Thread.Sleep(10);
                                    }
                                }

                                long writeOffset = logFile.Seek(0, SeekOrigin.End);
                                // The size is checked under the lock, so only one writer
                                // truncates, and the new entry lands after the kept half.
                                if (m_CutOff && (writeOffset > m_CutOffSizeInBytes))
                                {
                                    TruncateFile(logFile);
                                }

                                logFile.Write(logLineBytes, 0, logLineBytes.Length);
                                logFile.Unlock(0xfffffffe, 1);
                                logFile.Close();

                            }
                        }
                    }
                    catch (IOException)
                    {
                        // Failing to open the file, for example because of a sharing conflict, is
                        // retried every 1 ms for about 100 ms in total; any other exception
                        // abandons the entry.
                        if (writeTimer.ElapsedMilliseconds > 100)
                        {
                            break;
                        }

                        Thread.Sleep(1);
                    }
                    catch (Exception)
                    {
                        break;
                    }

                } while (!writeSuccess);
            }

            if (writeToConsole)
            {
                // The console receives only the formatted message, without the header, the
                // location line or the frames.
                Console.WriteLine(logFmt);
            }
        }

        /// <summary>
        /// Every public entry point catches all exceptions, such as a FormatException from a bad
        /// format string, so logging never throws into the caller.
        /// </summary>
        public void AddStringLogToFile(
            CallerInfo ci,
            int maxFrames,
            IFormatProvider? provider,
            string format,
            params object[] args)
        {
            try
            {
                // skipFrames 2 skips both this wrapper and the internal method, so the dumped
                // frames start at the caller.
                InternalAddStringLogToFile(ci, m_WriteLogToConsole, 2, maxFrames, provider, format, args);
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void AddStringLogToFile(
            CallerInfo ci,
            IFormatProvider? provider,
            string format,
            params object[] args)
        {
            try
            {
                // maxFrames -1 dumps the whole call stack for each entry.
                InternalAddStringLogToFile(ci, m_WriteLogToConsole, 2, -1, provider, format, args);
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void AddStringLogToFile(
            CallerInfo ci,
            string format,
            params object[] args)
        {
            try
            {
                InternalAddStringLogToFile(ci, m_WriteLogToConsole, 2, -1, null, format, args);
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void AddExceptionToLogFile(CallerInfo ci, Exception exception)
        {
            try
            {
                // Records a single frame, plus the thread id and the exception's full ToString
                // text, including its stack trace.
                InternalAddStringLogToFile(ci, m_WriteLogToConsole, 2, 1, null, "Exception (thrd={0,-10}):\t{1}", Environment.CurrentManagedThreadId, exception.ToString());
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void InfoAddStringLogToFile(
            CallerInfo ci,
            IFormatProvider? provider,
            string format,
            params object[] args)
        {
            try
            {
                if (m_InfoLog)
                {
                    // The prefix goes in front of the caller's format and contains no braces, so
                    // the caller's placeholders keep their indices.
                    InternalAddStringLogToFile(ci, m_WriteTraceToConsole, 2, 1, provider, $"Information (thrd={Environment.CurrentManagedThreadId,-10}):\t" + format, args);
                }
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void InfoAddStringLogToFile(
            CallerInfo ci,
            string format,
            params object[] args)
        {
            try
            {
                if (m_InfoLog)
                {
                    InternalAddStringLogToFile(ci, m_WriteTraceToConsole, 2, 1, null, $"Information (thrd={Environment.CurrentManagedThreadId,-10}):\t" + format, args);
                }
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void DebugAddStringLogToFile(
            CallerInfo ci,
            IFormatProvider? provider,
            string format,
            params object[] args)
        {
            try
            {
                if (m_DebugLog)
                {
                    // Written only when OTHERLOG was enabled, and echoed to the console according
                    // to the trace flag rather than the log flag.
                    InternalAddStringLogToFile(ci, m_WriteTraceToConsole, 2, 1, provider, $"Tracelog (thrd={Environment.CurrentManagedThreadId,-10}):\t" + format, args);
                }
            }
            catch (Exception) { /* not an option ... */ }
        }

        public void DebugAddStringLogToFile(
            CallerInfo ci,
            string format,
            params object[] args)
        {
            try
            {
                if (m_DebugLog)
                {
                    InternalAddStringLogToFile(ci, m_WriteTraceToConsole, 2, 1, null, $"Tracelog (thrd={Environment.CurrentManagedThreadId,-10}):\t" + format, args);
                }
            }
            catch (Exception) { /* not an option ... */ }
        }
    }

    /// <summary>
    /// The static constructor runs once, on first access to Instance, and the runtime serialises it
    /// across threads. An exception there makes every later access throw
    /// TypeInitializationException.
    /// </summary>
    public sealed class ErrorLogSingleton
    {
        public static CSeErrorLogFile Instance { get; private set; }

        static ErrorLogSingleton()
        {
            Instance = new CSeErrorLogFile(VersionInformation.ProductVersionInfo,
                                           VersionInformation._Branch,
                                           VersionInformation._CompileRoot,
                                           logToConsole: true,
                                           traceToConsole: true);
        }

        /// <summary>
        /// Private, so the type serves only as a holder for Instance.
        /// </summary>
        private ErrorLogSingleton()
        {
        }
    }

}
