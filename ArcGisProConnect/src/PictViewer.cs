/*
 * Wraps each viewer operation as a call to a named script function in the browser view hosted by
 * the viewer dockpane. Every script call passes through ExecuteBrowserScript. When the view is
 * loaded, it clears the left status message and forwards the function name and arguments,
 * returning the page's result. When the view is not loaded, it logs a warning and returns null, so
 * every wrapper that returns object also yields null. NavigateToUrl instead defers the navigation
 * until the pane reports it has loaded, and GetWebDocumentTitleAsync returns an empty string in
 * that case.
 */
using System.Collections;
using System.Threading.Tasks;
using ArcGIS.Core.Events;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Framework.Events;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGISCommon;
using ILayer = ArcGISCommon.ILayer;

namespace ArcGis_Pro_Connect
{
    public class PictViewer : IPictViewer
    {
        /// <summary>
        /// Owns the browser view; each call checks IsViewLoaded before touching View, because View
        /// cannot be used until the pane has loaded.
        /// </summary>
        private readonly ViewerDockpaneViewModel _viewerDockpaneViewModel;
        private readonly ILogger _logger = LoggingConfiguration.GetLogger();

        /// <summary>
        /// Each constant is passed unchanged as the script function name, so a value must match the
        /// function in the page exactly, spelling included, or the call fails in the page.
        /// </summary>
        public const string HaveImageNavScript = "haveImgNav";
        public const string GoToLocationScript = "gotoLocationXY";
        public const string SetExtractOptionsScript = "setExtractOptions";
        public const string ShowCompassScript = "showCompass";
        public const string HideCompassScript = "hideCompass";
        public const string RenderAllOverlaysScript = "RenderAllOverlays";
        public const string GetInfoScript = "getInfo";
        public const string GetImageOrientScript = "GetImageOrient";
        public const string CreateMyOverlayScript = "createMyOverlay";
        public const string GetViewPortScript = "GetViewPort";
        public const string GetMyViewPortScript = "getMyViewport";
        public const string GetShotPolygonScript = "GetShotPolygon";
        public const string GetMyShotPolygonScript = "getMyShotPoloygon";
        public const string SetUnitsScript = "setUnits";
        public const string SetContoursScript = "setContours";
        public const string ShowContoursScript = "showContours";
        public const string HideContoursScript = "hideContours";
        public const string SetToolScript = "setTool";
        public const string LogOutScript = "logOut";
        public const string ClearAnnotationsScript = "clearToolAnnotations";
        public const string ExportWithTrailersScript = "ExportWithTrailers";
        public const string DeleteOverlayObjectsScript = "DeleteOverlayObjects";

        public PictViewer(ViewerDockpaneViewModel viewerDockpaneViewModel)
        {
            _viewerDockpaneViewModel = viewerDockpaneViewModel;
        }

        public void RenderAllOverlays()
        {
            ExecuteBrowserScript(RenderAllOverlaysScript);
        }

        public void DeleteOverlayObjects()
        {
            ExecuteBrowserScript(DeleteOverlayObjectsScript);
        }

        /// <summary>
        /// The methods that return object hand back whatever the view returns for the script, or
        /// null when the view is not loaded.
        /// </summary>
        public object HaveImageNav()
        {
            return ExecuteBrowserScript(HaveImageNavScript);
        }

        public object GetViewPort()
        {
            return ExecuteBrowserScript(GetViewPortScript);
        }

        public object GetMyViewPort()
        {
            return ExecuteBrowserScript(GetMyViewPortScript);
        }

        public object GetShotPolygon()
        {
            return ExecuteBrowserScript(GetShotPolygonScript);
        }

        public object GetMyShotPolygon()
        {
            return ExecuteBrowserScript(GetMyShotPolygonScript);
        }

        /// <summary>
        /// The short value is forwarded as is; its meaning is defined by the page's setUnits
        /// function.
        /// </summary>
        public object SetUnits(short units)
        {
            return ExecuteBrowserScript(SetUnitsScript, units);
        }

        public object ShowContours()
        {
            return ExecuteBrowserScript(ShowContoursScript);
        }

        public object HideContours()
        {
            return ExecuteBrowserScript(HideContoursScript);
        }

        public object ShowCompass()
        {
            return ExecuteBrowserScript(ShowCompassScript);
        }

        public object HideCompass()
        {
            return ExecuteBrowserScript(HideCompassScript);
        }

        public object SetTool(string name)
        {
            return ExecuteBrowserScript(SetToolScript, name);
        }

        /// <summary>
        /// LogOut sends a single argument, true, with the logOut function.
        /// </summary>
        public object LogOut()
        {
            return ExecuteBrowserScript(LogOutScript, true);
        }

        public object ClearAnnotations()
        {
            return ExecuteBrowserScript(ClearAnnotationsScript);
        }

