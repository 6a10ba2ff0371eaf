using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Util;

namespace TORBEDOR.Launcher.Tests.PluginsKitsUpdate
{
    /// <summary>
    /// A temp folder for one test, holding the Windows Installer stand-in's state (MSI_STUB_STATE_DIR is
    /// process-wide: the classes using it join the AppDataCollection), and the test data these jobs need:
    /// product packages, plug-in zips with their metadata.xml, the launcher configuration's Development section.
    /// </summary>
    internal sealed class Workspace : IDisposable
    {
        public const string ProductName = "Meldanix RPA Login Service";

        private readonly string _previousState;

        public Workspace()
        {
            Root = Path.Combine(Path.GetTempPath(), "launcher-workspace-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            _previousState = Environment.GetEnvironmentVariable("MSI_STUB_STATE_DIR");
            Environment.SetEnvironmentVariable("MSI_STUB_STATE_DIR", Combine("msi-state"));
        }

        public string Root { get; }

        /// <summary>
        /// The LoginService module, from the Modules folder beside the Logic assembly where the launcher composes it.
        /// </summary>
        public static ILauncherModule LoginServiceModule()
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(DevelopmentConfiguration).Assembly.Location), "Modules", "AM.Launcher.Package.LoginService.dll");
            var type = Assembly.LoadFrom(path).GetTypes().Single(x => typeof(ILauncherModule).IsAssignableFrom(x) && !x.IsAbstract);
            return (ILauncherModule)Activator.CreateInstance(type);
        }

        public string Combine(params string[] parts)
        {
            return Path.Combine(new[] { Root }.Concat(parts).ToArray());
        }

        /// <summary>
        /// A package of the Windows Installer stand-in (stubs/msi): properties and the files it lays down.
        /// </summary>
        public string WritePackage(string fileName, string productName, string version, Guid upgradeCode, IDictionary<string, string> files = null)
        {
            var lines = new List<string>
            {
                "ProductName=" + productName,
                "ProductCode=" + Guid.NewGuid().ToString("B").ToUpperInvariant(),
                "UpgradeCode=" + upgradeCode.ToString("B").ToUpperInvariant(),
                "ProductVersion=" + version
            };
            lines.AddRange((files ?? new Dictionary<string, string>()).Select(x => $"File:{x.Key}={Convert.ToBase64String(Encoding.UTF8.GetBytes(x.Value))}"));
            var path = Combine(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// A zip archive of the given files (relative path -> content), made with the launcher's own FileCompressionUtil.
        /// </summary>
        public static string WriteZip(string path, IDictionary<string, string> files)
        {
            var staging = path + ".content";
            foreach (var file in files)
            {
                var filePath = Path.Combine(staging, file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, file.Value);
            }

            new FileCompressionUtil().CreatingArchive(staging, Path.GetDirectoryName(path), Path.GetFileName(path)).Wait();
            Directory.Delete(staging, true);
            return path;
        }

        /// <summary>
        /// Extracts an archive into a new folder beside it and returns the folder.
        /// </summary>
        public static string Extract(string archive)
        {
            var folder = archive + ".extracted";
            new FileCompressionUtil().ExtractArchive(archive, folder).Wait();
            return folder;
        }

        /// <summary>
        /// A plug-in zip as a product's Plugins folder takes it: one folder with metadata.xml and the plug-in assembly.
        /// </summary>
        public static string WritePluginZip(string path, string directory, string displayName, string version, bool manualActivation = false)
        {
            return WriteZip(path, new Dictionary<string, string>
            {
                [directory + "/metadata.xml"] = Metadata(displayName, version, manualActivation),
                [directory + "/" + directory + ".dll"] = "assembly"
            });
        }

        public static string Metadata(string displayName, string version, bool manualActivation = false)
        {
            var metadata = new XElement("metadata",
                new XElement("displayName", displayName),
                new XElement("author", "Test"),
                new XElement("description", displayName + " for tests"),
                new XElement("manualActivationRequired", manualActivation));
            if (version != null)
            {
                metadata.Add(new XElement("version", version));
            }

            return metadata.ToString();
        }

        /// <summary>
        /// Adds the Development section to the launcher configuration, as a developer does by hand, then sets the
        /// values through DevelopmentConfiguration as the settings screen does.
        /// </summary>
        public static DevelopmentConfiguration EnableDevelopmentSection(string configurationDirectory)
        {
            new SettingsConfiguration();
            var file = Path.Combine(configurationDirectory, "LauncherConfiguration.config");
            var document = XDocument.Load(file);
            document.Root.Element("configSections").Add(new XElement("section", new XAttribute("name", "Development"),
                new XAttribute("type", "TORBEDOR.Launcher.Logic.Configuration.Sections.DevelopmentSection, TORBEDOR.Launcher.Logic")));
            document.Root.Add(new XElement("Development"));
            document.Save(file);
            return new DevelopmentConfiguration();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MSI_STUB_STATE_DIR", _previousState);
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
