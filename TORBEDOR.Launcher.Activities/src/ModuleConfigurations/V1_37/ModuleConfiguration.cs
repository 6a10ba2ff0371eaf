/*
 * Configures the 1.37 activities package by finding the installed workflow robot executable and
 * setting the connection string for it. The path is resolved in two steps, a version subfolder of
 * the activities directory and then the executable inside it, and each step throws
 * ModuleConfigurationException when nothing matches. That path is passed both to
 * GetConnectionStringSettings, with the configured connection string name, and to the
 * ProductConfigurationService that SetConnectionString receives.
 */
using System;
using System.Configuration;
using System.IO;
using TORBEDOR.Launcher.Activities.Definitions;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Services;

namespace TORBEDOR.Launcher.Activities.ModuleConfigurations.V1_37
{
    public class ModuleConfiguration : ModuleConfigurationPackageBase
    {
        public override string ModuleName => Module.Names.ModuleName;

        public override void Configure(Version version, IModuleParameterProvider moduleParameterProvider, Contract.Enums.ConfigurationModeEnum configurationModeEnum)
        {
            var workflowRobotExecutableFilePath = GetWorkflowRobotExecutableFilePath(version, moduleParameterProvider);
            var connectionStringSettings = GetConnectionStringSettings(workflowRobotExecutableFilePath, moduleParameterProvider, Definitions.Configuration.ConnectionStringName);
            var productConfigurationService = new ProductConfigurationService(workflowRobotExecutableFilePath);
            SetConnectionString(connectionStringSettings, productConfigurationService);
        }

        protected string GetWorkflowRobotExecutableFilePath(Version version, IModuleParameterProvider moduleParameterProvider)
        {
            var activitiesDirectory = moduleParameterProvider.GetActivitiesDirectory();
            var workflowRobotDirectory = GetActivitiesVersionDirectory(version, activitiesDirectory);
            return GetExecutableFilePath(workflowRobotDirectory);
        }

        protected string GetExecutableFilePath(string activitiesDirectory)
        {
            var executableFilePath = Path.Combine(activitiesDirectory, Module.Names.WorkflowRobotExecutableFileName);
            // Only an existing file counts; a missing executable stops configuration before any
            // connection string is read.
            if (File.Exists(executableFilePath))
            {
                return executableFilePath;
            }

            throw new ModuleConfigurationException($"Configuration of {Module.Names.ModuleName} failed. Workflow robot executable not found in {executableFilePath}.");
        }

        protected string GetActivitiesVersionDirectory(Version version, string activitiesMainDirectory)
        {
            var activitiesDirectories = Directory.GetDirectories(activitiesMainDirectory);
            var activitiesFolderNameVersion = new Version(version.Major, version.Minor, version.Build).ToString();

            foreach (var directory in activitiesDirectories)
            {    
                // A substring test on the whole path, so the first listed directory containing the
                // text is returned; "1.37.6" also matches a folder named 1.37.61.
                if (directory.Contains(activitiesFolderNameVersion))
                {
                    return directory;
                }
            }

            throw new ModuleConfigurationException($"Configuration of {Module.Names.ModuleName} failed. Activities directory with version {version} not found.");
        }
    }
}
