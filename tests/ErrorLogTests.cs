/*
 * Tests the file logger and its singleton by writing a settings ini with a [DEBUG] section beside
 * the test executable, constructing the logger while that ini exists, then reading back the log
 * file the logger is expected to create in the folder the ini names. WithSettings deletes the ini
 * as soon as the logger is built, so every later write in a test runs with no ini present. The
 * three cases cover header and entry formatting under the switches, cutting an oversized log, and
 * the singleton's echo to the console.
 */
using System;
using System.Globalization;
using System.IO;
using ErrorLog;
using Xunit;

namespace CommonModules.Tests
{
    /// <summary>
    /// Every test that writes ModuleSettings.ini beside the test executable, or touches the
    /// singleton, stays in this class, so that none of them run at the same time.
    /// </summary>
    public class ErrorLogTests
    {
        /// <summary>
        /// Every WithSettings call writes and deletes this one shared path, which is why tests
        /// using it must not overlap.
        /// </summary>
        private static readonly string s_IniPath = Path.Combine(AppContext.BaseDirectory, "ModuleSettings.ini");
        /// <summary>
        /// Log name the tests expect: the process's file name without extension plus .log, e.g. a
        /// process at /bin/runner.exe gives runner.log.
        /// </summary>
        private static readonly string s_LogName = Path.GetFileNameWithoutExtension(Environment.ProcessPath) + ".log";

        /// <summary>
        /// Writes the ini with the given [DEBUG] lines and a fresh log folder, runs create while it
        /// is there, and returns what create made with the path of its log file.
        /// </summary>
        private static (T, string) WithSettings<T>(string debugLines, Func<T> create)
        {
            // A new temp subdirectory per call keeps each logger's file apart, so output from an
            // earlier case can't satisfy a later assertion.
            string dir = Directory.CreateTempSubdirectory("errorlog").FullName;
            // Directory points the logger at that folder; debugLines may hold several
            // newline-separated keys.
            File.WriteAllText(s_IniPath, $"[DEBUG]\n{debugLines}\nDirectory={dir}\n");
            try
            {
                return (create(), Path.Combine(dir, s_LogName));
            }
            finally
            {
                // Runs in finally so the ini is removed even when create throws; the returned
                // logger is then used with the ini gone.
                File.Delete(s_IniPath);
            }
        }

        /// <summary>
        /// The header assertions look for this version and branch.
        /// </summary>
        private static CSeErrorLogFile NewLog() => new CSeErrorLogFile("1.2.3", "branch/x", "", false, false);

        /// <summary>
        /// Counts matches by splitting: n matches give n + 1 pieces, e.g. one header splits the
        /// text in two.
        /// </summary>
        private static int Count(string text, string part) => text.Split(part).Length - 1;

