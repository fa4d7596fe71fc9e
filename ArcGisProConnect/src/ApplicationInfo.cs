using System;
using System.IO;
using System.Linq;
using System.Reflection;

using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Contains metadata about the application, such as its version.
    /// </summary> 
    public class ApplicationInfo : IApplicationInfo
    {
        /// <summary>
        /// Returns the full path to the directory where the application is installed.
        /// </summary>
        /// <returns>The installation path.</returns>
        public string GetInstallationPath()
        {
            // Location of the executing assembly, so this is the add-in's own folder, not the host
            // application's folder.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Returns the full path to the CyviRel app data directory, creating it if necessary.
        /// </summary>
        /// <returns>The appdata path.</returns>
        public string GetJallenexAppDataPath()
        {
            // The folder name is fixed, so every call resolves to the same per-user directory
            // under the roaming application data folder.
            string appDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "CyviRel");
            // CreateDirectory also succeeds when the folder exists; the check only skips a
            // redundant call.
            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }

            return appDataPath;
        }

        /// <summary>
        /// Returns the version of the running add-in.
        /// </summary>
        /// <returns>The add-in version.</returns>
        public string GetAddInVersion()
        {
            // Reads this add-in's assembly, whereas GetArcGisVersion reads the entry assembly of
            // the host process.
            return GetAssemblyFileVersion(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Returns the first three fields of the version of the ArcGIS application.
        /// </summary>
        /// <returns>The ArcGIS version.</returns>
        public string GetArcGisVersion() => GetAssemblyFileVersion(Assembly.GetEntryAssembly())
            .Split('.')
            .Take(3)
            .Aggregate((prev, next) => prev + "." + next);

        private static string GetAssemblyFileVersion(Assembly assembly) =>
            ((AssemblyFileVersionAttribute) assembly
                .GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)
                .First())
            .Version;
    }
}
