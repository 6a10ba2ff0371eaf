using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Wpf.Common.UI.Configuration.Base;
using TORBEDOR.Wpf.Common.UI.Configuration.Converter;
using TORBEDOR.Wpf.Common.UI.Configuration.Elements;
using TORBEDOR.Wpf.Common.UI.Configuration.Sections;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using JetBrains.Annotations;

namespace TORBEDOR.Launcher.Logic.Configuration
{
	/// <summary>
	///     Represents the Environment-Configuration of the launcher. <br />
	/// </summary>
	[PublicAPI]
	public class EnvironmentConfiguration : ConfigurationBase, IEnvironmentConfigurationManager
	{
		/// <summary>
		///     the default Environment-Data
		/// </summary>
		private readonly EnvironmentsData _defaultEnvironmentData;

		/// <summary>
		///     the environment Section in the Launcher-config file
		/// </summary>
		private EnvironmentSection _environmentSection;

		/// <summary>
		///     initialize the environementConfiguration
		/// </summary>
		public EnvironmentConfiguration()
			: base(
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Definitions.Directories.DefaultPaths.Configuration),
				Definitions.Files.Names.EnvironmentsConfiguration)
		{
			_defaultEnvironmentData = new XmlToConfigConverter().LoadXmlConfig<EnvironmentsData>(Path.GetDirectoryName(ConfigurationFile));

			_environmentSection = GetSection<EnvironmentSection>("EnvironmentSection", false, false);
		}

		/// <summary>
		///     configs the element.
		/// </summary>
		/// <returns></returns>
		protected override XElement GetSectionConfigurationElement()
		{
			//do not remove, this is necessary to create the section!
			return new XElement(Definitions.Configuration.AttributeNames.Section,
				new XAttribute(Definitions.Configuration.AttributeNames.Name, "EnvironmentSection"),
				new XAttribute(Definitions.Configuration.AttributeNames.Type, typeof(EnvironmentSection).Namespace + ".EnvironmentSection, " +
				                       Assembly.GetAssembly(typeof(EnvironmentSection)).GetName().Name));
		}

		/// <summary>
		///     defaults the element.
		/// </summary>
		/// <returns></returns>
		protected override XElement GetSectionDefaultElement()
		{
			return new XElement("EnvironmentSection",
				new XElement(Definitions.Configuration.Elements.Environment,
					new XAttribute("Default", false),
					new XAttribute("Name", "Name"),
					new XAttribute("Description", "Name"),
					new XAttribute("Server", "Name"),
					new XAttribute("Port", Definitions.Configuration.DefaultValues.Port),
					new XAttribute("Database", "Name"),
					new XAttribute("WindowsAuthentication", false),
					new XAttribute("EnvironmentUser", "Name"),
					new XAttribute("Password", string.Empty)));
		}

		/// <summary>
		///     Converts the environment data to a DatabaseServer.
		/// </summary>
		/// <param name="envDataEnvironment">The environment data environment.</param>
		/// <returns>
		///     <see cref="DatabaseServer" />
		/// </returns>
		public static DatabaseServer ConvertEnvironmentDataToDatabaseServer(EnvironmentData envDataEnvironment)
		{
			if (envDataEnvironment == null)
			{
				return null;
			}

			return new DatabaseServer
			{
				Username =  envDataEnvironment.EnvironmentUser,
				Password = envDataEnvironment.Password,
				Hostname = envDataEnvironment.Server,
				WindowsAuthentication = envDataEnvironment.WindowsAuthentication
			};
		}

		/// <summary>
		///     Loads all data from the configuration file and returns it.
		/// </summary>
		/// <returns></returns>
		public EnvironmentsData LoadEnvironmentsData()
		{
			if (_environmentSection == null)
			{
				if (_defaultEnvironmentData != null)
				{
					SaveEnvironmentsData(_defaultEnvironmentData);
				}
				return _defaultEnvironmentData;
			}

			List<EnvironmentData> convertedEnvironmentDatas = new List<EnvironmentData>();
			foreach (EnvironmentElement environmentSetting in _environmentSection.EnvironmentSettings)
			{
				EnvironmentData environmentData = ConvertElementToEnvironmentData(environmentSetting);
				convertedEnvironmentDatas.Add(environmentData);
			}

			return new EnvironmentsData(convertedEnvironmentDatas);
		}

