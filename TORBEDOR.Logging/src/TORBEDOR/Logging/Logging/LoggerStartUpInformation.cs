/*
 * Builds one line, at construction, naming the program, operating system, process bitness,
 * runtime, machine and user.
 */
using System;
using System.Reflection;

namespace TORBEDOR.Logging.Logging
{
    /// <summary>
    /// The facts about the running program that are logged at its start.
    /// </summary>
    public class LoggerStartUpInformation
    {
        public string SystemInformation { get; }

        public LoggerStartUpInformation()
        {
            // The entry assembly is null when unmanaged code started the process; the null checks
            // then leave name and version empty.
            var entryAssembly = Assembly.GetEntryAssembly()?.GetName();
            SystemInformation = $"Program: {entryAssembly?.Name} {entryAssembly?.Version}, " +
                                $"OS: {Environment.OSVersion}, 64-bit OS: {Environment.Is64BitOperatingSystem}, " +
                                $"64-bit process: {Environment.Is64BitProcess}, CLR: {Environment.Version}, " +
                                $"Machine: {Environment.MachineName}, User: {Environment.UserName}";
        }
    }
}
