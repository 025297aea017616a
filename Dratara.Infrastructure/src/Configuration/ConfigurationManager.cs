using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dratara.Infrastructure.Configuration.Core
{
    public interface IConfigurationManager
    {
        /// <summary>
        /// The value of an application setting, or null when the key is not set.
        /// </summary>
        string GetApplicationSettingByKey(string key);
    }

    /// <summary>
    /// Reads the application settings (configuration/appSettings/add key value) of settings.config.
    /// </summary>
    public class SettingsConfigurationManager : IConfigurationManager
    {
        public const string DefaultFileName = "settings.config";

        private readonly string _path;

        /// <param name="path">The settings file; by default settings.config beside the program.</param>
        public SettingsConfigurationManager(string path = null)
        {
            _path = path ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultFileName);
        }

        public string GetApplicationSettingByKey(string key)
        {
            if (!File.Exists(_path)) return null;

            return XDocument.Load(_path).Root?
                .Elements("appSettings").Elements("add")
                .LastOrDefault(add => (string)add.Attribute("key") == key)?
                .Attribute("value")?.Value;
        }
    }
}