		/// <summary>
		///     Stores all Environments in the configuration file.
		/// </summary>
		/// <param name="environments"></param>
		public void SaveEnvironmentsData(EnvironmentsData environments)
		{
			_environmentSection = GetSection<EnvironmentSection>("EnvironmentSection", true, false);

			_environmentSection.EnvironmentSettings.Clear();

			foreach (EnvironmentData environment in environments.Environments)
			{
				EnvironmentElement element = ConvertEnvironmentToElement(environment);
				_environmentSection.EnvironmentSettings.Add(element);
			}

			Save(nameof(EnvironmentsData));
		}

		/// <summary>
		///     Makes a environment to the default environment.
		/// </summary>
		/// <param name="environmentData">The environment data.</param>
		/// <returns></returns>
		public EnvironmentsData MakeEnvironmentDefault(EnvironmentData environmentData)
		{
			EnvironmentsData environments = EnvironmentsHelper.SetDefaultEnvironment(LoadEnvironmentsData(), environmentData);

			SaveEnvironmentsData(environments);

			return environments;
		}

		/// <summary>
		///     Saves the environment.
		/// </summary>
		/// <param name="environmentData">The environment data.</param>
		/// <param name="oldEnvironmentData">The old environment data.</param>
		public void SaveEnvironment(EnvironmentData environmentData, EnvironmentData oldEnvironmentData)
		{
			EnvironmentsData environments = EnvironmentsHelper.SetDefaultEnvironment(
				EnvironmentsHelper.AddToEnvironmentsWithUniqueName(
					EnvironmentsHelper.UpdatesEnvironments(
						LoadEnvironmentsData(), environmentData, oldEnvironmentData), environmentData), environmentData);

			SaveEnvironmentsData(environments);

			Save(environmentData.Name);
		}

		/// <summary>
		///     Deletes the environment.
		/// </summary>
		/// <param name="environmentData">The environment data.</param>
		public void DeleteEnvironment(EnvironmentData environmentData)
		{
			EnvironmentsData data = LoadEnvironmentsData();

			EnvironmentData environment = data.Environments.Find(x => x.Name.Equals(environmentData.Name));
			data.Environments.Remove(environment);

			SaveEnvironmentsData(data);
			MakeEnvironmentDefault(data.Environments.FirstOrDefault());
		}

		/// <summary>
		///     Get default environment
		/// </summary>
		/// <returns>
		///     <see cref="EnvironmentData">Default Environment</see>
		/// </returns>
		public EnvironmentData GetDefaultEnvironment()
		{
			EnvironmentsData data = LoadEnvironmentsData();
			return data?.Environments.Count > 0 ? data.Environments.FirstOrDefault(x => x.Default) : null;
		}

		/// <summary>
		///     converts environment Data to environment Element.
		/// </summary>
		/// <param name="environment">The environment.</param>
		/// <returns></returns>
		private EnvironmentElement ConvertEnvironmentToElement(EnvironmentData environment)
		{
			if (environment == null)
			{
				return null;
			}

			return new EnvironmentElement
			{
				Database = environment.Database,
				Default = environment.Default,
				Description = environment.Description,
				EnvironmentUser = environment.EnvironmentUser,
				Name = environment.Name,
				Password = environment.Password,
				Port = environment.Port,
				Server = environment.Server,
				WindowsAuthentication = environment.WindowsAuthentication
			};
		}

		/// <summary>
		///     converts environment element to environment Data.
		/// </summary>
		/// <param name="environmentElement">The environment element.</param>
		/// <returns></returns>
		private EnvironmentData ConvertElementToEnvironmentData(EnvironmentElement environmentElement)
		{
			if (environmentElement == null)
			{
				return null;
			}

			return new EnvironmentData
			{
				Database = environmentElement.Database,
				Default = environmentElement.Default,
				Description = environmentElement.Description,
				EnvironmentUser = environmentElement.EnvironmentUser,
				Name = environmentElement.Name,
				Password = environmentElement.Password,
				Port = environmentElement.Port,
				Server = environmentElement.Server,
				WindowsAuthentication = environmentElement.WindowsAuthentication
			};
		}
	}
}
