/*
 * Downloads the launcher's update description XML and turns it into an UpdateData object.
 * GetXmlNode picks the child of the root whose name matches the XmlType name of UpdateData, and
 * only that element is serialized back into memory and deserialized. A missing stream or element
 * gives null, while any exception is logged and rethrown as RepoServiceException.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using TORBEDOR.Launcher.Logic.Configuration.ConfigData;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class UpdateDataProvider : IUpdateDataProvider
    {
        #region GetUpdateData

        /// <summary>
        ///     Gets the update data.
        /// </summary>
        /// <param name="latestVersionXmlFileAddress">The source URI.</param>
        public UpdateData GetUpdateData(Uri latestVersionXmlFileAddress)
        {
            try
            {
                var webClientService = new WebClientService();
                var webClient = webClientService.GetWebClient();
                using var stream = webClient.OpenRead(latestVersionXmlFileAddress);
                if (stream == null)
                {
                    return null;
                }

                var textReader = new StreamReader(stream);

                var updateDataNode = GetXmlNode(textReader);
                if (updateDataNode == null)
                {
                    return null;
                }

                var serializer = new XmlSerializer(typeof(UpdateData));

                using var memoryStream = new MemoryStream();
                // The selected element is written out as a document of its own, so XmlSerializer
                // reads it as the root; for a root with children Meta and UpdateData, only
                // UpdateData is read.
                updateDataNode.Save(memoryStream);
                memoryStream.Position = 0;
                var result = (UpdateData)serializer.Deserialize(memoryStream);

                stream.Close();
                return result;
            }
            catch (Exception ex)
            {
                LogExtension.ExtendedLogging("Repo for Launcher update is not available.");
                LogHelper.LogError(string.Format("Repo for Launcher update is not available. See: {0}", ex));
                // Null results above are returned normally; only exceptions reach this point, and
                // the full exception text is kept in the message.
                throw new RepoServiceException(string.Format("Repo for Launcher update is not available. See: {0}", ex));
            }
        }

        private XElement GetXmlNode(TextReader textReader)
        {
            var rootElement = XDocument.Load(textReader).Root;
            var typeAttribute =
                typeof(UpdateData).GetCustomAttributes(typeof(XmlTypeAttribute), false)
                    .FirstOrDefault() as XmlTypeAttribute;

            // Falls back to "UpdateData" when the class has no XmlType attribute.
            var type = typeAttribute == null ? "UpdateData" : typeAttribute.TypeName;

            if (rootElement == null)
            {
                return null;
            }

            // Only direct children of the root are checked, and the first match wins.
            return rootElement.Elements().FirstOrDefault(x => x.Name == type);
        }

        #endregion
    }
}
