/*
 * Contract for the add-in's central module. It holds the settings and session state, opens the
 * settings form and the image viewer, and relays navigation, status and progress messages. It also
 * drives map markers, footprints, annotations and image export.
 */
using System.Threading.Tasks;
using ArcGIS.Core.Geometry;
using ArcGis_Pro_Connect.UI;
using ArcGISCommon;
using ArcGISProCommon;

namespace ArcGis_Pro_Connect
{
    public interface IJallenexModule
    {
        ISettingsForm SettingsForm { get; set; }

        bool ImageViewerInitialized { get; }

        bool LoginStatus { get; }

        bool AddImageEnabled { get; }

        string ProductName { get; }

        Settings Settings { get; }

        bool IsCoordToolActive { get; set; }

        void DisplaySettingsForm();

        void DisplayImageViewer();

        bool EnforceTermsAndConditions();

        Task CheckForUpdatesAsync();

        /// <summary>
        /// Takes the wrapper IMapPoint, whereas GetQueryString and GoToLocation take the ArcGIS
        /// MapPoint directly.
        /// </summary>
        Task MarkLocationOnMap(IMapPoint mapPoint);

        string GetUrl();

        void NavigateToUrl(string url);

        void SetApplicationStatusMessage(string message);

        /// <summary>
        /// These set the viewer's two status areas separately; ViewerEventHandler.InfoEvent calls
        /// both, passing the message and then the image name.
        /// </summary>
        void SetLeftViewerStatusMessage(string message);
        void SetRightViewerStatusMessage(string message);

        string GetQueryString(MapPoint latLong);

        void GoToLocation(MapPoint latLong);

        void InvokeTool(string name);

        void LogOut();
        void ClearAnnotations();

        void ClearMarkerAndFootprints();

        Task RefreshMarkerAndFootprintsAsync();

        void BeginExportImage();

        void SetProgressBarValue(int value);

        void ProcessUnhandledException(System.Exception e);

        void InitializeImageViewer();
    }
}
