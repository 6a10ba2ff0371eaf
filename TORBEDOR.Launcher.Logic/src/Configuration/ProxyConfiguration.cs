using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TORBEDOR.Wpf.Common.UI.Configuration.Base;
using TORBEDOR.Launcher.Logic.Configuration.Sections;
using JetBrains.Annotations;

namespace TORBEDOR.Launcher.Logic.Configuration
{

	/// <summary>
	///     Represents the Proxy-Configuration of the launcher. <br />
	/// </summary>
	[PublicAPI]
	public class ProxyConfiguration : ConfigurationBase
	{
		/// <summary>
		///     the proxy Section in the Launcher-config file
		/// </summary>
		private readonly ProxySection _proxySection;

		/// <summary>
		///     initialize the <see cref="ProxyConfiguration"/>
		/// </summary>
		public ProxyConfiguration()
			: base(
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Definitions.Directories.DefaultPaths.Configuration),
				Definitions.Files.Names.LauncherConfiguration)
		{
			// All properties read and write through this one section object.
			_proxySection = GetSection<ProxySection>(Definitions.Configuration.Sections.Proxy, true, true);
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance is automatic detect.
		/// </summary>
		/// <value>
		///     <c>true</c> if this instance is automatic detect; otherwise, <c>false</c>.
		/// </value>
		public bool IsAutoDetect
		{
			get { return _proxySection.IsAutoDetect; }
			set
			{
				_proxySection.IsAutoDetect = value;
				// Each setter saves immediately under its own property name.
				Save(nameof(IsAutoDetect));
			}
		}

		/// <summary>
		///     Gets or sets the address.
		/// </summary>
		/// <value>
		///     The address.
		/// </value>
		public string Address
		{
			get { return _proxySection.Address; }
			set
			{
				_proxySection.Address = value;
				Save(nameof(Address));
			}
		}

		/// <summary>
		///     Gets or sets the port.
		/// </summary>
		/// <value>
		///     The port.
		/// </value>
		public string Port
		{
			get { return _proxySection.Port; }
			set
			{
				// Port is kept as free text and is not checked to be numeric; its default is
				// empty.
				_proxySection.Port = value;
				Save(nameof(Port));
			}
		}

		/// <summary>
		///     Gets or sets the user.
		/// </summary>
		/// <value>
		///     The user.
		/// </value>
		public string User
		{
			get { return _proxySection.User; }
			set
			{
				_proxySection.User = value;
				Save(nameof(User));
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
			get { return _proxySection.Password; }
			set
			{
				_proxySection.Password = value;
				Save(nameof(Password));
			}
		}

		/// <summary>
		/// The type attribute reads "&lt;namespace&gt;.ProxySection, &lt;assembly name&gt;". The
		/// literal class name must track any rename or move of ProxySection, or new files will
		/// reference a missing type.
		/// </summary>
		protected override XElement GetSectionConfigurationElement()
		{
			//needed for newly created files!
			return new XElement(Definitions.Configuration.AttributeNames.Section,
				new XAttribute(Definitions.Configuration.AttributeNames.Name, Definitions.Configuration.Sections.Proxy),
				new XAttribute(Definitions.Configuration.AttributeNames.Type, typeof(ProxySection).Namespace + ".ProxySection, " + Assembly.GetAssembly(typeof(ProxyConfiguration)).GetName().Name));
		}

		protected override XElement GetSectionDefaultElement()
		{
			// Defaults: auto-detection is on and every other value is an empty string. XAttribute
			// rejects null, so none of these may be null.
			return new XElement(Definitions.Configuration.Sections.Proxy,
				new XAttribute("IsAutoDetect", true),
				new XAttribute("Address", string.Empty),
				new XAttribute("Port", string.Empty),
				new XAttribute("User", string.Empty),
				new XAttribute("Password", string.Empty));
		}
	}
}
