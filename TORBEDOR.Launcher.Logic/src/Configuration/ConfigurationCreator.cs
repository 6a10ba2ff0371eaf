using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TORBEDOR.Launcher.Logic.Configuration
{
    /// <summary>
    /// Creator for dynamic configuration files
    /// </summary>
    public class ConfigurationCreator
    {
        /// <summary>
        /// The XML root node name
        /// </summary>
        public const string RootNodeName = "configuration";
        /// <summary>
        /// The XML appSettings node name
        /// </summary>
        public const string AppSettingsNodeName = "appSettings";
        /// <summary>
        /// The XML add default node name
        /// </summary>
        public const string AddNodeName = "add";
        /// <summary>
        /// The XML key attribute name
        /// </summary>
        public const string KeyAttributeName = "key";
        /// <summary>
        /// The XML value attribute name
        /// </summary>
        public const string ValueAttributeName = "value";
        /// <summary>
        /// Default configuration user.config
        /// </summary>
        public string ConfigurationFileName = "User.config";
        /// <summary>
        /// Entries are written in the dictionary's enumeration order; values are XML-escaped when
        /// saved.
        /// </summary>
        private readonly Dictionary<string, string> _keyValuePairs;

        /// <summary>
        /// Constructor for configuration creator
        /// </summary>
        /// <param name="keyValuePairs"></param>
        public ConfigurationCreator(Dictionary<string, string> keyValuePairs)
        {
            _keyValuePairs = keyValuePairs;
        }
        /// <summary>
        /// Create a configuration file for given path
        /// </summary>
        /// <param name="settingsLocation"></param>
        public void Create(string settingsLocation)
        {
            // Saving overwrites any existing file of this name.
            var config = Path.Combine(settingsLocation, ConfigurationFileName);
            var doc = new XmlDocument();
            // The declaration must come first; XmlDocument accepts only one root element after it.
            AddXmlDeclaration(doc);
            var root = AddRootNode(doc);
            var appSettingsNode = AddAppSettingsNode(doc, root);
            AddDefaultConfigurations(doc, appSettingsNode);
            // Throws when settingsLocation does not exist, because Save does not create folders.
            doc.Save(config);
        }

        private void AddDefaultConfigurations (XmlDocument doc, XmlElement appSettingsNode)
        {
            foreach (KeyValuePair<string, string> keyValuePair in _keyValuePairs)
            {
                var defaultItem = doc.CreateElement(AddNodeName);
                var keyAttribute = doc.CreateAttribute(KeyAttributeName);
                keyAttribute.Value = keyValuePair.Key;
                var valueAttribute = doc.CreateAttribute(ValueAttributeName);
                valueAttribute.Value = keyValuePair.Value;
                defaultItem.Attributes.Append(keyAttribute);
                defaultItem.Attributes.Append(valueAttribute);
                appSettingsNode.AppendChild(defaultItem);
            }
        }

        private XmlElement AddAppSettingsNode (XmlDocument doc, XmlElement root)
        {
            var appSettingsNode = doc.CreateElement(AppSettingsNodeName); 
            root.AppendChild(appSettingsNode);
            return appSettingsNode;
        }

        private XmlElement AddRootNode (XmlDocument doc)
        {
            var root = doc.CreateElement(RootNodeName);
            doc.AppendChild(root);
            return root;
        }

        private void AddXmlDeclaration(XmlDocument doc)
        {
            var xmlDeclaration = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmlDeclaration);
        }
    }
}