        [Fact]
        public void WritesHeaderOnceAndEntriesAsTheSwitchesSay()
        {
            var (log, path) = WithSettings("APPLOG=true", NewLog);

            log.AddStringLogToFile(CallerInfo.GetCurrent(), "plain {0}", 1);
            // The de-DE culture formats 1.5 with a comma, which the "1,5" assertion checks.
            log.AddStringLogToFile(CallerInfo.GetCurrent(), new CultureInfo("de-DE"), "formatted {0}", 1.5);
            // With 0 and null this entry has no stack line, so its message follows the ThreadID
            // field directly, as the final regex checks.
            log.AddStringLogToFile(CallerInfo.GetCurrent(), 0, null, "no stack");
            log.AddExceptionToLogFile(CallerInfo.GetCurrent(), new InvalidOperationException("boom"));
            log.InfoAddStringLogToFile(CallerInfo.GetCurrent(), "info {0}", "on");
            log.DebugAddStringLogToFile(CallerInfo.GetCurrent(), "debug {0}", "off");

            string text = File.ReadAllText(path);
            // Exactly one header after six writes: it is written once per log, not per entry.
            Assert.Equal(1, Count(text, "NEW RUN, module ("));
            Assert.Contains($"of process ({Environment.ProcessPath})", text);
            Assert.Contains("Module Version:1.2.3 Branch:branch/x", text);
            Assert.Contains("    Logging started, logging switched on", text);
            Assert.Contains("Module=CommonModules File=", text);
            Assert.Contains("ErrorLogTests.cs Line=", text);
            Assert.Contains($"Function={nameof(WritesHeaderOnceAndEntriesAsTheSwitchesSay)} ThreadID=", text);
            Assert.Contains("    plain 1", text);
            Assert.Contains("    formatted 1,5", text);
            Assert.Contains("InvalidOperationException: boom", text);
            Assert.Contains("Information (thrd=", text);
            Assert.Contains("info on", text);
            // Under APPLOG alone, info entries appear but debug entries do not.
            Assert.DoesNotContain("debug off", text);
            Assert.Contains($"{nameof(WritesHeaderOnceAndEntriesAsTheSwitchesSay)} at offset", text);
            Assert.Matches(@"Function=\w+ ThreadID=\d+    no stack", text);

            // OTHERLOG instead lets debug entries through as well, tagged Tracelog.
            var (debugLog, debugPath) = WithSettings("OTHERLOG=true", NewLog);
            debugLog.InfoAddStringLogToFile(CallerInfo.GetCurrent(), "info {0}", "on");
            debugLog.DebugAddStringLogToFile(CallerInfo.GetCurrent(), "debug {0}", "on");
            text = File.ReadAllText(debugPath);
            Assert.Contains("info on", text);
            Assert.Contains("Tracelog (thrd=", text);
            Assert.Contains("debug on", text);

            var (offLog, offPath) = WithSettings("APPLOG=false", NewLog);
            offLog.AddStringLogToFile(CallerInfo.GetCurrent(), "plain");
            offLog.InfoAddStringLogToFile(CallerInfo.GetCurrent(), "info");
            // With APPLOG off nothing is written, so the file is never created.
            Assert.False(File.Exists(offPath));
        }

        [Fact]
        public void CutsTheLogToItsLastHalfPastTheCutOffSize()
        {
            // Cut-off of 512 KiB; padding with 600 KiB of 'x' puts the file past it before the
            // next write.
            var (log, path) = WithSettings("APPLOG=true\nAPPLOGCUTOFFSIZEINKBYTE=512", NewLog);
            File.AppendAllText(path, new string('x', 600 * 1024));

            log.AddStringLogToFile(CallerInfo.GetCurrent(), "after the cut");

            string text = File.ReadAllText(path);
            Assert.DoesNotContain("NEW RUN", text);
            // The padding is expected to shrink to half the cut-off, 256 × 1024 = 262144 leading
            // x's, with no header line kept.
            Assert.Equal(256 * 1024, text.Length - text.TrimStart('x').Length);
            // The new entry is written after the cut, so it ends the file.
            Assert.EndsWith("after the cut" + Environment.NewLine, text);
        }

        [Fact]
        public void SingletonLogsTheProductVersionAndEchoesToTheConsole()
        {
            // The singleton is first touched inside WithSettings so it reads this ini; its header
            // carries its own version and branch, not NewLog's.
            var (log, path) = WithSettings("APPLOG=true", () => ErrorLogSingleton.Instance);
            TextWriter console = Console.Out;
            var echo = new StringWriter();
            // Console output is redirected to catch the echo, and restored in finally so a failing
            // write can't leave it redirected.
            Console.SetOut(echo);
            try
            {
                log.AddStringLogToFile(CallerInfo.GetCurrent(), "to the console {0}", 7);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("to the console 7", echo.ToString());
            string text = File.ReadAllText(path);
            Assert.Contains("Module Version:3.0.0.242836 Branch:^/modules/Converter/Releases/CNV_3.0_release", text);
            Assert.Contains("to the console 7", text);
        }
    }
}
