// Example host that plays ArcGIS Pro for the add-in: the map, the dock pane and the commands a user gives.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ArcGIS.Core.CIM;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Core.Events;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGis_Pro_Connect;
using ArcGis_Pro_Connect.Proxies;

namespace ArcGISPro
{
    /// <summary>
    /// ArcGIS Pro's part: one map in an active map view, the add-in loaded from its Config.daml,
    /// and the commands that stand for what a user does.
    /// </summary>
    internal sealed class Host
    {
        private const string ModuleId = "ArcGis_Pro_Connect_Module";

        private readonly Action<string> _print;
        private readonly Map _map = new Map("Map");
        private readonly Dictionary<string, FeatureLayer> _featureLayers = new Dictionary<string, FeatureLayer>();
        private MapView _mapView;
        private ViewerPage _page;
        private DockPane _pane;
        private bool _coordToolActive;

        public Host(Action<string> print)
        {
            _print = print;
        }

        /// <summary>Callbacks the page has posted so far.</summary>
        public long PageCallbacks => _page?.Callbacks ?? 0;

        private MapView View => MapView.Active;

        /// <summary>Opens the map view and loads the add-in, as ArcGIS Pro does at start-up.</summary>
        public void Start()
        {
            MapView.Active = _mapView = new MapView(_map);
            _map.LayerAdded += (sender, layer) => _print($"map: layer added: {Describe(layer)}");
            View.OverlayAdded += (sender, overlay) => _print("map: overlay added: " + Describe(overlay));
            View.OverlayRemoved += (sender, overlay) => _print("map: overlay removed: " + Describe(overlay));
            DockPane.ContentFactory = pane =>
            {
                _pane = pane;
                pane.PropertyChanged += OnPanePropertyChanged;
                return _page = new ViewerPage(pane, _print);
            };

            string addIn = typeof(IViewerDockpaneView).Assembly.Location;
            FrameworkApplication.LoadAddIn(addIn);
            _print("add-in loaded: " + addIn);
        }

