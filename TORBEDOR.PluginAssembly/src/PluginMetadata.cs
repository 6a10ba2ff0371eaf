using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace TORBEDOR.PluginAssembly
{
    /// <summary>
    /// Plugin metadata
    /// </summary>
    public class PluginMetadata
    {
        /// <summary>
        /// Looked up next to this library's assembly, not in the plugin directory.
        /// </summary>
        public const string SchemaDefinitionFilename = "plugin_metadata.xsd";
        
        /// <summary>
        /// Expected directly inside each plugin directory.
        /// </summary>
        public const string MetadataFilename = "metadata.xml";
        
        #region Properties
        /// <summary>
        /// Unique plugin name (taken from plugin directory name)
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// User just to display name, that can contains any symbols
        /// </summary>
        public string DisplayName { get; }
        
        /// <summary>
        /// Plugin author
        /// </summary>
        public string Author { get; }
        
        /// <summary>
        /// Plugin description
        /// </summary>
        public string Description { get; }
        
        /// <summary>
        /// Plugin version
        /// </summary>
        public System.Version Version { get; }
        
        /// <summary>
        /// Manual activation is required? Or automatical activation is enough?
        /// </summary>
        public bool ManualActivationRequired { get; }
        
        /// <summary>
        /// Assembly name, containing entry point (<see cref="PluginAssemblyAttribute"/>)
        /// <remarks>If null ager specified, plugin directory scanned for the self entry point</remarks>
        /// </summary>
        public string EntryPointAssemblyName { get; }
        
        /// <summary>
        /// Raw metadata
        /// </summary>
        public XmlDocument Metadata { get; }
        #endregion
        
        #region Construction
        public PluginMetadata(string pluginDirectory)
        {
            var metadataFilepath = Path.Combine(pluginDirectory, MetadataFilename);
            Metadata = new XmlDocument();
            Metadata.Load(metadataFilepath);

            // Validation runs only when the schema file exists; without it any well-formed file
            // passes this step.
            var schemaPath = Path.Combine(Path.GetDirectoryName(typeof(PluginMetadata).Assembly.Location), SchemaDefinitionFilename);
            if (File.Exists(schemaPath))
            {
                Metadata.Schemas.Add(null, schemaPath);
                // With a null handler, the first schema error throws XmlSchemaValidationException.
                Metadata.Validate(null);
            }
            
            // A missing "metadata" root gives null here, and the required fields below then throw
            // NullReferenceException.
            var root = Metadata["metadata"];

            // Taken from the directory holding the metadata file; a trailing separator on
            // pluginDirectory does not change the result.
            Name = Path.GetFileName(Path.GetDirectoryName(metadataFilepath));
            // Throws XmlException if the directory name contains characters not allowed in XML.
            XmlConvert.VerifyXmlChars(Name);
            
            DisplayName = root["displayName"]?.InnerText ?? Name;
            // Author, description and version are required; a missing element throws.
            Author = root["author"].InnerText;
            Description = root["description"].InnerText;
            // Needs two to four numeric parts, e.g. "1.2.3"; other text throws FormatException.
            Version = System.Version.Parse(root["version"].InnerText);
            // A missing or unparsable value leaves manual false, so activation defaults to
            // automatic.
            bool.TryParse(root["manualActivationRequired"]?.InnerText, out var manual);
            ManualActivationRequired = manual;
            // Null when absent.
            EntryPointAssemblyName = root["entryPointAssemblyName"]?.InnerText;
        }
        #endregion
    }
}
