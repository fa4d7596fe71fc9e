using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// The view surface the view model uses, so code does not touch WPF controls directly.
    /// </summary>
    public interface IViewerDockpaneView
    {
        object ExecuteBrowserScript(string script, params object[] args);

        Task<string> GetWebDocumentTitleAsync();

        /// <summary>
        /// Throws for strings that are not absolute URIs.
        /// </summary>
        void NavigateToUrl(string url);
    }
}
