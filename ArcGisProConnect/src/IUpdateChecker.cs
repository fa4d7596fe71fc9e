using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
    public interface IUpdateChecker
    {
        Task<string> GetLatestVersionAsync();

        Task<bool> IsNewVersionAvailableAsync();
    }
}
