/*
 * Checks whether a newer add-in version is published by requesting a version endpoint. The
 * endpoint is built from the configured updates URL and the host ArcGIS version. The response text
 * is taken as the latest version number and cached after the first non-null result. It is then
 * compared field by field with the installed add-in version.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
    public class UpdateChecker : IUpdateChecker
    {
        private readonly IApplicationInfo _applicationInfo;
        private readonly IHttpWrapper _httpWrapper;

        private readonly ILogger _logger = LoggingConfiguration.GetLogger();
        /// <summary>
        /// The cache stays null until a request yields a version, so later calls retry the request
        /// until one succeeds.
        /// </summary>
        private string _latestVersion;

        public UpdateChecker(IApplicationInfo applicationInfo, IHttpWrapper httpWrapper)
        {
            _applicationInfo = applicationInfo;
            _httpWrapper = httpWrapper;
        }

        public async Task<bool> IsNewVersionAvailableAsync()
        {
            var latestVersion = await GetLatestVersionAsync();
            if (latestVersion == null)
            {
                return false;
            }
            else
            {
                // True only when the installed version is lower; for example, installed "1.2.3"
                // against latest "1.3.0" compares 2 with 3 in the second field, giving -1.
                return CompareVersions(_applicationInfo.GetAddInVersion(), latestVersion) == -1;
            }
        }

        public async Task<string> GetLatestVersionAsync()
        {
            if (_latestVersion == null)
            {
                var url = GetVersionUrl();
                // If the response is null, GetVersionNumber throws ArgumentNullException, and that
                // exception propagates to the caller.
                var responseText = await _httpWrapper.GetAsync(url);
                _latestVersion = GetVersionNumber(responseText);
            }
            return _latestVersion;
        }

        internal string GetVersionUrl()
        {
            var currentVersion = _applicationInfo.GetArcGisVersion();
            var updatesUrl = JallenexModule.Current.Settings.UpdatesUrl;
            // Trailing slashes are removed so that joining with "/currentVersion" does not produce
            // a double slash.
            var baseUrl = updatesUrl.TrimEnd('/');
            var path = "currentVersion";
            // The host ArcGIS version is inserted as is; the brackets in the parameter name are
            // not encoded.
            var query = String.Format("name=arcgisproconnect&dependency[arcgispro]={0}", currentVersion);
            return String.Format("{0}/{1}?{2}", baseUrl, path, query);
        }

        internal string GetVersionNumber(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            var versionMatch = input;
            if (versionMatch == null)
            {
                _logger.Warn(string.Format("Current version not found in response '{0}'", input));
                return null;
            }

            // The whole response text is returned as the version, so the endpoint is expected to
            // reply with the bare number.
            return versionMatch.ToString();
        }

        internal int CompareVersions(string version1, string version2)
        {
            int[] fields1, fields2;
            try
            {
                fields1 = GetVersionFields(version1);
                fields2 = GetVersionFields(version2);
            }
            catch (FormatException e)
            {
                throw new ArgumentException(string.Format("Error getting version numbers from '{0}' and '{1}'", version1, version2), e);
            }
            // Versions must have the same number of fields; "1.2" against "1.2.0" throws instead
            // of comparing equal.
            if (fields1.Length != fields2.Length)
            {
                throw new ArgumentException(string.Format("'{0}' and '{1}' are not the same length.", version1, version2));
            }

            // Fields are compared left to right and the first difference decides; for example,
            // "2.0.9" against "2.1.0" returns -1 at the second field.
            for (var i = 0; i < fields1.Length; i++)
            {
                if (fields1[i] < fields2[i]) return -1;
                if (fields1[i] > fields2[i]) return 1;
            }
            return 0;
        }

        private int[] GetVersionFields (string version)
        {
            // Empty entries are dropped, so "1..2" gives the two fields 1 and 2; an empty string
            // gives no fields and throws FormatException.
            var fieldsAsString = version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (fieldsAsString.Length == 0)
            {
                throw new FormatException(string.Format("'{0}' is not a valid version number.", version));
            }
            // A non-numeric field throws FormatException, which CompareVersions wraps; a field too
            // large for an int throws OverflowException, which is not wrapped.
            return fieldsAsString.Select((x) => Convert.ToInt32(x)).ToArray();
        }
    }
}
