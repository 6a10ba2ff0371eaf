/*
 * Keeps an XML file of installed plug-ins in step with the subdirectories of a plug-in root
 * directory, and holds one InstalledPlugin per directory name in memory. The constructor either
 * reconciles an existing file that loads and passes the schema check with the directories on disk,
 * or builds a new file from each directory's metadata. Both paths fill the dictionary and save the
 * file. Later calls to SetPluginEnabled or UpdatePluginEntry reload the file, edit one plugin
 * element's enabled flag and stored exception, and write it back. Exception text goes through
 * EscapeString on write and UnescapeString on read, so characters XML cannot hold survive the
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using TORBEDOR.Launcher.Logic.Configuration.ConfigData;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Logging;
using TORBEDOR.PluginAssembly;
using JetBrains.Annotations;

namespace TORBEDOR.Launcher.Logic.Configuration
{
	public class PluginConfigManager
	{
		private const string ConfigElementName = "configuration";
		private const string PluginsElementName = "plugins";
		private const string PluginElementName = "plugin";
		private const string DirectoryAttributeName = "directory";
		private const string EnabledElementName = "enabled";
		private const string VersionElementName = "version";
		private const string ExceptionElementName = "exception";

		private readonly string _configFilePath;

		/// <summary>
		/// Keyed by the plug-in's directory name, which is the same value stored in each plugin
		/// element's directory attribute.
		/// </summary>
		private readonly IDictionary<string, InstalledPlugin> _plugins;

		public string PluginRootDirectory { get; }

		private static string EscapeString(string text)
		{
			var sb = new StringBuilder();
			foreach (char c in text)
			{
				if (XmlConvert.IsXmlChar(c))
				{
					if (c == '\\')
					{
						sb.Append('\\');
					}

					sb.Append(c);
				}
				else
				{
					sb.Append(@"\u");

					// Writes the high byte and then the low byte; a char is at most 65535, so c /
					// 256 never exceeds 255 and the byte cast loses nothing.
					sb.Append(((byte) (c / 256)).ToString("x2"));
					sb.Append(((byte) (c % 256)).ToString("x2"));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Reverses EscapeString. A backslash followed by 'u' and at least four more characters
		/// decodes those four hex digits; any other backslash takes the next character literally. A
		/// backslash at the very end is kept as is.
		/// </summary>
		private static string UnescapeString(string text)
		{
			if (text == null)
			{
				return null;
			}

			var sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i < text.Length - 1)
				{
					char next = text[i + 1];
					if (i < text.Length - 5 && next == 'u')
					{
						// Hex values above 7fff parse to negative Int16 values, for example "ffff"
						// gives -1, and the char cast restores U+FFFF.
						sb.Append((char) Convert.ToInt16(text.Substring(i + 2, 4), 16));
						i += 5;
					}
					else
					{
						sb.Append(next);
						++i;
					}
				}
				else
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// A missing file, or one that fails ConfigValid, is replaced by a freshly generated one,
		/// which discards its stored enabled flags and exceptions.
		/// </summary>
		public PluginConfigManager(string pluginRootDirectory, string configDirectory)
		{
			PluginRootDirectory = pluginRootDirectory;

			_configFilePath = Path.Combine(configDirectory, Definitions.Files.Names.ConfigFilename);

			_plugins = new Dictionary<string, InstalledPlugin>();

			if (File.Exists(_configFilePath) && ConfigValid())
			{
				UpdateConfig();
			}
			else
			{
				GenerateConfigFromMetadata();
			}
		}

		/// <summary>
		/// Builds a new dictionary on every access, so callers cannot add or remove entries. The
		/// InstalledPlugin objects themselves are the same instances held internally.
		/// </summary>
		public IReadOnlyDictionary<string, InstalledPlugin> InstalledPlugins
			=> new Dictionary<string, InstalledPlugin>(_plugins);

		/// <summary>
		/// Throws ArgumentException for any name that is not a key of _plugins, that is, not a
		/// known directory name.
		/// </summary>
		public InstalledPlugin SetPluginEnabled(string pluginName, bool isEnabled)
		{
			if (!_plugins.TryGetValue(pluginName, out InstalledPlugin plugin))
			{
				throw new ArgumentException($"The plugin with the name '{pluginName}' does not exist.");
			}

			return UpdatePluginEntry(plugin, isEnabled);
		}

		/// <summary>
		/// Rereads the file on every call, so edits go against what is on disk. A non-null Status
		/// rewrites the stored exception. An exception, an error message, or a FailedToLoad,
		/// InvalidMetadata or Crashed status records that exception and forces enabled to false
		/// unless the caller passed a value. Example: a Crashed plugin with isEnabled null ends up
		/// disabled, with its exception saved.
		/// </summary>
		[MustUseReturnValue]
		protected internal InstalledPlugin UpdatePluginEntry([NotNull] InstalledPlugin plugin, bool? isEnabled = null)
		{
			bool fileWasChanged = false;

			// A plug-in with invalid metadata has none; its entry is found by its folder name.
			string pluginName = plugin.Metadata?.Name ?? Path.GetFileName(plugin.Directory);
			// XElement.Load returns the root configuration element, so the plugins element is its
			// direct child.
			var doc = XElement.Load(_configFilePath);
			XElement pluginElement = doc?.Element(PluginsElementName)?
				.Elements(PluginElementName).FirstOrDefault(p => p?.Attribute(DirectoryAttributeName)?.Value == pluginName);
			XElement enabledElement = pluginElement?.Element(EnabledElementName);

			// Throws when either the plugin element or its enabled child is missing.
			if (enabledElement == null)
			{
				LogHelper.LogError($"The plugin with the name '{pluginName}' could not be found in the configuration file, but it exists in the internal dictionary.");
				LogExtension.ExtendedLogging("Keys in _plugins: " + string.Join(",", _plugins.Keys.ToArray()));
				LogExtension.ExtendedLogging($"Keys in config file '{_configFilePath}': " + string.Join(",", doc?.Element(PluginsElementName)?.Elements(PluginElementName).Select(p => p?.Attribute(DirectoryAttributeName)?.Value).ToArray()));
				throw new ArgumentException($"The plugin with the name '{pluginName}' could not be found in the configuration file.");
			}
			else
			{
				if (plugin.Status != null)
				{
					Exception exception = null;
					if (plugin.Status.Exception != null || !string.IsNullOrEmpty(plugin.Status.ErrorMessage)
						|| plugin.Status.LoadStatus == PluginLoadStatus.FailedToLoad
						|| plugin.Status.LoadStatus == PluginLoadStatus.InvalidMetadata
						|| plugin.Status.LoadStatus == PluginLoadStatus.Crashed)
					{
						if (!isEnabled.HasValue)
						{
							isEnabled = false;
						}

						// Without an exception object, the error message is wrapped in a plain
						// Exception so that a type and a message can still be written.
						exception = plugin.Status.Exception ?? new Exception(plugin.Status.ErrorMessage);
					}

					XElement exceptionElement = pluginElement.Element(ExceptionElementName);

					SetExceptionElement(pluginElement, exceptionElement, exception);
					// Any non-null status counts as a change, so the file is saved even if the
					// exception element ends up as it was.
					fileWasChanged = true;
				}

				if (isEnabled.HasValue)
				{
					// Keeps the in-memory config and the XML value in agreement.
					plugin.Config.IsEnabled = (bool) isEnabled;
					enabledElement.Value = XmlConvert.ToString((bool) isEnabled);
					fileWasChanged = true;
				}

				if (fileWasChanged)
				{
					doc.Save(_configFilePath);
				}

				return plugin;
			}
		}

		/// <summary>
		/// A null exception removes the element. Otherwise the element is created or emptied, then
		/// filled with the escaped type name and message. A failure while doing so is only logged,
		/// which can leave the element empty.
		/// </summary>
		private void SetExceptionElement(XElement pluginElement, XElement exceptionElement, Exception exception)
		{
			if (exception == null)
			{
				exceptionElement?.Remove();
				return;
			}
			
			if (exceptionElement == null)
			{
				exceptionElement = new XElement(ExceptionElementName);
				pluginElement.Add(exceptionElement);
			}
			else
			{
				exceptionElement.RemoveAll();
			}

			try
			{
				exceptionElement.Add(
					new XElement(PreviousException.OriginalTypeElementName, EscapeString(exception.GetType().FullName)),
					new XElement(PreviousException.MessageElementName, EscapeString(exception.Message)));
			}
			catch (Exception e)
			{
				LogHelper.LogWarning(
					$"Could not serialize the following exception: {exception}{Environment.NewLine}" +
					$"The exception that was thrown trying to serialize the aforementioned exception was: {e}");
			}
		}

		/// <summary>
		/// Starts from an empty plugins element and overwrites any existing file.
		/// </summary>
		private void GenerateConfigFromMetadata()
		{
			var configDocument = new XDocument(
				new XDeclaration("1.0", "utf-8", null),
				new XElement(ConfigElementName, new XElement(PluginsElementName)));

			CreatePluginEntries(configDocument, Directory.GetDirectories(PluginRootDirectory));

			configDocument.Save(_configFilePath);
		}
		
		/// <summary>
		/// Produces a disabled entry without metadata. Only an XmlSchemaValidationException is
		/// passed on to the status; for other exception types the "as" cast yields null.
		/// </summary>
		private InstalledPlugin GetInvalidMetadataPlugin(
			string pluginDirectory, Exception ex, Version previousVersion = null, PreviousException previousException = null)
		{
			return new InstalledPlugin(PluginStatus.InvalidMetadata($"Invalid or missing metadata for plugin {pluginDirectory}.", ex as XmlSchemaValidationException),
											 null /*metadata*/,
											 pluginDirectory,
											 new PluginConfig(false /*isEnabled*/, previousVersion, previousException),
											 null /*dependents*/);
		}

		/// <summary>
		/// A name mismatch only logs a warning; the metadata is still returned.
		/// </summary>
		private PluginMetadata GetAndValidateMetadata(string pluginName, string pluginDirectory)
		{
			var metadata = new PluginMetadata(pluginDirectory);
			string loadedName = metadata.Metadata["metadata"]?["name"]?.InnerText;
			if (loadedName != metadata.Name)
			{
				LogHelper.LogWarning($"The name '{loadedName}' specified in the plugin metadata file does not match the directory name '{metadata.Name}'!");
			}
			return metadata;
		}

		/// <summary>
		/// New plug-ins start enabled unless their metadata requires manual activation. When
		/// metadata loading fails, the plugin is stored as an invalid-metadata entry, but no XML
		/// element is added for it.
		/// </summary>
		private void CreatePluginEntries(XDocument configDocument, IEnumerable<string> pluginDirectories)
		{
			foreach (var pluginDirectory in pluginDirectories)
			{
				InstalledPlugin configEntry = null;
				XElement pluginElement = null;
				string pluginName = Path.GetFileName(pluginDirectory);
				try
				{
					PluginMetadata metadata = GetAndValidateMetadata(pluginName, pluginDirectory);
					var config = new PluginConfig(!metadata.ManualActivationRequired, null, null);
					//Add the xml config entry
					pluginElement = new XElement(PluginElementName,
						new XAttribute(DirectoryAttributeName, pluginName),
						new XElement(VersionElementName, metadata.Version.ToString()),
						new XElement(EnabledElementName, config.IsEnabled));

					configEntry = new InstalledPlugin(metadata, pluginDirectory, config);

				}
				catch (Exception ex)
				{
					LogHelper.LogWarning($"Could not generate config entry for plugin: {ex}");
					configEntry = GetInvalidMetadataPlugin(pluginDirectory, ex);
				}

				_plugins[pluginName] = configEntry;

				if (pluginElement != null)
				{
					configDocument
						.Element(ConfigElementName)
						.Element(PluginsElementName)
						.Add(pluginElement);
				}
			}
		}

		/// <summary>
		/// Directories that have an entry are taken out of the set as they are matched. Entries
		/// whose directory is gone are dropped, and whatever directories remain get new entries.
		/// Matching is an exact string comparison, so Path.Combine(root, name) must equal the path
		/// that Directory.GetDirectories returned.
		/// </summary>
		private void UpdateConfig()
		{
			//Get all plugin directories and remove all non-valid ones from the config file
			var pluginDirectories = new HashSet<string>(Directory.GetDirectories(PluginRootDirectory));
			var configDocument = XDocument.Load(_configFilePath);
			var removeElements = new List<XElement>();
			foreach (var configEntry in configDocument.Element(ConfigElementName).Element(PluginsElementName)
				.Elements(PluginElementName))
			{
				//Get the directory name and the full plugin directory path
				string directoryName = configEntry.Attribute(DirectoryAttributeName).Value;
				string pluginDirectoryPath = Path.Combine(PluginRootDirectory, directoryName);
				if (pluginDirectories.Contains(pluginDirectoryPath))
				{
					pluginDirectories.Remove(pluginDirectoryPath);

					//Load the plugin metadata, apply the config, then overwrite the file with updated changes
					InstalledPlugin plugin = null;
					Version previousVersion = null;
					PreviousException previousException = null;
					XElement exceptionElement = null;
					try
					{
						PluginMetadata metadata = GetAndValidateMetadata(directoryName, pluginDirectoryPath);
						// The recorded version becomes the plugin's previous version. When it
						// differs from the current metadata version, the element is rewritten
						// below.
						previousVersion = Version.Parse(configEntry.Element(VersionElementName).Value);
						exceptionElement = configEntry.Element(ExceptionElementName);

						if (exceptionElement != null)
						{
							string exceptionType = UnescapeString(exceptionElement.Element(PreviousException.OriginalTypeElementName)?.Value);
							string exceptionMessage = UnescapeString(exceptionElement.Element(PreviousException.MessageElementName)?.Value);
							
							if (!string.IsNullOrEmpty(exceptionType) && !string.IsNullOrEmpty(exceptionMessage))
							{
								previousException = new PreviousException(exceptionType, exceptionMessage);
							}
						}

						bool isEnabled = XmlConvert.ToBoolean(configEntry.Element(EnabledElementName).Value);
						plugin = new InstalledPlugin(metadata, pluginDirectoryPath,
							new PluginConfig(isEnabled, previousVersion, previousException));
						if (metadata.Version != previousVersion)
						{
							configEntry.Element(VersionElementName).Value = metadata.Version.ToString();
						}
					}
					catch (Exception ex)
					{
						LogHelper.LogWarning($"Could not load metadata to update config: {ex}");
						// Keeps any previous version and exception parsed before the failure, then
						// replaces the stored exception with the new one.
						plugin = GetInvalidMetadataPlugin(pluginDirectoryPath, ex, previousVersion, previousException);
						SetExceptionElement(configEntry, configEntry.Element(ExceptionElementName), ex);
					}

					_plugins[directoryName] = plugin;
				}
				else
				{
					removeElements.Add(configEntry);
				}
			}
			// Removal is deferred until here because removing elements while Elements() is being
			// enumerated would disturb the loop.
			foreach (var element in removeElements)
			{
				element.Remove();
			}

			//Create entries for remaining directories
			CreatePluginEntries(configDocument, pluginDirectories);

			configDocument.Save(_configFilePath);
		}

		/// <summary>
		/// Any load or validation error is logged and returns false, which makes the constructor
		/// regenerate the file. If the schema file is absent next to the PluginMetadata assembly,
		/// any well-formed XML passes.
		/// </summary>
		private bool ConfigValid()
		{
			try
			{
				var validatingDoc = new XmlDocument();
				validatingDoc.Load(_configFilePath);

				var schemaFilePath = Path.Combine(Path.GetDirectoryName(typeof(PluginMetadata).Assembly.Location), Definitions.Files.Names.SchemaDefinitionFilename);
				if (File.Exists(schemaFilePath))
				{
					validatingDoc.Schemas.Add(null, schemaFilePath);
					// With no handler given, Validate throws on the first schema error, which the
					// catch turns into false.
					validatingDoc.Validate(null);
				}
				return true;
			}
			catch (Exception e)
			{
				LogHelper.LogWarning("Invalid config xml: " + e.Message);
				return false;
			}
		}
	}
}