        public object ExportWithTrailers()
        {
            return ExecuteBrowserScript(ExportWithTrailersScript);
        }

        /// <summary>
        /// X is passed before Y, so for a geographic point the longitude goes first; the script's
        /// return value is discarded.
        /// </summary>
        public void GoToLocation(MapPoint latLong)
        {
            ExecuteBrowserScript(GoToLocationScript, latLong.X, latLong.Y);
        }

        /// <summary>
        /// Each remove flag is inverted and sent as lowercase text while extractType goes as an
        /// integer; for example, removeExtractedCompass = true sends "false" in the third position.
        /// </summary>
        public void SetExtractOptions(bool removeExtractedOverlays, int extractType, bool removeExtractedCompass, bool removeExtractedShotDate)
        {
            ExecuteBrowserScript(SetExtractOptionsScript, (!removeExtractedOverlays).ToString().ToLower(), extractType, (!removeExtractedCompass).ToString().ToLower(), (!removeExtractedShotDate).ToString().ToLower());
        }

        public ImageOrientation GetImageOrient()
        {
            // The result is read with "as string", so a non-string result, or null from an
            // unloaded view, reaches the converter as null.
            return ImageOrientationUtils.StringOrientationToImageOrientation(ExecuteBrowserScript(GetImageOrientScript) as string);
        }

        public void CreateMyOverlay(ArrayList myFeaturesArray, string lineColor, string lineWeight, string lineOpacity, string fillColor,
            string fillOpacity, bool overlayNone, string lineVisible, string layerType)
        {
            // The feature list and the eight style values are forwarded in this order; the
            // ArrayList travels as one argument, not spread into several.
            ExecuteBrowserScript(CreateMyOverlayScript, myFeaturesArray, lineColor, lineWeight, lineOpacity, fillColor, fillOpacity, overlayNone, lineVisible, layerType);
        }

        /// <summary>
        /// The two line widths are sent as strings, like the other contour options.
        /// </summary>
        public object SetContours(string units, string majorDistance, string majorColor, int majorLineWidth, string minorDistance, string minorColor,
            int minorLineWidth)
        {
            return ExecuteBrowserScript(SetContoursScript, units, majorDistance, majorColor, majorLineWidth.ToString(), minorDistance, minorColor,
                minorLineWidth.ToString());
        }

        /// <summary>
        /// When the view is not loaded yet, navigation waits for ViewerDockpaneLoadedEvent, so the
        /// URL is opened once the pane loads rather than being dropped; the subscription is kept
        /// alive until then and removed on that first load, so a later load does not navigate again.
        /// </summary>
        public void NavigateToUrl(string url)
        {
            if (_viewerDockpaneViewModel.IsViewLoaded())
            {
                _logger.Debug("View is loaded, calling NavigateToUrl directly.");
                _viewerDockpaneViewModel.View.NavigateToUrl(url);
            }
            else
            {
                _logger.Debug("View is not loaded, subscribing to ViewerDockpaneLoadedEvent.");
                // The token is declared first so the lambda captures the variable; by the time the
                // event fires, Subscribe has returned and stored the real token, which the handler
                // can then unsubscribe.
                SubscriptionToken token = null;
                token = ViewerDockpaneLoadedEvent.Subscribe((view) =>
                {
                    ViewerDockpaneLoadedEvent.Unsubscribe(token);
                    // Uses the view handed over by the event instead of reading it from the view
                    // model.
                    view.NavigateToUrl(url);
                }, true);
            }
        }

        public async Task<string> GetWebDocumentTitleAsync()
        {
            if (_viewerDockpaneViewModel.IsViewLoaded())
            {
                // Delegates to the view and passes its title through unchanged.
                return await _viewerDockpaneViewModel.View.GetWebDocumentTitleAsync();
            }
            else
            {
                _logger.Warn("In PictViewer.GetWebDocumentTitleAsync, but view is not loaded.  Returning empty string.");
                return "";
            }
        }

        /// <summary>
        /// Single gateway for all script calls; params lets callers pass any number of arguments,
        /// and they reach the view in the order given.
        /// </summary>
        public object ExecuteBrowserScript(string script, params object[] args)
        {
            if (_viewerDockpaneViewModel.IsViewLoaded())
            {
                //clear label when executing browser scripts
                JallenexModule.Current.SetLeftViewerStatusMessage("");
                // Returns the view's raw result without conversion; typed wrappers such as
                // GetImageOrient do their own conversion.
                return _viewerDockpaneViewModel.View.ExecuteBrowserScript(script, args);
            }
            else
            {
                _logger.Warn("In PictViewer.ExecuteBrowserScript, but view is not loaded.  Returning null.");
                return null;
            }
        }

    }
}
