/*
 * Map tool where a click on the map opens or moves the image viewer to that spot, and a
 * left-button drag pans the map. A left press records the client and map point, and moving with
 * the button held pans so that the pressed point follows the cursor. A release within 10 pixels of
 * the press counts as a click and runs InvokeAsync. Activation and deactivation keep the module's
 * IsCoordToolActive flag in step with the tool.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;

using ArcGISCommon;

using ArcGis_Pro_Connect.Proxies;


namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Coordinates Command Tool.
    /// </summary>
    public class CoordTool : MapTool
    {
        /// <summary>
        /// One camera is reused for every pan; only its X and Y are set when the mouse moves.
        /// </summary>
        private Camera camera = new Camera();
        private ISpatialConverter converter;

        #region Init

        /// <summary>
        /// Initializes a new instance of the <see cref="CoordTool"/> class.
        /// </summary>
        public CoordTool()
        {
            GetCustomCursor();
        }

        #region Properties

        internal ISpatialConverter Converter
        {
            // Created on first read unless a converter was assigned earlier.
            get => converter ?? (converter = new SpatialConverter());
            set => converter = value;
        }

        internal Cursor CustomCursor { get; set; }

        #endregion

        #endregion

        internal async Task InvokeAsync(System.Windows.Point clientPoint)
        {
            // The projection is queued before the terms check so it runs on the ArcGIS worker
            // thread while the rest of the method proceeds; MapView and geometry calls need to run
            // inside QueuedTask.
            var mapPointTask = QueuedTask.Run(() =>
            {
                var mapPoint = MapView.Active.ClientToMap(clientPoint);
                return ((ArcGIS.Core.Geometry.MapPoint) GeometryEngine.Instance.Project(mapPoint, SpatialReferences.WGS84));
            });

            var module = JallenexModule.Current;
            
            Task checkForUpdatesTask = null;

            try
            {
                // Returning here leaves checkForUpdatesTask null, so nothing is awaited at the
                // end.
                if (!module.EnforceTermsAndConditions()) return;

                checkForUpdatesTask = module.CheckForUpdatesAsync();

                var mapPoint = await mapPointTask;
                await module.MarkLocationOnMap(new MapPointProxy(mapPoint));

                // A viewer that already exists, or whose login is under way, is shown and moved to
                // the point; otherwise a new viewer is loaded with the point encoded in the query
                // string.
                if (module.ImageViewerInitialized || module.LoginInProgress)
                {
                    module.DisplayImageViewer();
                    mapPoint = await mapPointTask;
                    module.GoToLocation(mapPoint);
                }
                else
                {
                    module.InitializeImageViewer();
                    var url = module.GetUrl();
                    var queryString = module.GetQueryString(mapPoint);
                    var fullUrl = $"{url}?{queryString}";
                    module.NavigateToUrl(fullUrl);
                    UpdateStatusMessage(mapPoint);
                }

                // The point is in WGS84, so X and Y are longitude and latitude, shown to six
                // decimal places by the N6 format.
                UpdateDisplayMessage(mapPoint);
            }
            catch (Exception ex)
            {
                module.ProcessUnhandledException(ex);
            }

            if (checkForUpdatesTask != null)
            {
                // Await the check for updates task at end of method so that task is awaited even if 
                // an exception is thrown above.
                await checkForUpdatesTask;
            }
        }

        protected override async Task OnToolActivateAsync(bool hasMapViewChanged)
        {
            var module = JallenexModule.Current;

            try
            {
                Cursor = CustomCursor;

                module.IsCoordToolActive = true;
                await module.RefreshMarkerAndFootprintsAsync();
                await base.OnToolActivateAsync(hasMapViewChanged);
            }
            catch (Exception ex)
            {
                module.ProcessUnhandledException(ex);
            }
        }

        protected override async Task OnToolDeactivateAsync(bool hasMapViewChanged)
        {
            var module = JallenexModule.Current;

            try
            {
                module.IsCoordToolActive = false;

                await base.OnToolDeactivateAsync(hasMapViewChanged);
            }
            catch (Exception ex)
            {
                module.ProcessUnhandledException(ex);
            }
        }

        protected override void OnUpdate()
        {
        }

        #region mouse click states

        // prevents the cursor from repositioning itself around the cursor when clicked
        protected override void OnToolMouseDown(MapViewMouseButtonEventArgs e)
        {
            // Marking the event handled is what makes the framework call HandleMouseDownAsync for
            // this press.
            e.Handled = true;
        }

        bool mouseLeftDrag;
        MapPoint leftClickMapPoint;
        System.Windows.Point leftClickClientPoint;

        protected override Task HandleMouseDownAsync(MapViewMouseButtonEventArgs e)
        {
            return QueuedTask.Run(() =>
            {
                if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                {
                    leftClickClientPoint = e.ClientPoint;
                    leftClickMapPoint = MapView.Active.ClientToMap(e.ClientPoint);
                    mouseLeftDrag = true;
                }
            });
        }

        protected override async void OnToolMouseUp(MapViewMouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                mouseLeftDrag = false;

                var dist = Math.Sqrt(
                  Math.Pow(leftClickClientPoint.X - e.ClientPoint.X, 2.0) +
                  Math.Pow(leftClickClientPoint.Y - e.ClientPoint.Y, 2.0));

                // Movement under 10 pixels counts as a click: a press at (100,100) and a release
                // at (106,108) give sqrt(36+64) = 10, which is not below 10, so it is treated as a
                // drag and nothing is invoked.
                if (dist < 10)
                {
                    await InvokeAsync(e.ClientPoint);
                }
            }
        }

        protected override void OnToolMouseMove(MapViewMouseEventArgs e)
        {
            if (mouseLeftDrag)
            {
                QueuedTask.Run(() =>
                {
                    var clientPt = MapView.Active.ClientToMap(e.ClientPoint);
                    // The shift is how far the map has slid under the cursor since the press:
                    // pressed at map X 500 with the cursor now over 480 gives 20, so the centre
                    // moves by 20 and map X 500 comes back under the cursor.
                    var shiftX = leftClickMapPoint.X - clientPt.X;
                    var shiftY = leftClickMapPoint.Y - clientPt.Y;
                    camera.X = MapView.Active.Extent.CenterCoordinate.X + shiftX;
                    camera.Y = MapView.Active.Extent.CenterCoordinate.Y + shiftY;

                    PanTo(camera);
                });
            }
        }

        private bool panInProgress;
        private async Task PanTo(Camera camera)
        {
            // While a pan is awaiting, further moves are dropped rather than queued, so the map
            // reaches the latest cursor position only on a move after the pan ends.
            if (panInProgress) return;

            try
            {
                panInProgress = true;
                await MapView.Active.PanToAsync(camera, null);
            }
            catch (Exception ex)
            {
                JallenexModule.Current.ProcessUnhandledException(ex);
            }

            panInProgress = false;
        }
        #endregion

        #region Private methods
        private void GetCustomCursor()
        {
            Type type = typeof(CoordTool);
            // The resource name is resolved relative to the namespace of CoordTool; when the
            // stream is missing, CustomCursor stays null and activation assigns null to Cursor.
            Stream cursorStream = type.Assembly.GetManifestResourceStream(type, "CoordTool.cur");
            if (cursorStream != null)
            {
                CustomCursor = new Cursor(cursorStream);
            }
        }

        private void UpdateStatusMessage(MapPoint mapPoint)
        {
            var message = $@"Map Coordinates (X, Y) {mapPoint.X}, {mapPoint.Y}";
            JallenexModule.Current.SetApplicationStatusMessage(message);
        }

        private void UpdateDisplayMessage(MapPoint latLong)
        {
            var message = $@"Location: {latLong.X:N6}, {latLong.Y:N6}";
            JallenexModule.Current.SetLeftViewerStatusMessage(message);
        }

        #endregion
    }
}
