using System.IO;
using System.Xml.Serialization;
using ArcGis_Pro_Connect;

namespace ArcGISProCommon
{
    /// <summary>
    /// Reads and writes the settings as XML in the CyviRel app data folder.
    /// </summary>
    public class SettingsManager
    {
        private const string SettingsFile = "Settings.xml";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Settings));

        /// <summary>
        /// Gives the defaults when no settings have been saved yet.
        /// </summary>
        public Settings LoadSettings()
        {
            string path = GetSettingsFilePath();
            if (!File.Exists(path))
            {
                return new Settings();
            }

            using (var stream = File.OpenRead(path))
            {
                return (Settings) Serializer.Deserialize(stream);
            }
        }

        public void SaveSettings(Settings settings)
        {
            using (var stream = File.Create(GetSettingsFilePath()))
            {
                Serializer.Serialize(stream, settings);
            }
        }

        private static string GetSettingsFilePath()
        {
            return Path.Combine(new ApplicationInfo().GetJallenexAppDataPath(), SettingsFile);
        }
    }
}
