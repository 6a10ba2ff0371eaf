/*
 * Holds the current update information for the launcher. At construction it picks the repository
 * URL, builds the address of the latest-version XML from it and loads that XML once through the
 * provider. The properties then expose the parsed values; they stay null when the provider
 * returned nothing, and IsInitialized reports that case.
 */
using System;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Configuration.ConfigData;
using TORBEDOR.Launcher.Logic.Enums;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class UpdateDataService : IUpdateDataService
    {
        private readonly IUpdateDataProvider _updateDataProvider;
        private readonly IDevelopmentConfiguration _developmentConfiguration;
        private UpdateData _updateData;

        public UpdateDataService() : this(new UpdateDataProvider(), new DevelopmentConfiguration())
        {
        }

        public UpdateDataService(IUpdateDataProvider updateDataProvider, IDevelopmentConfiguration developmentConfiguration)
        {
            // Must be set before GetRepoUrl on the next line, which reads it.
            _developmentConfiguration = developmentConfiguration;
            RepositoryUrl = new Uri(GetRepoUrl());
            // The file name is appended as text, so the repository URL needs a trailing separator
            // for the name to become a path segment under it.
            LatestVersionXmlFileAddress = new Uri(RepositoryUrl + Definitions.Files.Names.LatestVersionXml);

            _updateDataProvider = updateDataProvider;
            // Runs only once; with the default provider a failed download throws
            // RepoServiceException out of this constructor.
            RefreshUpdateData();
        }

        public bool IsInitialized => _updateData != null;
        public Uri RepositoryUrl { get; }
        public Uri LatestVersionXmlFileAddress { get; }
        public Uri LatestUpdateFileAddress { get; private set; }
        public string LatestUpdateFileName { get; private set; }
        public Version LatestVersion { get; private set; }
        public Version RequiredVcRedistributablePackageVersion { get; private set; }

        /// <summary>
        /// Refreshes the update data.
        /// </summary>
        private void RefreshUpdateData()
        {
            _updateData = _updateDataProvider.GetUpdateData(LatestVersionXmlFileAddress);
            if (_updateData == null)
            {
                return;
            }

            LatestUpdateFileName = _updateData.LatestUpdateFileName;
            LatestUpdateFileAddress = new Uri(RepositoryUrl + LatestUpdateFileName);
            // Version.Parse throws on a malformed value; only a missing value gives null.
            LatestVersion = _updateData.LatestVersion == null ? null : Version.Parse(_updateData.LatestVersion);
            RequiredVcRedistributablePackageVersion = _updateData.RequiredVcRedistributablePackageVersion == null
                ? null
                : Version.Parse(_updateData.RequiredVcRedistributablePackageVersion);
        }

        private string GetRepoUrl()
        {
            // The test repository is used only when the configuration exists, its section is
            // present and the switch is on; a null configuration gives the default URL.
            return _developmentConfiguration is not { SectionExists: true, UseTestRepoForMainUpdates: true }
                ? Definitions.Urls.UpdateDirectory : _developmentConfiguration.TestRepoForMainUpdatesUrl;
        }
    }
}
