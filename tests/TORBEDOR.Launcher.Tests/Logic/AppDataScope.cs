using System;
using System.IO;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Logic
{
    /// <summary>
    /// Points the user's application-data folder (Mono reads it from XDG_CONFIG_HOME) at a fresh temp folder
    /// for one test, so that the launcher's configuration files start from nothing, and restores it afterwards.
    /// The variable is process-wide: every test class that touches the launcher configuration joins the
    /// <see cref="AppDataCollection" /> so that such tests never run at the same time.
    /// </summary>
    public sealed class AppDataScope : IDisposable
    {
        private readonly string _previous;

        public AppDataScope()
        {
            _previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Root = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
        }

        /// <summary>
        /// The application-data folder of this test.
        /// </summary>
        public string Root { get; }

        /// <summary>
        /// The launcher's configuration folder, as the configuration classes compute it.
        /// </summary>
        public string ConfigurationDirectory => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalveZo", "Configuration");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previous);
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppDataCollection
    {
        public const string Name = "Launcher application data";
    }
}
