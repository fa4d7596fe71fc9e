using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Class HttpWrapper.
    /// </summary>
    /// <seealso cref="IHttpWrapper"/>
    /// <seealso cref="IDisposable"/>
    public class HttpWrapper : IHttpWrapper, IDisposable
    {
        private readonly ILogger _logger = LoggingConfiguration.GetLogger();
        /// <summary>
        /// Stays null until the first request; GetAsync uses that to choose the fallback path.
        /// </summary>
        protected HttpClient HttpClient;
        /// <summary>
        /// Gets the asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public async Task<string> GetAsync(string url)
        {
            // Only the first call tries a direct connection and then a proxy. Later calls reuse
            // whichever client was created last, with no further fallback.
            if (HttpClient == null)
            {
                return await GetWithoutProxyAsync(url);
            }
            return await InnerGetAsync(url);
        }

        /// <summary>
        /// Gets the without proxy asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        protected async Task<string> GetWithoutProxyAsync(string url)
        {
            InitializeHttpClient(false);
            try
            {
                // Only an exception triggers the proxy retry; a non-success status returns null
                // without retrying.
                return await InnerGetAsync(url);
            }
            catch (Exception ex)
            {
                _logger.Warn($"Error reading URL {url} without proxy.", ex);
                // An exception from the proxy attempt propagates to the caller.
                return await GetWithProxyAsync(url);
            }
        }

        /// <summary>
        /// Gets the with proxy asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        protected async Task<string> GetWithProxyAsync(string url)
        {
            InitializeHttpClient(true);
            return await InnerGetAsync(url);
        }

        /// <summary>
        /// Sends the GET request asynchronously.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        protected async Task<string> InnerGetAsync(string url)
        {
            _logger.Info($"Sending GET request to {url}");
            var response = await HttpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }

            // Any non-success status yields null, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Initializes the HTTP client.
        /// </summary>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        protected void InitializeHttpClient(bool useProxy)
        {
            // The previous client is disposed before being replaced, since each call builds a new
            // handler.
            HttpClient?.Dispose();

            var httpClientHandler = new HttpClientHandler { UseProxy = useProxy };
            HttpClient = new HttpClient(httpClientHandler);
        }

        /// <summary>
        /// Releases the unmanaged resources that are used by the object and, optionally, releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                HttpClient?.Dispose();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
