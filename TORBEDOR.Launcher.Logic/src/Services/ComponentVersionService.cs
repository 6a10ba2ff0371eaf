/*
 * Downloads a semicolon-separated list of component versions and turns each data row into a
 * ComponentVersion holding a component code, a release version and an upgrade code. GetRepoData
 * opens the address with a web client from WebClientService. It skips the first row as a header
 * and hands every later row to GetComponentVersionFromLine, keeping only the rows that method
 * accepts. Any failure while reading or parsing is logged and rethrown as a RepoServiceException.
 */
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class ComponentVersionService
    {
        /// <summary>
        /// The address comes from DevelopmentConfiguration.GetUrl, which is given a selector for
        /// the component codes entry and a fallback address.
        /// </summary>
        private readonly Uri _uri = new Uri(DevelopmentConfiguration.GetUrl(x => x.ComponentProductCodesUrl, @"https://downloads.vendor.example/Public/Launcher/ProductCodes/RPA_Components_ProductCodes.csv"));

        public List<ComponentVersion> GetRepoData()
        {
            try
            {
                using (var responseStreamData = GetWebClient().OpenRead(_uri))
                {
                    if (responseStreamData == null)
                    {
                        // A null stream gives null, not an empty list.
                        return null;
                    }

                    StreamReader sr = new StreamReader(responseStreamData);

                    // Skip header
                    sr.ReadLine();

                    var versions = new List<ComponentVersion>();
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        var componentVersion = GetComponentVersionFromLine(line);
                        if (componentVersion != null)
                            versions.Add(componentVersion);
                    }

                    responseStreamData.Close();

                    return versions;
                }
            }
            catch (Exception exception)
            {
                LogExtension.ExtendedLogging("Repo for Launcher update is not available.");
                LogHelper.LogError($"Repo for Launcher update is not available. See: {exception}");
                throw new RepoServiceException($"Repo for Launcher update is not available. See: {exception}");
            }
        }

        /// <summary>
        /// Accepts only a line with exactly three fields. "a;b" or an empty line gives null and is
        /// skipped. A three-field line with a malformed GUID or version throws instead, and
        /// GetRepoData turns that into a RepoServiceException.
        /// </summary>
        protected ComponentVersion GetComponentVersionFromLine(string line)
        {
            var split = line?.Split(';');
            if (split == null) return null;
            if (split.Length != 3) return null;
            return new ComponentVersion
            {
                ComponentCode = new Guid(split[0]),
                ReleaseVersion = Version.Parse(split[1]),
                UpgradeCode = new Guid(split[2])
            };
        }

        private System.Net.WebClient GetWebClient()
        {
            return new WebClientService().GetWebClient();
        }
    }
}
