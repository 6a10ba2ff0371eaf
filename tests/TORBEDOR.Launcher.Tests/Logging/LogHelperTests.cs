/*
 * Checks that LogHelper, initialized with a LoggerWrapper on a fresh temp file, writes information
 * lines with the caller's file, member and line, and error lines, into that file.
 */
using System;
using System.IO;
using TORBEDOR.Logging;
using TORBEDOR.Logging.Serilog;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Logging
{
    public class LogHelperTests
    {
        [Fact]
        public void LogHelper_Initialized_WritesInformationAndErrorsWithCallerToTheLogFile()
        {
            var logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            var wrapper = new LoggerWrapper();
            wrapper.SetLocalFilePath(logFile);
            LogHelper.Initialize(wrapper);

            LogHelper.LogInformation("started", "Program.cs", "Main", 12);
            LogHelper.LogError("failed");
            // Closing and flushing Serilog's static logger before reading makes sure the written
            // lines have reached the file.
            global::Serilog.Log.CloseAndFlush();

            var text = File.ReadAllText(logFile);
            Assert.Contains("[INF] Program.cs Main(12): started", text);
            Assert.Contains("[ERR] failed", text);
        }
    }
}
