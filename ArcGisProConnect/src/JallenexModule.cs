/*
 * Links an ArcGIS Pro module to an embedded web image viewer. Viewer events (login, location, view
 * and shot polygons, export, image load) lead to handlers that update settings, map footprints,
 * overlays, contours, compass and map rotation. Map selection, camera and project-close events
 * lead back to the viewer. Polygon data arrives in a round trip: GetViewShotPolygons asks the
 * viewer for its view port, HaveViewPolygon and HaveShotPolygon store the text replies, and
 * NotifyViewShotDelegates raises RaiseViewShotPolyEvent so subscribed handlers turn that text into
 * map geometry. The gettingPolygons flag and getPolyTime keep one round trip in flight at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ArcGis_Pro_Connect.Proxies;
using ArcGIS.Core.Events;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Core.Events;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping.Events;
using ArcGISCommon;
using ArcGISProCommon;

namespace ArcGis_Pro_Connect
{
	/// <summary>
	/// The module is found through the module id used in Current. It is disposable so the export
	/// progress form can be released.
	/// </summary>
	internal class JallenexModule : ArcGIS.Desktop.Framework.Contracts.Module, IJallenexModule, IDisposable
    {
        #region Constants

        /// <summary>
        /// GetUrl appends this to the configured base address after trimming its trailing slashes.
        /// </summary>
        public const string StandardEndPoint = "index.php";
        /// <summary>
        /// Query parameter names; GetQueryString adds the lat, lon, nodeId, productname and appid
        /// entries.
        /// </summary>
        internal const string LatitudeQuery = "lat";
        internal const string LongitudeQuery = "lon";
        internal const string NodeIdQuery = "nodeId";
        internal const string ProductNameQuery = "productname";
        internal const string AppIdQuery = "appid";
        internal const string TimestampQuery = "ts";
        internal const string SignatureQuery = "ds";
        internal const string AppId = "YOUR_APP_ID";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Both update checks share this wrapper.
        /// </summary>
        private readonly HttpWrapper _httpWrapper = new HttpWrapper();
        /// <summary>
        /// Start time of the current polygon round trip; GetViewShotPolygons drops a trip that has
        /// run longer than five whole seconds.
        /// </summary>
        private DateTime getPolyTime = DateTime.Now;
        /// <summary>
        /// Gate for MarkOverlaysAsync; it is false while an overlay render is awaiting.
        /// </summary>
        private bool canDrawOverlays = true;
        /// <summary>
        /// LoginSuccess invokes this after DistanceTool when there is no measurement tool to
        /// restore.
        /// </summary>
        private string panTool = "PanTool";

        /// <summary>
        /// If one of these was the last tool invoked, LoginSuccess restores it after login.
        /// </summary>
        private List<string> measurementTools = new List<string>()
        {
            "BearingTool",
            "DistanceTool",
            "HeightTool",
            "ElevationTool",
            "AreaTool",
            "LocationTool"
        };

        #endregion Fields
        
        /// <summary>
        /// Current fills this on first access.
        /// </summary>
        private static JallenexModule current;
        private ArcGISProCommon.Settings _settings;
        private ITermsAndConditions termsAndConditions;
        private ICrypto _cryptoProvider;
        private SpatialConverter converter;
        private IImageExporter imageExporter;
        private IMapSynchronizer mapSynchronizer;
        private UI.ProgressBarForm progressBar;
        /// <summary>
        /// True while a polygon round trip is in flight. GetViewShotPolygons sets it. It is cleared
        /// by the step that ends the trip, by ImageLoadedEvent, or by the five-second timeout.
        /// </summary>
        private bool gettingPolygons;
        /// <summary>
        /// Keeps ImageNavImageLoadedEventHandler on RaiseViewShotPolyEvent exactly once.
        /// </summary>
        private bool imageLoadedHandlerAttached;
        /// <summary>
        /// Raw text replies from the viewer, parsed later as latitude/longitude pairs; an empty
        /// string means no data.
        /// </summary>
        private string strShotPolygon;
        private string strViewPort;
        /// <summary>
        /// Last footprint geometry: a polyline from DetermineMapFeaturesAsync or a polygon from
        /// GetShotPolygonAsync. DisableAll sets it to null, which makes
        /// RefreshMarkerAndFootprintsAsync do nothing.
        /// </summary>
        private Geometry poly;
        private IDisposable _marker;

        /// <summary>
        /// Set after the first completed availability query, so the startup check runs once per
        /// module instance.
        /// </summary>
        private bool checkUpdatesDone;
        private ILogger logger;

        private IFootprintAnnotation _footprintAnnotation;
        /// <summary>
        /// Last name passed to InvokeTool; LoginSuccess reads it.
        /// </summary>
        private string previousTool;

        /// <summary>
        /// Only the terms, logger and footprint annotation are created here; the viewer members
        /// stay null until InitializeImageViewer runs.
        /// </summary>
        public JallenexModule()
        {
            termsAndConditions = new TermsAndConditions();
            logger = LoggingConfiguration.GetLogger();
            ImageViewerInitialized = false;
            _footprintAnnotation = new FootprintAnnotation();
        }

        /// <summary>
        /// Passes false so Dispose(bool) touches no managed objects during finalization.
        /// </summary>
        ~JallenexModule()
        {
            Dispose(false);
        }

        /// <summary>
        /// Raised when a polygon round trip ends. The one-shot handlers remove themselves; the
        /// image-loaded handler stays subscribed.
        /// </summary>
        public event EventHandler RaiseViewShotPolyEvent;

        public void SetApplicationStatusMessage(string message)
        {
        }

        #region Properties
        public static JallenexModule Current
        {
            get
            {
                // The module is looked up by id, cast and cached, so later calls skip the lookup.
                return current ?? (current = (JallenexModule) FrameworkApplication.FindModule("ArcGis_Pro_Connect_Module"));
            }
        }
        
        public UI.ISettingsForm SettingsForm { get; set; }

        public IPictViewer ImageViewer { get; internal set; }
        
        public ViewerDockpaneViewModel ViewerDockpane { get; internal set; }

        public ViewerEventHandler ViewerEventHandler { get; internal set; }

        /// <summary>
        /// Set by PageLoadedEventHandler once the loaded page holds the image navigator.
        /// </summary>
        public bool ImageViewerInitialized { get; private set; }

        public bool LoginStatus { get; private set; }

        /// <summary>
        /// Set by CheckForImageNavigatorAsync while it waits for the page.
        /// </summary>
        public bool LoginInProgress { get; private set; }

        /// <summary>
        /// Whether the page has enabled adding its image to the map.
        /// </summary>
        public bool AddImageEnabled { get; private set; }

        /// <summary>
        /// Read from the executing assembly's product attribute and sent as the productname query
        /// parameter.
        /// </summary>
        public virtual string ProductName => ((AssemblyProductAttribute) Attribute.GetCustomAttribute(
            Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;

        public Settings Settings
        {
            get
            {
                // Loads on first access, so any member that reads Settings triggers the load.
                // OnSettingsChanged calls LoadSettings directly to replace the cached object.
                if (_settings == null)
                {
                    LoadSettings();
                }

                return _settings;
            }
        }

        /// <summary>
        /// Created lazily; SetTestTermsAndConditions can replace the instance.
        /// </summary>
        public ITermsAndConditions TermsAndConditions =>
            termsAndConditions ?? (termsAndConditions = new TermsAndConditions());

        public ICrypto CryptoProvider
        {
            // The setter lets another implementation be supplied. LoginPageInit and
            // LoginPageSubmit create their own Crypto instead of reading this property.
            get => _cryptoProvider ?? (_cryptoProvider = new Crypto());
            internal set => _cryptoProvider = value;
        }


        public bool IsCoordToolActive { get; set; }

        #endregion Properties

        /// <summary>
        /// Replaces the cached settings object and returns it.
        /// </summary>
        private Settings LoadSettings()
        {
            SettingsManager manager = new SettingsManager();
            _settings = manager.LoadSettings();
            return _settings;
        }

        #region Factory

        /// <summary>
        /// These factory properties build default implementations on first use, and their setters
        /// let other implementations be injected.
        /// </summary>
        internal SpatialConverter Converter
        {
            get { return converter ?? (converter = new SpatialConverter()); }

            set { converter = value; }
        }

        internal IImageExporter ImageExporter
        {
            get { return imageExporter ?? (imageExporter = new ImageExporter()); }

            set { imageExporter = value; }
        }

        internal IMapSynchronizer MapSynchronizer
        {
            get { return mapSynchronizer ?? (mapSynchronizer = new MapSynchronizer()); }

            set { mapSynchronizer = value; }
        }

        #endregion Factory

        /// <summary>
        /// Releases the progress form, then suppresses the finalizer, which would have nothing left
        /// to release.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only after a footprint exists. It rebuilds the shot polygon from the stored text,
        /// then starts a mark round trip whose handler redraws the footprints.
        /// MarkViewPolygonHandler ignores the null arguments.
        /// </summary>
        public async Task RefreshMarkerAndFootprintsAsync()
        {
            if (poly != null)
            {
                await GetShotPolyAsync();
                MarkViewPolygonHandler(null, null);
            }

        }
        /// <summary>
        /// The progress form is shown without blocking, so the progress and the export start at
        /// once; ExportImageHandler hides it.
        /// </summary>
        public void BeginExportImage()
        {
            progressBar = new UI.ProgressBarForm();
            progressBar.Show();
            SetProgressBarValue(10);
            ImageViewer.ExportWithTrailers();
        }

        /// <summary>
        /// Requires the form created by BeginExportImage.
        /// </summary>
        public void SetProgressBarValue(int value)
        {
            progressBar.ShowProgress(value);
        }

        public void DisplaySettingsForm()
        {
            // The form is created once, so its handlers are subscribed once however often it is
            // shown.
            if (SettingsForm == null)
            {
                SettingsForm = new UI.SettingsForm();
                SettingsForm.SettingsChanged += OnSettingsChanged;
                SettingsForm.CheckForUpdatesEvent += OnCheckForUpdatesAsync;
            }

            if (!SettingsForm.Visible)
            {
                SettingsForm.Activate();
                // ShowDialog is modal, so this call returns only when the form closes.
                SettingsForm.ShowDialog();
                SettingsForm.BringToFront();
            }
        }

        public void DisplayImageViewer()
        {
            // Activates the dockpane only when it is hidden.
            if (!ViewerDockpane.IsVisible)
            {
                ViewerDockpane.Activate();
            }
        }

        public bool EnforceTermsAndConditions()
        {
            return termsAndConditions.EnforceTermsAndConditions();
        }

        /// <summary>
        /// Startup check, run only when it is enabled and not yet done. The flag is set only after
        /// the availability query returns. If that query throws, the warning is logged and a later
        /// call tries again.
        /// </summary>
        public async Task CheckForUpdatesAsync()
        {
            try
            {
                if (Settings.CheckUpdates && !checkUpdatesDone)
                {
                    var updateChecker = new UpdateChecker(new ApplicationInfo(), _httpWrapper);
                    bool isNewVersionAvailable = await updateChecker.IsNewVersionAvailableAsync();
                    checkUpdatesDone = true; // we've done the check at least once
                    if (isNewVersionAvailable)
                    {
                        var messageBox = new UI.CustomMessageBox();
                        string latestVersion = await updateChecker.GetLatestVersionAsync();
                        string newVersion = $"{Properties.Resources.NewVersion} {latestVersion}";
                        messageBox.msglabel1.Text = $"{Properties.Resources.NewVersionAvailable1}\n\n{newVersion}";
                        string msgLabel2Text = string.Format(Properties.Resources.HowToUpgrade,
                            Properties.Resources.ContactPhone, Properties.Resources.DownloadLink);
                        // The clickable span starts at the first "http" in the formatted text and
                        // runs to the next space after it; it points to the download address.
                        int indexLink = msgLabel2Text.IndexOf("http", StringComparison.OrdinalIgnoreCase);
                        int lengthLink = msgLabel2Text.IndexOf(" ", indexLink, StringComparison.OrdinalIgnoreCase) - indexLink;

                        messageBox.msglabel2.Text = msgLabel2Text;
                        messageBox.msglabel2.Links.Add(indexLink, lengthLink, Properties.Resources.DownloadLink);
                        messageBox.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn("Error checking for updates.", ex);
            }
        }

        /// <summary>
        /// Manual check started from the settings form. Unlike CheckForUpdatesAsync, it ignores the
        /// CheckUpdates setting and the once-only flag. It reports every outcome to the form,
        /// errors included.
        /// </summary>
        public async void OnCheckForUpdatesAsync(object sender, EventArgs args)
        {
            try
            {
                SettingsForm.SetCheckForUpdatesResponse(Properties.Resources.ConnectingToUpdateServer);
                var updateChecker = new UpdateChecker(new ApplicationInfo(), _httpWrapper);
                bool isNewVersionAvailable = await updateChecker.IsNewVersionAvailableAsync();
                if (isNewVersionAvailable)
                {
                    string latestVersion = await updateChecker.GetLatestVersionAsync();
                    SettingsForm.SetNewVersionAvailableResponse(latestVersion);
                }
                else
                {
                    SettingsForm.SetCheckForUpdatesResponse(Properties.Resources.UpToDate);
                }
            }
            catch (Exception exception)
            {
                logger.Warn("Error checking for updates", exception);
                SettingsForm.SetCheckForUpdatesResponse(Properties.Resources.ErrorCheckingVersion);
            }
        }

        public virtual string GetUrl()
        {
            // Trimming leaves exactly one separator before the endpoint, so "base//" and "base"
            // both give "base/index.php".
            string url = Settings.ChimpUrl.TrimEnd('/');

            return $"{url}/{StandardEndPoint}";
        }

        /// <summary>
        /// Subscribes before navigating so the completion event cannot be missed. A subscription
        /// left from an earlier call is removed first, so one handler checks each page load.
        /// </summary>
        public void NavigateToUrl(string url)
        {
            if (_pageLoadCompletedSubscriptionToken != null)
            {
                PageLoadCompletedEvent.Unsubscribe(_pageLoadCompletedSubscriptionToken);
            }

            _pageLoadCompletedSubscriptionToken = PageLoadCompletedEvent.Subscribe(PageLoadedEventHandler, false);
            ImageViewer.NavigateToUrl(url);
        }

        public void InitializeImageViewer()
        {
            // Order matters. The viewer event handler is created and wired before the dockpane
            // receives it, and the viewer wraps that dockpane. Map selection and camera events are
            // subscribed last, once ImageViewer exists for their handlers.
            ViewerEventHandler = new ViewerEventHandler();
            WireViewerEvents();
            ViewerDockpane =
                (ViewerDockpaneViewModel) FrameworkApplication.DockPaneManager.Find("ArcGis_Pro_Connect_ViewerDockpane");
            ViewerDockpane.ViewerEventHandler = ViewerEventHandler;
            ImageViewer = new PictViewer(ViewerDockpane);
            DisplayImageViewer();
            WireViewEvents();
        }

        public void SetLeftViewerStatusMessage(string message)
        {
            // Checks ImageViewer because InitializeImageViewer sets it together with
            // ViewerDockpane.
            if (ImageViewer != null)
            {
                ViewerDockpane.LeftStatusMessage = message;
            }
        }

        public void SetRightViewerStatusMessage(string message)
        {
            if (ImageViewer != null)
            {
                ViewerDockpane.RightStatusMessage = message;
            }
        }

        /// <summary>
        /// Latitude comes from Y and longitude from X. The invariant culture writes a value such as
        /// 45.5 with a dot in every locale.
        /// </summary>
        public string GetQueryString(ArcGIS.Core.Geometry.MapPoint latLong)
        {
            UrlBuilder builder = new UrlBuilder();
            builder.AddQueryParameter(LatitudeQuery,
                latLong.Y.ToString(CultureInfo.InvariantCulture));
            builder.AddQueryParameter(LongitudeQuery,
                latLong.X.ToString(CultureInfo.InvariantCulture));
            builder.AddQueryParameter(NodeIdQuery, Settings.NodeId);
            builder.AddQueryParameter(ProductNameQuery, ProductName);
            builder.AddQueryParameter(AppIdQuery, AppId);

            return builder.Query;
        }

        public void GoToLocation(ArcGIS.Core.Geometry.MapPoint latLong)
        {
            ImageViewer.GoToLocation(latLong);
        }

        public void InvokeTool(string name)
        {
            // Records the tool so LoginSuccess can restore it.
            previousTool = name;
            ImageViewer.SetTool(name);
        }

        public void LogOut()
        {
            ImageViewer.LogOut();
        }

        public void ClearAnnotations()
        {
            ImageViewer.ClearAnnotations();
        }

        public void LoginPageInit(object sender, EventArgs args)
        {
            try
            {
                // Only a remembered login ("true" in any case) prefills the page. A stored user
                // with no password sends the name and an empty password; with neither stored,
                // nothing is sent. Without RememberMe, empty values clear the page fields.
                if (string.Compare(Settings.RememberMe, "true", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (Settings.UserName != null || Settings.Password != null)
                    {
                        if (Settings.Password != null)
                        {
                            // The stored password is decrypted before it is passed to the page
                            // script.
                            ICrypto crypto = new Crypto();
                            string decrypted = crypto.Decrypt(Settings.Password);
                            ImageViewer.ExecuteBrowserScript("SetLoginParams", Settings.UserName, decrypted, "true");
                        }
                        else
                        {
                            ImageViewer.ExecuteBrowserScript("SetLoginParams", Settings.UserName, string.Empty, "true");
                        }
                    }
                }
                else
                {
                    ImageViewer.ExecuteBrowserScript("SetLoginParams", string.Empty, string.Empty, string.Empty);
                }
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Saves the login choice. When the login is remembered, the user name and the encrypted
        /// password are stored. Otherwise the name is emptied and the password removed, so
        /// LoginPageInit later sends no credentials. Settings are written to storage in both cases.
        /// </summary>
        public void LoginPageSubmit(object sender, LoginPageSubmitEventArgs args)
        {
            try
            {
                Settings.RememberMe = args.RememberMe;
                if (string.Compare(args.RememberMe, "true", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ICrypto crypto = new Crypto();
                    string encrypted = crypto.Encrypt(args.Password);
                    Settings.UserName = args.UserName;
                    Settings.Password = encrypted;
                }
                else
                {
                    Settings.UserName = string.Empty;
                    Settings.Password = null;
                }

                SettingsManager manager = new SettingsManager();
                manager.SaveSettings(Settings);
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Restores the last measurement tool if there was one; otherwise invokes DistanceTool and
        /// then the pan tool. InvokeTool records each name, so in that branch previousTool ends as
        /// the pan tool.
        /// </summary>
        public void LoginSuccess(object sender, EventArgs args)
        {
            LoginStatus = true;
            if (measurementTools.Contains(previousTool))
            {
                InvokeTool(previousTool);
            }
            else
            {
                InvokeTool("DistanceTool");
                InvokeTool(panTool);
            }
        }

        public void LogoutSuccess(object sender, EventArgs args)
        {
            LoginStatus = false;
        }

        public void EnableAddImage(object sender, EnableAddImageEventArgs args)
        {
            AddImageEnabled = string.Compare(args.EnableAddImage, "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// The point is built on the QueuedTask thread while the orientation update starts. The
        /// orientation and location updates are then awaited together.
        /// </summary>
        public async void LocationEvent(object sender, LocationEventArgs location)
        {
            try
            {
                var point = QueuedTask.Run(() =>
                {
                    var value = location.Coordinates;
                    return MapPointBuilder.CreateMapPoint(value.X, value.Y);
                });

                var orientation = ImageViewer.GetImageOrient();

                var setAngleTask = _footprintAnnotation.SetImageOrientationAsync(orientation);

                var mapPoint = await point;

                await Task.WhenAll(setAngleTask, _footprintAnnotation.SetLocationAsync(new MapPointProxy(mapPoint)));

            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// The image-loaded handler is attached only once, guarded by imageLoadedHandlerAttached, so
        /// it stays subscribed for every later polygon notification rather than removing itself.
        /// gettingPolygons is cleared first so a new image always starts a fresh request.
        /// </summary>
        public void ImageLoadedEvent(object sender, EventArgs args)
        {
            try
            {
                // Clearing the flag first lets a new image start a round trip even if an earlier
                // one is still pending.
                gettingPolygons = false;
                if (!imageLoadedHandlerAttached)
                {
                    imageLoadedHandlerAttached = true;
                    RaiseViewShotPolyEvent += ImageNavImageLoadedEventHandler;
                }

                GetViewShotPolygons();
                UpdateContours();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Seconds since the Unix epoch in UTC, rounded down: 90.7 seconds after the epoch gives
        /// "90".
        /// </summary>
        public virtual string GetUrlTimestamp()
        {
            return Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }

        public void ProcessUnhandledException(Exception e)
        {
            logger.Error("Unhandled exception:", e);
        }

        internal void SetTestTermsAndConditions(ITermsAndConditions testTermsAndConditions)
        {
            termsAndConditions = testTermsAndConditions;
        }

        internal virtual void WireViewEvents()
        {
            MapSelectionChangedEvent.Subscribe(OnSelectionChanged, false);
            MapViewCameraChangedEvent.Subscribe(OnMapViewCameraChanged, false);
        }

        /// <summary>
        /// Two uppercase hex digits per channel: (255, 0, 16) gives "#FF0010".
        /// </summary>
        internal string Rgb2HtmlColor(byte red, byte green, byte blue)
        {
            return $"#{red:X2}{green:X2}{blue:X2}";
        }

        protected override bool CanUnload()
        {
            // Lets the framework unload the module at any time.
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases the export progress form and clears the reference.
            if (disposing)
            {
                if (progressBar != null)
                {
                    progressBar.Dispose();
                    progressBar = null;
                }
            }
        }

        /// <summary>
        /// Wires project events, then queues the footprint settings on the QueuedTask without
        /// awaiting them. Errors inside that task are logged there, so Initialize returns true
        /// unless the wiring itself throws.
        /// </summary>
        protected override bool Initialize()
        {
            try
            {
                WireDocumentEvents();
                QueuedTask.Run(async () =>
                {
                    try
                    {
                        await UpdateFootprintSettingsAsync();
                    }
                    catch (Exception e)
                    {
                        ProcessUnhandledException(e);
                    }
                });
                return true;
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }

            return false;
        }

        public void ClearMarkerAndFootprints()
        {
            // The hide task is not awaited.
            _footprintAnnotation.HideAsync();
        }

        private void WireViewerEvents()
        {
            ViewerEventHandler.LoginPageInitEvent += LoginPageInit;
            ViewerEventHandler.LoginPageSubmitEvent += LoginPageSubmit;
            ViewerEventHandler.LocationEvent += LocationEvent;
            ViewerEventHandler.RotateMapEvent += RotateMapEventHandler;
            ViewerEventHandler.ViewUpdatedEvent += ViewUpdated;
            ViewerEventHandler.MarkViewPolygon += MarkViewPolygonHandler;
            ViewerEventHandler.ExportImage += ExportImageHandler;
            ViewerEventHandler.HaveViewPolygonEvent += HaveViewPolygon;
            ViewerEventHandler.HaveShotPolygonEvent += HaveShotPolygon;
            ViewerEventHandler.ImageLoadedEvent += ImageLoadedEvent;
            ViewerEventHandler.LoginSuccessEvent += LoginSuccess;
            ViewerEventHandler.LogoutSuccessEvent += LogoutSuccess;
            ViewerEventHandler.EnableAddImage += EnableAddImage;
        }

        private void HideImageViewer()
        {
            logger.Trace("HideImageViewer");
            
            // Hides the dockpane only if it exists and is visible.
            if (ViewerDockpane != null)
            {
                if (ViewerDockpane.IsVisible)
                {
                    logger.Debug("Hiding the image viewer.");
                    ViewerDockpane.Hide();
                }
            }
        }

        public void ImageViewerHidden()
        {
            // Clears the map footprints whenever the viewer is hidden.
            ClearMarkerAndFootprints();
        }

        private void WireDocumentEvents()
        {
            ProjectClosedEvent.Subscribe(args => OnProjectClosed(args), false);
        }

        private void OnProjectClosed(ProjectEventArgs args)
        {
            logger.Trace("OnProjectClosed");
            // Closing the project resets the module state.
            DisableAll();
        }

        /// <summary>
        /// Clears the polygon texts and the footprint, so a later round trip or refresh starts from
        /// nothing.
        /// </summary>
        private void DisableAll()
        {
            try
            {
                HideImageViewer();
                ClearMarkerAndFootprints();
                IsCoordToolActive = false;
                strViewPort = "";
                strShotPolygon = "";
                poly = null;
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Runs when the viewer reports an image for export. The form from BeginExportImage is
        /// hidden after ExportImage returns.
        /// </summary>
        private void ExportImageHandler(object sender, ExportImageEventArgs args)
        {
            try
            {
                ImageExporter.ExportImage(args.ImageName, args.ImageUrl);
                progressBar.Hide();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// async void: a failure while syncing is caught and logged here, since no caller can.
        /// </summary>
        private async void OnMapViewCameraChanged(MapViewCameraChangedEventArgs args)
        {
            try
            {
                if (Settings.SyncImageToMap)
                {
                    // Camera values are read here, outside the QueuedTask; the point is then built
                    // on it in the camera's spatial reference.
                    var x = args.CurrentCamera.X;
                    var y = args.CurrentCamera.Y;
                    var spatialReference = args.CurrentCamera.SpatialReference;

                    var mapPoint = await QueuedTask.Run(() => MapPointBuilder.CreateMapPoint(x, y, spatialReference));
                    await MapSynchronizer.SyncImageToMapAsync(mapPoint);
                }
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Redraws overlays when the map selection changes, because the selected-only mode depends
        /// on the selection.
        /// </summary>
        private async void OnSelectionChanged(MapSelectionChangedEventArgs args)
        {
            try
            {
                await DrawOverlaysAsync();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Third step of the round trip. It stores the shot polygon text if the viewer gave one,
        /// notifies subscribers, and clears gettingPolygons after the try, so the flag is cleared
        /// on error too.
        /// </summary>
        private void HaveShotPolygon(object sender, EventArgs args)
        {
            try
            {
                object shotPolygon = ImageViewer.GetMyShotPolygon();
                if (shotPolygon != null)
                {
                    strShotPolygon = shotPolygon.ToString();
                }

                NotifyViewShotDelegates();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }

            gettingPolygons = false;
        }

        /// <summary>
        /// A null args is ignored. After reloading settings, footprints are reapplied; overlays, units,
        /// extract options, contours and compass only when there is a viewer.
        /// </summary>
        private async void OnSettingsChanged(object sender, EventArgs args)
        {
            try
            {
                if (args == null)
                {
                    return; // defensive code to prevent null ptr exception
                }

                LoadSettings();
                await UpdateFootprintSettingsAsync();
                if (ImageViewer == null)
                {
                    return; // the viewer's own settings are applied when the image loads
                }

                await DrawOverlaysAsync();
                ImageViewer.SetUnits(Settings.Units);
                ImageViewer.SetExtractOptions(Settings.RemoveExtractedOverlays, Settings.ExtractType,
                    Settings.RemoveExtractedCompass, Settings.RemoveExtractedShotDate);
                UpdateContours();
                if (Settings.DisplayCompass)
                {
                    ImageViewer.ShowCompass();
                }
                else
                {
                    ImageViewer.HideCompass();
                }
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// A Units value of 1 selects feet and any other value meters. The major and minor distance
        /// and colour settings go to the viewer before the contours are shown.
        /// </summary>
        private void UpdateContours()
        {
            if (Settings.DisplayCountourLines)
            {
                string units = Settings.Units == 1
                    ? "feet"
                    : "meters";
                ImageViewer.SetContours(units, Settings.MajorDistance, Settings.MajorColor, 2, Settings.MinorDistance,
                    Settings.MinorColor, 1);
                ImageViewer.ShowContours();
            }
            else
            {
                ImageViewer.HideContours();
            }
        }

        /// <summary>
        /// Each annotation is enabled from its display setting before ShowAsync, so what is shown
        /// matches the settings.
        /// </summary>
        private async Task UpdateFootprintSettingsAsync()
        {
            await _footprintAnnotation.SetLocationAnnotationEnabledAsync(Settings.DisplayLocation);
            await _footprintAnnotation.SetViewAnnotationEnabledAsync(Settings.DisplayViewRegion);
            await _footprintAnnotation.SetImageAnnotationEnabledAsync(Settings.DisplayFootprint);
            
            await _footprintAnnotation.ShowAsync();
        }

        private ArcGIS.Core.Events.SubscriptionToken _pageLoadCompletedSubscriptionToken;

        /// <summary>
        /// Unsubscribes only once the image navigator is found; otherwise the subscription stays
        /// and the next page load is checked again.
        /// </summary>
        private async void PageLoadedEventHandler(IViewerDockpaneView view)
        {
            bool imageNavigatorFound = await CheckForImageNavigatorAsync();
            ImageViewerInitialized = imageNavigatorFound;

            if (ImageViewerInitialized)
            {
                PageLoadCompletedEvent.Unsubscribe(_pageLoadCompletedSubscriptionToken);
            }
        }
        
        /// <summary>
        /// Returns false at once for a page whose title differs. Otherwise it waits five seconds,
        /// then polls once a second while HaveImageNav reports false. LoginInProgress is cleared
        /// only on this path.
        /// </summary>
        private async Task<bool> CheckForImageNavigatorAsync()
        {
            LoginInProgress = true;
            string docTitle = await ImageViewer.GetWebDocumentTitleAsync();
            if (docTitle != "CyviRel Connect Integration")
            {
                return false;
            }

            await Task.Delay(5000);

            while (Equals(ImageViewer.HaveImageNav(), false))
            {
                await Task.Delay(1000);
            }

            LoginInProgress = false;
            return true;
        }

        /// <summary>
        /// Permanent RaiseViewShotPolyEvent handler, added by ImageLoadedEvent. It applies extract
        /// and compass settings to the new image, updates map features, then draws overlays from
        /// the fresh shot polygon.
        /// </summary>
        private async void ImageNavImageLoadedEventHandler(object sender, EventArgs args)
        {
            try
            {
                ImageViewer.SetExtractOptions(Settings.RemoveExtractedOverlays, Settings.ExtractType,
                    Settings.RemoveExtractedCompass, Settings.RemoveExtractedShotDate);
                if (Settings.DisplayCompass)
                {
                    ImageViewer.ShowCompass();
                }
                else
                {
                    ImageViewer.HideCompass();
                }

                await DetermineMapFeaturesAsync();
                await DrawOverlaysAsync();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        private void RotateMapEventHandler(object sender, EventArgs args)
        {
            try
            {
                RotateMapAsync();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        private void ViewUpdated(object sender, EventArgs args)
        {
            try
            {
                // Adds a one-shot handler before starting the round trip, so map features update
                // when the trip ends.
                RaiseViewShotPolyEvent += ImageNavViewUpdatedHandler;
                GetViewShotPolygons();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        private async void ImageNavViewUpdatedHandler(object sender, EventArgs args)
        {
            try
            {
                // Removes itself first, so it runs once per subscription.
                RaiseViewShotPolyEvent -= ImageNavViewUpdatedHandler;
                await DetermineMapFeaturesAsync();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        private async void ImageNavMarkViewPolygonHandler(object sender, EventArgs args)
        {
            try
            {
                RaiseViewShotPolyEvent -= ImageNavMarkViewPolygonHandler;
                await DetermineMapFeaturesAsync();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        private void MarkViewPolygonHandler(object sender, EventArgs args)
        {
            try
            {
                // Follows the pattern of ViewUpdated, with its own one-shot handler.
                RaiseViewShotPolyEvent += ImageNavMarkViewPolygonHandler;
                GetViewShotPolygons();
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Second step of the round trip: stores the view port, then asks for the shot polygon.
        /// Only a null or non-"true" reply, or an error, ends the round trip here; a "true" reply
        /// leaves gettingPolygons set so that HaveShotPolygon completes it.
        /// </summary>
        private void HaveViewPolygon(object sender, EventArgs args)
        {
            try
            {
                object viewPort = ImageViewer.GetMyViewPort();
                if (viewPort != null)
                {
                    strViewPort = Convert.ToString(viewPort);
                    viewPort = ImageViewer.GetShotPolygon();
                    // A reply that is null or is not "true" in any case ends the trip now.
                    if (viewPort == null ||
                        string.Compare(Convert.ToString(viewPort), "true", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        NotifyViewShotDelegates();
                        gettingPolygons = false;
                    }
                }
                else
                {
                    NotifyViewShotDelegates();
                    gettingPolygons = false;
                }
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
                NotifyViewShotDelegates();
                gettingPolygons = false;
            }
        }

        /// <summary>
        /// Text becomes map geometry only while the coordinate tool is active. The shot polygon
        /// becomes the image footprint and poly, and may trigger a zoom. The view port becomes the
        /// view footprint, and its extent centre drives map sync. RotateMapAsync is called in every
        /// case and checks its own conditions.
        /// </summary>
        private async Task DetermineMapFeaturesAsync()
        {
            if (IsCoordToolActive)
            {

                if (!string.IsNullOrWhiteSpace(strShotPolygon))
                {
                    Polyline imagePolygon = await LatLongPairsToPolylineAsync(strShotPolygon);
                    await _footprintAnnotation.SetImagePolygonAsync(new PolylineProxy(imagePolygon));
                    poly = imagePolygon;
                    await ZoomToPolygonAsync(poly);
                }

                if (!string.IsNullOrWhiteSpace(strViewPort))
                {
                    Polyline viewPolygon = await LatLongPairsToPolylineAsync(strViewPort);
                    MapPoint centerPoint = GetPolylineCenter(viewPolygon);
                    await _footprintAnnotation.SetViewPolygonAsync(new PolylineProxy(viewPolygon));

                    if (Settings.SyncMapToImage)
                    {
                        await MapSynchronizer.SyncMapToImageAsync(centerPoint);
                    }
                }
            }

            RotateMapAsync();
        }

        private MapPoint GetPolylineCenter(Polyline polyline)
        {
            return polyline.Extent.Center;
        }

        /// <summary>
        /// Parses the text into proxy points, unwraps them, and builds the polyline on the
        /// QueuedTask thread. Select is lazy, so the unwrapping also runs there.
        /// </summary>
        private async Task<Polyline> LatLongPairsToPolylineAsync(string latLongPairs, ILayer layer = null)
        {
            IList<IMapPoint> mapPoints =
                await new LatLongCsvParser(new SpatialConverter()).CsvToPointsAsync(latLongPairs, layer);

            IEnumerable<MapPoint> realPoints = mapPoints.Select(point => point.GetProxyTarget());

            return await QueuedTask.Run(() => PolylineBuilder.CreatePolyline(realPoints));
        }

        /// <summary>
        /// Follows the polyline version but builds a polygon from the points.
        /// </summary>
        private async Task<Polygon> LatLongPairsToPolygonAsync(string latLongPairs, ILayer layer = null)
        {
            IList<IMapPoint> mapPoints =
                await new LatLongCsvParser(new SpatialConverter()).CsvToPointsAsync(latLongPairs, layer);

            IEnumerable<MapPoint> realPoints = mapPoints.Select(point => point.GetProxyTarget());

            return await QueuedTask.Run(() => PolygonBuilder.CreatePolygon(realPoints));
        }

        private async Task ZoomToPolygonAsync(Geometry polygon)
        {
            // Pans only when both zoom and footprint display are enabled; an active map view is
            // needed.
            if (Settings.ZoomToPolygon && Settings.DisplayFootprint)
            {
                await ArcGIS.Desktop.Mapping.MapView.Active.PanToAsync(polygon, default);
            }
        }

        public async Task MarkLocationOnMap(IMapPoint location)
        {
            // Sets the location before showing, so the marker appears at the new position.
            await _footprintAnnotation.SetLocationAsync(location);
            await _footprintAnnotation.ShowAsync();
        }

        /// <summary>
        /// async void: the callers' try blocks cannot catch its exceptions, so it catches and logs
        /// them itself. Maps orientation to camera heading in degrees: Normal/NotSet 0, Mirror
        /// 180, Clockwise 90, CounterClockwise -90.
        /// </summary>
        private async void RotateMapAsync()
        {
            try
            {
                if (IsCoordToolActive && Settings.RotateMap)
                {
                    double heading = 0d;
                    ImageOrientation orientation = ImageViewer.GetImageOrient();
                    switch (orientation)
                    {
                        case ImageOrientation.Normal:
                            heading = 0.0;
                            break;
                        case ImageOrientation.Mirror:
                            heading = 180.0;
                            break;
                        case ImageOrientation.Clockwise:
                            heading = 90.0;
                            break;
                        case ImageOrientation.CounterClockwise:
                            heading = -90.0;
                            break;
                        case ImageOrientation.NotSet:
                            heading = 0.0;
                            break;
                    }

                    // The heading is set on the camera object, then applied by panning the active
                    // view to that camera.
                    var camera = ArcGIS.Desktop.Mapping.MapView.Active.Camera;
                    camera.Heading = heading;

                    await ArcGIS.Desktop.Mapping.MapView.Active.PanToAsync(camera, default);
                }
            }
            catch (Exception e)
            {
                ProcessUnhandledException(e);
            }
        }

        /// <summary>
        /// Each mode is checked on its own. Each render is awaited, which reopens the overlay gate
        /// before the next call, so two enabled modes both render.
        /// </summary>
        private async Task DrawOverlaysAsync()
        {
            if (Settings.OverlayAll)
            {
                await MarkOverlaysAsync(false);

            }

            if (Settings.OverlaySelected)
            {
                await MarkOverlaysAsync(true);
            }

            if (Settings.OverlayNone)
            {
                ImageViewer.DeleteOverlayObjects();
            }
        }

        /// <summary>
        /// canDrawOverlays works as a non-reentrant gate: while a render is awaiting, later calls
        /// return at once. The gate is reopened when the render ends, also when it throws.
        /// </summary>
        private async Task MarkOverlaysAsync(bool renderSelectionOnly)
        {
            // Without a shot polygon there is no search area.
            if (string.IsNullOrEmpty(strShotPolygon))
            {
                return;
            }

            if (!canDrawOverlays)
            {
                return;
            }

            canDrawOverlays = false;

            try
            {
                // Rebuilds the search polygon from the current shot polygon text; this also
                // replaces poly.
                var geom = await GetShotPolygonAsync();
                var renderer = new LayerAnnotationRenderer(ImageViewer)
                {
                    Map = ArcGIS.Desktop.Mapping.MapView.Active.Map,
                    SearchGeometry = geom,
                    UseFillColor = Settings.OverlayOpacity,
                    RenderSelectionOnly = renderSelectionOnly,
                    PointCountLimit = Settings.PointCountLimit
                };

                await renderer.RenderLayerAnnotationsAsync();
            }
            finally
            {
                canDrawOverlays = true;
            }
        }

        private void GetViewShotPolygons()
        {
            // First step of the round trip. A trip in flight longer than five whole seconds is
            // dropped. At 5.9 s elapsed, Seconds is 5 and the trip continues; at 6 s it is reset.
            // Minutes, hours and days cover longer gaps.
            if (gettingPolygons)
            {
                TimeSpan elapsedTime = DateTime.Now - getPolyTime;
                if (elapsedTime.Days > 0 ||
                    elapsedTime.Hours > 0 ||
                    elapsedTime.Minutes > 0 ||
                    elapsedTime.Seconds > 5)
                {
                    gettingPolygons = false;
                }
            }

            if (!gettingPolygons)
            {
                gettingPolygons = true;
                getPolyTime = DateTime.Now;
                // A new trip clears both texts, so old polygons are not reused.
                strViewPort = string.Empty;
                strShotPolygon = string.Empty;
                try
                {
                    object mapPolygon = ImageViewer.GetViewPort();
                    // A null or "true" reply ends the trip here with empty texts. Any other reply
                    // leaves gettingPolygons set for HaveViewPolygon.
                    if (mapPolygon == null ||
                        string.Compare(Convert.ToString(mapPolygon), "true", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        NotifyViewShotDelegates();
                        gettingPolygons = false;
                    }
                }
                catch (Exception e)
                {
                    ProcessUnhandledException(e);
                    NotifyViewShotDelegates();
                    gettingPolygons = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the polygon and discards the result, keeping only its effect on poly.
        /// </summary>
        private async Task GetShotPolyAsync()
        {
            await GetShotPolygonAsync();
        }

        private async Task<Geometry> GetShotPolygonAsync(ILayer layer = null)
        {
            poly = await LatLongPairsToPolygonAsync(strShotPolygon, layer);
            return poly;
        }

        private void NotifyViewShotDelegates()
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            RaiseViewShotPolyEvent?.Invoke(this, EventArgs.Empty);
        }
	}
}
