/*
 * Contract for driving the image viewer page: navigation, overlays, extraction options, contours,
 * compass, tools, logout and viewport or shot-polygon queries. Most members return object, so each
 * caller decides how to read the result. Only the title query is asynchronous.
 */
using System.Collections;
using System.Threading.Tasks;
using ArcGIS.Core.Geometry;
using ArcGISCommon;

namespace ArcGis_Pro_Connect
{
    public interface IPictViewer
    {
        void NavigateToUrl(string url);
        void GoToLocation(MapPoint latLong);
        /// <summary>
        /// Same shape as IViewerDockpaneView.ExecuteBrowserScript: a script name followed by its
        /// arguments.
        /// </summary>
        object ExecuteBrowserScript(string script, params object[] args);
        void SetExtractOptions(bool removeExtractedOverlays, int extractType, bool removeExtractedCompass, bool removeExtractedShotDate);
        void RenderAllOverlays();
        void DeleteOverlayObjects();
        ImageOrientation GetImageOrient();
        /// <summary>
        /// Colours, weights, opacities and visibility all travel as strings; overlayNone is the
        /// only bool.
        /// </summary>
        void CreateMyOverlay(ArrayList myFeaturesArray, string lineColor, string lineWeight, string lineOpacity, string fillColor, string fillOpacity, bool overlayNone, string lineVisible, string layerType);
        object HaveImageNav();
        object GetViewPort();
        object GetMyViewPort();
        object GetShotPolygon();
        object GetMyShotPolygon();
        object SetUnits(short units);
        object SetContours(string units, string majorDistance, string majorColor, int majorLineWidth, string minorDistance, string minorColor, int minorLineWidth);
        object ShowContours();
        object HideContours();
        object ShowCompass();
        object HideCompass();
        object SetTool(string name);
        object LogOut();
        object ClearAnnotations();
        object ExportWithTrailers();
        Task<string> GetWebDocumentTitleAsync();
    }
}
