/*
 * Declares one asynchronous GET that returns the response body for a URL as a string.
 */
using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
    public interface IHttpWrapper
    {
        Task<string> GetAsync(string url);
    }
}