        /// <summary>Runs one command line.</summary>
        public async Task RunAsync(string line)
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string[] args = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "click":
                    bool enabled = FrameworkApplication.ExecuteControl(args[0]);
                    _print($"{args[0]}: {(enabled ? "clicked" : "disabled, not clicked")}");
                    break;
                case "open":
                    await OpenAsync(Number(args[0]), Number(args[1]));
                    break;
                case "feature":
                    AddFeature(args[0], args[1], string.Join(" ", args.Skip(2)).Split('/')
                        .Select(part => part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Point).ToList()).ToList());
                    break;
                case "select":
                    var selection = Enumerable.Range(0, args.Length / 2).ToDictionary(i => (MapMember) _featureLayers[args[2 * i]],
                        i => new List<long> { long.Parse(args[2 * i + 1], CultureInfo.InvariantCulture) });
                    _map.SetSelection(selection);
                    _print($"map: selected {string.Join(", ", selection.Select(entry => $"{entry.Key.Name} #{entry.Value[0]}"))}");
                    break;
                case "view":
                    MapView.Active = args[0] == "map" ? _mapView : null;
                    _print(MapView.Active == null ? "a layout view is active, no map view is" : "the map view is active");
                    break;
                case "pan":
                    await View.PanToAsync(MapPointBuilder.CreateMapPoint(Number(args[0]), Number(args[1]), SpatialReferences.WGS84));
                    _print("map: centre " + LonLat(View.Extent.Center));
                    break;
                case "page":
                    Page(args);
                    break;
                case "hide":
                    if (_pane == null)
                    {
                        _print("pane: not open");
                    }

                    _pane?.Hide();
                    break;
                case "close":
                    _coordToolActive = false;
                    FrameworkApplication.EventAggregator.GetEvent<ProjectClosedEvent>().Broadcast(new ProjectEventArgs(new Project("Project")));
                    MapView.Active = null;
                    _print("project closed, no map view is open");
                    break;
                case "show":
                    Show();
                    break;
                case "wait":
                    await Task.Delay(TimeSpan.FromSeconds(Number(args[0])));
                    break;
                case "press":
                    Press(string.Join(" ", args));
                    break;
                case "set":
                    Set(args[0], string.Join(" ", args.Skip(1)));
                    break;
                default:
                    _print("unknown command: " + words[0]);
                    break;
            }
        }

        #region The coordinate tool

        /// <summary>
        /// The module calls of CoordTool.OnToolActivateAsync (when the tool is not active yet) and
        /// of CoordTool.InvokeAsync for a click at this WGS84 point, in their order.
        /// </summary>
        private async Task OpenAsync(double longitude, double latitude)
        {
            var module = (JallenexModule) FrameworkApplication.FindModule(ModuleId);
            // Activation is replayed only on the first open, or on the first after close resets
            // the flag, and it is triggered here by the click command. ArcGIS Pro instead calls a
            // map tool's OnToolActivateAsync when the user selects the tool, before any click on
            // the map.
            if (!_coordToolActive)
            {
                _coordToolActive = true;
                try
                {
                    module.IsCoordToolActive = true;
                    await module.RefreshMarkerAndFootprintsAsync();
                }
                catch (Exception ex)
                {
                    module.ProcessUnhandledException(ex);
                }
            }

            var mapPointTask = QueuedTask.Run(() => MapPointBuilder.CreateMapPoint(longitude, latitude, SpatialReferences.WGS84));
            Task checkForUpdatesTask = null;
            try
            {
                if (!module.EnforceTermsAndConditions())
                {
                    _print("terms not accepted");
                    return;
                }

                checkForUpdatesTask = module.CheckForUpdatesAsync();
                var mapPoint = await mapPointTask;
                await module.MarkLocationOnMap(new MapPointProxy(mapPoint));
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
                    module.NavigateToUrl($"{url}?{queryString}");
                    module.SetApplicationStatusMessage($@"Map Coordinates (X, Y) {mapPoint.X}, {mapPoint.Y}");
                }

                module.SetLeftViewerStatusMessage($@"Location: {mapPoint.X:N6}, {mapPoint.Y:N6}");
            }
            catch (Exception ex)
            {
                module.ProcessUnhandledException(ex);
            }

            if (checkForUpdatesTask != null)
            {
                await checkForUpdatesTask;
            }
        }

        #endregion

        #region Map and page

        /// <summary>Adds a feature of one or more parts (only a polyline takes several).</summary>
        private void AddFeature(string layerName, string kind, List<List<MapPoint>> parts)
        {
            var points = parts.SelectMany(part => part).ToList();
            if (!_featureLayers.TryGetValue(layerName, out FeatureLayer layer))
            {
                layer = new FeatureLayer(layerName, SpatialReferences.WGS84, new CIMSimpleRenderer { Symbol = Symbol(kind).MakeSymbolReference() });
                _featureLayers[layerName] = layer;
                _map.AddLayer(layer);
            }

            ArcGIS.Core.Geometry.Geometry shape;
            switch (kind)
            {
                case "point":
                    shape = points[0];
                    break;
                case "multipoint":
                    shape = MultipointBuilder.CreateMultipoint(points);
                    break;
                case "polyline":
                    var builder = new PolylineBuilder(SpatialReferences.WGS84);
                    parts.ForEach(builder.AddPart);
                    shape = builder.ToGeometry();
                    break;
                case "polygon":
                    shape = PolygonBuilder.CreatePolygon(points);
                    break;
                default:
                    throw new ArgumentException("point, multipoint, polyline or polygon expected, not " + kind);
            }

            _print($"map: feature {layerName} #{layer.AddFeature(shape)} {kind} {string.Join(" / ", parts.Select(part => string.Join(" ", part.Select(LonLat))))}");
        }

        /// <summary>
        /// The layer symbol for a kind of feature: blue markers (in the HSV model, as a user may
        /// pick them), green lines, yellow areas with a black outline.
        /// </summary>
        private static CIMSymbol Symbol(string kind)
        {
            CIMMultiLayerSymbol symbol;
            if (kind == "point" || kind == "multipoint")
            {
                symbol = new CIMPointSymbol();
                symbol.SymbolLayers.Add(new CIMVectorMarker { Size = 8, Color = new CIMHSVColor { H = 240, S = 100, V = 100 } });
            }
            else if (kind == "polyline")
            {
                symbol = new CIMLineSymbol();
                symbol.SymbolLayers.Add(new CIMSolidStroke { Width = 2, Color = new CIMRGBColor { G = 128 } });
            }
            else
            {
                symbol = new CIMPolygonSymbol();
                symbol.SymbolLayers.Add(new CIMSolidFill { Color = new CIMRGBColor { R = 255, G = 255 } });
                symbol.SymbolLayers.Add(new CIMSolidStroke { Width = 1, Color = new CIMRGBColor() });
            }

            return symbol;
        }

        private void Page(string[] args)
        {
            if (_page == null)
            {
                _print("page: the viewer is not open");
                return;
            }

            switch (args[0])
            {
                case "login":
                    _page.Login(args.ElementAtOrDefault(1), args.ElementAtOrDefault(2), args.ElementAtOrDefault(3));
                    break;
                case "move":
                    _page.Move(Number(args[1]), Number(args[2]));
                    break;
                case "rotate":
                    _page.Rotate();
                    break;
                case "logout":
                    _page.Logout();
                    break;
                default:
                    _print("unknown page action: " + args[0]);
                    break;
            }
        }

        private void Show()
        {
            if (View == null)
            {
                _print("map: no map view is open");
            }
            else
            {
                _print($"map: centre {LonLat(View.Extent.Center)}, heading {View.Camera.Heading}, extent {View.Extent.Width:F0} x {View.Extent.Height:F0} m");
            }

            foreach (var layer in _map.Layers)
            {
                var selected = _map.GetSelection().Where(s => s.Key == layer).SelectMany(s => s.Value);
                _print($"map: layer {Describe(layer)}, {(layer.IsVisible ? "visible" : "hidden")}, selected [{string.Join(", ", selected)}]");
            }

            foreach (var overlay in View?.Overlays ?? Enumerable.Empty<MapOverlay>())
            {
                _print("map: overlay " + Describe(overlay));
            }

            if (_pane != null)
            {
                var viewModel = (ViewerDockpaneViewModel) _pane;
                _print($"pane: {(_pane.IsVisible ? "visible" : "hidden")}, status \"{viewModel.LeftStatusMessage}\" \"{viewModel.RightStatusMessage}\"");
            }

            if (_page != null)
            {
                _print($"page: {_page.Title ?? "(no document)"} {_page.Url}");
                _print($"page: {(_page.LoggedIn ? "logged in as " + _page.UserName : "login page, filled in \"" + _page.UserName + "\" remember \"" + _page.RememberMe + "\"")}"
                    + (_page.HasImage ? FormattableString.Invariant($", image at {_page.Latitude:F6}, {_page.Longitude:F6} looking {_page.Orientation}") : ", no image"));
                _print($"page: tool {_page.Tool ?? "none"}, units {_page.Units ?? "-"}, compass {(_page.Compass ? "on" : "off")}, contours {(_page.Contours ? "on " + _page.ContourSettings : "off")}, extract options {_page.ExtractOptions ?? "-"}");
                _print($"page: {_page.Overlays.Count} overlays shown, {_page.NewOverlays.Count} created and not rendered yet");
                foreach (var overlay in _page.Overlays)
                {
                    _print("page: overlay " + overlay);
                }
            }

            Program.PrintOpenDialog();
        }

        private void OnPanePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DockPane.IsVisible))
            {
                _print($"pane: {_pane.ID} {(_pane.IsVisible ? "shown" : "hidden")}");
            }
        }

        #endregion

        #region Dialogs

        /// <summary>Clicks the button with this text in the open form; "close" without such a button closes the form.</summary>
        private void Press(string text)
        {
            var form = DialogWatcher.Current ?? throw new InvalidOperationException("no dialog is open");
            var button = DialogWatcher.AllControls(form).OfType<ButtonBase>()
                .FirstOrDefault(b => string.Equals(b.Text.Replace("&", string.Empty), text, StringComparison.OrdinalIgnoreCase));
            if (button is System.Windows.Forms.Button pushButton)
            {
                pushButton.PerformClick();
            }
            else if (string.Equals(text, "close", StringComparison.OrdinalIgnoreCase))
            {
                form.Close();
            }
            else
            {
                throw new InvalidOperationException($"no button \"{text}\" in \"{form.Text}\"");
            }
        }

        /// <summary>Sets the named control of the open form as a user would.</summary>
        private void Set(string name, string value)
        {
            var form = DialogWatcher.Current ?? throw new InvalidOperationException("no dialog is open");
            var control = DialogWatcher.AllControls(form).FirstOrDefault(c => c.Name == name)
                ?? throw new InvalidOperationException($"no control \"{name}\" in \"{form.Text}\"");
            switch (control)
            {
                case CheckBox checkBox:
                    checkBox.Checked = bool.Parse(value);
                    break;
                case RadioButton radioButton:
                    radioButton.Checked = bool.Parse(value);
                    break;
                case NumericUpDown numeric:
                    numeric.Value = decimal.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case ComboBox comboBox:
                    var item = comboBox.Items.Cast<object>().FirstOrDefault(i => comboBox.GetItemText(i) == value);
                    if (item != null)
                    {
                        comboBox.SelectedItem = item;
                    }
                    else
                    {
                        comboBox.Text = value;
                    }

                    break;
                default:
                    control.Text = value;
                    break;
            }
        }

        #endregion

        #region Formatting

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private static MapPoint Point(string lonLat)
        {
            var parts = lonLat.Split(',');
            return MapPointBuilder.CreateMapPoint(Number(parts[0]), Number(parts[1]), SpatialReferences.WGS84);
        }

        private static string LonLat(MapPoint point)
        {
            var wgs84 = (MapPoint) GeometryEngine.Instance.Project(point, SpatialReferences.WGS84);
            return FormattableString.Invariant($"{wgs84.X:F6},{wgs84.Y:F6}");
        }

        private static string Describe(Layer layer)
        {
            var found = (layer as FeatureLayer)?.Search(new ArcGIS.Core.Data.QueryFilter());
            int count = 0;
            while (found != null && found.MoveNext())
            {
                count++;
            }

            return layer is FeatureLayer ? $"{layer.Name} (features: {count})" : $"{layer.Name} ({layer.GetType().Name} {(layer as RasterLayer)?.Path})";
        }

        private static string Describe(MapOverlay overlay)
        {
            var geometry = overlay.Geometry;
            var points = geometry is Multipart multipart ? multipart.Points.ToList() : new List<MapPoint> { (MapPoint) geometry };
            var symbol = overlay.Symbol.Symbol;
            string style = symbol is CIMPointSymbol pointSymbol
                ? $"marker {pointSymbol.SymbolLayers.FirstOrDefault()?.GetType().Name} angle {pointSymbol.Angle}"
                : string.Join(" ", ((CIMMultiLayerSymbol) symbol).SymbolLayers.OfType<CIMSolidStroke>()
                    .Select(s => $"line {Html(s.Color)} {s.Width}"));
            return $"{geometry.GetType().Name} {style} at {string.Join(" ", points.Select(LonLat))}";
        }

        private static string Html(CIMColor color)
        {
            var rgb = (CIMRGBColor) color;
            return $"#{(int) rgb.R:X2}{(int) rgb.G:X2}{(int) rgb.B:X2}";
        }

        #endregion
    }
}
