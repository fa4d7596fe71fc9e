/*
 * Assembles a URL from a protocol, host, path and URL-encoded query parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ArcGis_Pro_Connect
{
    public class UrlBuilder
    {
        /// <summary>
        /// Each entry is an already-encoded "name=value" pair; order is kept, and duplicate names
        /// are kept too.
        /// </summary>
        private IList<string> queryParams = new List<string>();

        public UrlBuilder()
        {
            Protocol = "http";
        }

        public string Protocol { get; set; }

        public string Host { get; set; }

        public string Path { get; set; }

        public string Query
        {
            get { return string.Join("&", queryParams.ToArray()); }
        }

        public string Url
        {
            get
            {
                var queryString = queryParams.Count == 0 ? string.Empty : "?" + Query;
                // The path follows a fixed slash after the host, so it is given without a leading
                // slash; the "?" is added only when at least one parameter exists.
                return String.Format("{0}://{1}/{2}{3}", Protocol, Host, Path, queryString);
            }
        }

        public void AddQueryParameter(string name, string value)
        {
            // Both parts are encoded with HttpUtility.UrlEncode; for example, name "a b" with
            // value "x&y" becomes "a+b=x%26y".
            queryParams.Add(string.Format("{0}={1}", HttpUtility.UrlEncode(name), HttpUtility.UrlEncode(value)));
        }
    }
}
