using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TORBEDOR.Wpf.Common.UI.Configuration.Base;
using TORBEDOR.Wpf.Common.UI.Configuration.Converter;
using TORBEDOR.Launcher.Logic.Configuration.ConfigData;
using TORBEDOR.Launcher.Logic.Configuration.Sections;
using JetBrains.Annotations;

namespace TORBEDOR.Launcher.Logic.Configuration
{
	/// <summary>
	///     Represents the Login-Configuration of the launcher. <br />
	/// </summary>
	[PublicAPI]
	public class LoginConfiguration : ConfigurationBase
	{
		/// <summary>
		///     the login Section in the Launcher-config file
		/// </summary>
		private readonly LoginSection _loginSection;

		/// <summary>
		///     the default login Data
		/// </summary>
		private readonly LoginData _defaultLoginData;

		/// <summary>
		///     initialize <see cref="LoginConfiguration " />
		/// </summary>
		public LoginConfiguration()
			: base(
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Definitions.Directories.DefaultPaths.Configuration),
				Definitions.Files.Names.LauncherConfiguration)
		{
			// Defaults come from a file in the configuration directory; a null result means none
			// could be loaded.
			_defaultLoginData = new XmlToConfigConverter().LoadXmlConfig<LoginData>(Path.GetDirectoryName(ConfigurationFile));

			if (_defaultLoginData == null)
			{
				// Every default is set explicitly because GetSectionDefaultElement writes each one
				// as an XAttribute, and XAttribute rejects a null value.
				_defaultLoginData = new LoginData();
				_defaultLoginData.EmailAddress = string.Empty;
				_defaultLoginData.EmailIsRemembered = false;
				_defaultLoginData.Password = string.Empty;
			}

			// Kept after _defaultLoginData is assigned: GetSectionDefaultElement reads that field
			// and would fail on null.
			_loginSection = GetSection<LoginSection>(Definitions.Configuration.Sections.Login, true, true);
		}

		/// <summary>
		///     Gets or sets the email address.
		/// </summary>
		/// <value>
		///     The email address.
		/// </value>
		public string EmailAddress
		{
			get { return _loginSection.EmailAddress; }
			set
			{
				_loginSection.EmailAddress = value;
				// Each setter persists right away, so setting three properties means three saves.
				Save(nameof(EmailAddress));
			}
		}

		/// <summary>
		///     Gets or sets the password.
		/// </summary>
		/// <value>
		///     The password.
		/// </value>
		public string Password
		{
			get { return _loginSection.Password; }
			set
			{
				_loginSection.Password = value;
				Save(nameof(Password));
			}
		}

		/// <summary>
		///     Gets or sets a value indicating whether [email is remembered].
		/// </summary>
		/// <value>
		///     <c>true</c> if [email is remembered]; otherwise, <c>false</c>.
		/// </value>
		public bool EmailIsRemembered
		{
			get { return _loginSection.EmailIsRemembered; }
			set
			{
				_loginSection.EmailIsRemembered = value;
				Save(nameof(EmailIsRemembered));
			}
		}

		/// <summary>
		/// The type attribute reads "&lt;namespace&gt;.LoginSection, &lt;assembly name&gt;". The
		/// literal class name must follow any rename or move of LoginSection, or files created from
		/// it will name a type that no longer exists.
		/// </summary>
		protected override XElement GetSectionConfigurationElement()
		{
			//needed for newly created files!
			return new XElement(Definitions.Configuration.AttributeNames.Section,
				new XAttribute(Definitions.Configuration.AttributeNames.Name, Definitions.Configuration.Sections.Login),
				new XAttribute(Definitions.Configuration.AttributeNames.Type, typeof(LoginSection).Namespace + ".LoginSection, " + Assembly.GetAssembly(typeof(LoginConfiguration)).GetName().Name));
		}

		/// <summary>
		///     defaults the element.
		/// </summary>
		/// <returns></returns>
		protected override XElement GetSectionDefaultElement()
		{
			return new XElement(Definitions.Configuration.Sections.Login,
				new XAttribute("EmailAddress", _defaultLoginData.EmailAddress),
				new XAttribute("Password", _defaultLoginData.Password),
				new XAttribute("EmailIsRemembered", _defaultLoginData.EmailIsRemembered));
		}
	}
}
