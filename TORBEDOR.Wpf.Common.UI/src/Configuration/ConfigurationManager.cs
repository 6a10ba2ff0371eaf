using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TORBEDOR.Wpf.Common.UI.Configuration
{
    /// <summary>
    /// Stores several settings objects in one XML file under an "AppConfig" root, one child element
    /// per type, keyed by the XML type name.
    /// </summary>
    public class ConfigurationManager
    {
        private string fileName = string.Empty;
        private readonly string fullFolderPath;
        private string configFilePath = string.Empty;

        public ConfigurationManager()
        {
            fileName = "Configuration.xaml";
            fullFolderPath =
                $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\ZalveZo\\Configuration";
        }

        public ConfigurationManager(string fileName, string fullFolderPath)
        {
            this.fileName = fileName;
            this.fullFolderPath = fullFolderPath;
        }

        /// <summary>
        ///     Serialize the object passed as a parameter to the file, overwriting the path
        ///     of the class field with the element's name
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize</typeparam>
        /// <param name="settings">The xml element object to be serialized</param>
        public void SaveToSettings<T>(T settings)
        {
            configFilePath = GetConfigFilePath();
            SerializeData(settings);
        }

        /// <summary>
        /// Returns default(T) when the file has no element for T. If deserializing fails, nodes
        /// containing ":nil" are rewritten to plain elements, the file is saved and deserializing
        /// is tried once more, so a second failure propagates.
        /// </summary>
        public T LoadFromSettings<T>()
        {
            configFilePath = GetConfigFilePath();
            CreateOrLoadXmlFile(out var launcherConfig, out var rootElem);

            var xmlFileElement = rootElem.Elements().Where(x => x.Name == GetXmlTypeName<T>())
                                         .FirstOrDefault();

            T result;

            if (xmlFileElement != null)
            {
                try
                {
                    result = DeserializeData<T>(xmlFileElement);
                }
                catch (Exception)
                {
                    // ToList takes a snapshot because ReplaceWith changes the node list while it
                    // is being iterated.
                    foreach (var xNode in xmlFileElement.Nodes().ToList())
                    {
                        if (xNode.ToString()
                                 .Contains(":nil"))
                        {
                            //Will get a string like "<Server" we need to remove the bracket
                            var cleanedInnerNode = xNode.ToString()
                                                        .Substring(1);

                            //Build the regex that will capture everything until the space char
                            var regx = new Regex(@"^([\w\-]+)");
                            var matchRes = regx.Match(cleanedInnerNode);
                            //If the regex is indeed Matching the Node we want to capture it's name
                            if (matchRes.Success)
                            {
                                var nodeName = matchRes.Value;
                                // Takes the first attribute of the first element with this name,
                                // or "" where that is the nil marker; an element without
                                // attributes throws here.
                                var attribute = xmlFileElement.Element(nodeName).FirstAttribute;
                                var attVal = attribute.Name.LocalName == "nil" ? string.Empty : attribute.Value;
                                //This will put a value "" instead of nil
                                xNode.ReplaceWith(new XElement(nodeName, attVal));
                            }
                        }
                    }

                    // Saving before the retry means the rewritten nodes persist even if the retry
                    // fails.
                    SaveToSettings(xmlFileElement);
                    result = DeserializeData<T>(xmlFileElement);
                }
            }
            else
            {
                return default(T);
            }

            return result;
        }

        /// <summary>
        ///     The file path derived from the fullfile and the path of the field
        /// </summary>
        /// <returns>String value as file path</returns>
        private string GetConfigFilePath()
        {
            // The folder is created as a side effect, so every load or save ensures it exists.
            var configFilePath = Path.Combine(fullFolderPath, fileName);

            if (!Directory.Exists(fullFolderPath))
            {
                Directory.CreateDirectory(fullFolderPath);
            }

            return configFilePath;
        }

        private void SerializeData(object serializeObject)
        {
            // Reloads the file on each save so that elements of other types stored in it are kept.
            CreateOrLoadXmlFile(out var launcherConfig, out var rootElem);
            var serializer = new XmlSerializer(serializeObject.GetType());

            var serializeObjectXmlString = string.Empty;
            using (var textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, serializeObject);
                serializeObjectXmlString = textWriter.ToString();
            }

            var xmlObj = XDocument.Parse(serializeObjectXmlString);

            // Removes any earlier element with the same root name, so each type appears at most
            // once in the file.
            rootElem.Elements()
                    .Where(x => x.Name == xmlObj.Root.Name)
                    .ToList()
                    .ForEach(x => x.Remove());

            rootElem.Add(xmlObj.Root);

            launcherConfig.Save(configFilePath);
        }

        private T DeserializeData<T>(XElement node)
        {
            var serializer = new XmlSerializer(typeof(T));

            using (var memoryStream = new MemoryStream())
            {
                node.Save(memoryStream);
                memoryStream.Position = 0;
                // Position must be reset to 0 after Save, or the serializer reads from the end of
                // the stream.
                return (T)serializer.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Must match the root name SerializeData writes, e.g. EnvironmentsData carries XmlType
        /// "Environments", so its element is looked up as "Environments".
        /// </summary>
        private string GetXmlTypeName<T>()
        {
            var type = typeof(T);
            var xmlTypeAttribute = type.GetCustomAttributes(typeof(XmlTypeAttribute), false).FirstOrDefault() as
                    XmlTypeAttribute;

            if (xmlTypeAttribute != null)
            {
                return xmlTypeAttribute.TypeName;
            }

            return type.Name;
        }


        /// <summary>
        ///     Loads the Xml file into an XDocument object, or creates a new XElement if none exists
        /// </summary>
        /// <param name="launcherConfig">The XDocument environment launcher config element</param>
        /// <param name="rootElem">The loaded XElement</param>
        private void CreateOrLoadXmlFile(out XDocument launcherConfig, out XElement rootElem)
        {
            // A file that exists but does not parse is silently replaced by an empty "AppConfig"
            // document, which discards its contents on the next save.
            launcherConfig = new XDocument();
            rootElem = new XElement("AppConfig");

            if (File.Exists(configFilePath))
            {
                try
                {
                    launcherConfig = XDocument.Load(configFilePath);
                    rootElem = launcherConfig.Root;
                }
                catch (XmlException)
                {
                    launcherConfig = new XDocument(rootElem);
                }
            }
            else
            {
                launcherConfig = new XDocument(rootElem);
            }
        }
    }
}
