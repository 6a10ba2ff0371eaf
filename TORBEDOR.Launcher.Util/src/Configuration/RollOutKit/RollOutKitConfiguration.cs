using System.IO;
using System.Xml.Serialization;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util.Configuration.RollOutKit
{
    /// <summary>
    /// Writes a roll-out kit's configuration as XML into the kit's folder.
    /// </summary>
    public class RollOutKitConfiguration
    {
        private const string FileName = "RollOutKitConfiguration.xml";

        private readonly string _directory;

        /// <summary>
        /// Creates the configuration for a kit folder.
        /// </summary>
        public RollOutKitConfiguration(string directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// Saves the data as &lt;directory&gt;/RollOutKitConfiguration.xml (replacing an older file).
        /// </summary>
        public void SaveRollOutKitData(RollOutKitData rollOutKitData)
        {
            Directory.CreateDirectory(_directory);
            var path = Path.Combine(_directory, FileName);
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(RollOutKitData)).Serialize(stream, rollOutKitData);
            }

            LogHelper.LogInformation($"Roll-out kit configuration saved to {path}");
        }
    }
}
