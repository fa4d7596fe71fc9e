// Stand-in for the CyviRel viewer page as the dock pane's browser shows it: keeps the page's state and calls back the add-in's script object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGis_Pro_Connect;

namespace ArcGISPro
{
    /// <summary>
    /// The viewer page: runs the page functions the add-in calls by name, on state it keeps, and
    /// calls back the script object (the view model's ViewerEventHandler) after each call returns,
    /// as a browser would.
    /// </summary>
    public sealed class ViewerPage : IViewerDockpaneView
    {
        private const double MetersPerDegree = 111320.0;
        private static readonly string[] Orientations = { "N", "E", "S", "W" };

        private readonly SynchronizationContext _ui = SynchronizationContext.Current;
        private readonly Action<string> _print;
        private IScriptHandler _script;
        private int _orientation;
        private long _callbacks;

        public ViewerPage(DockPane pane, Action<string> print)
        {
            _print = print;
            pane.ContentLoaded += (sender, args) => OnLoaded((ViewerDockpaneViewModel) pane);
        }

        #region State

        public string Url { get; private set; }

        public string Title { get; private set; }

        public bool LoggedIn { get; private set; }

        public bool HasImage { get; private set; }

        public string UserName { get; private set; } = string.Empty;

        public string Password { get; private set; } = string.Empty;

        public string RememberMe { get; private set; } = string.Empty;

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public string Orientation => Orientations[_orientation];

        public string Tool { get; private set; }

        public string Units { get; private set; }

        public bool Compass { get; private set; }

        public bool Contours { get; private set; }

        public string ContourSettings { get; private set; }

        public string ExtractOptions { get; private set; }

        /// <summary>Overlays created since the last RenderAllOverlays.</summary>
        public List<string> NewOverlays { get; } = new List<string>();

        /// <summary>Overlays drawn on the image by the last RenderAllOverlays.</summary>
        public List<string> Overlays { get; private set; } = new List<string>();

        /// <summary>Callbacks posted so far; lets the host see when the page has gone quiet.</summary>
        public long Callbacks => Interlocked.Read(ref _callbacks);

        #endregion

        #region IViewerDockpaneView

        public object ExecuteBrowserScript(string script, params object[] args)
        {
            object result = Run(script, args ?? new object[0]);
            _print($"page: {script}({string.Join(", ", (args ?? new object[0]).Select(Format))})"
                + (result == null ? string.Empty : " -> " + Format(result)));
            return result;
        }

        public async Task<string> GetWebDocumentTitleAsync()
        {
            while (Title == null)
            {
                await Task.Delay(100);
            }

            return Title;
        }

        public void NavigateToUrl(string url)
        {
            var uri = new Uri(url);
            _print("page: navigate " + url);
            Url = uri.AbsoluteUri;
            var query = HttpUtility.ParseQueryString(uri.Query);
            Latitude = double.Parse(query["lat"] ?? "0", CultureInfo.InvariantCulture);
            Longitude = double.Parse(query["lon"] ?? "0", CultureInfo.InvariantCulture);
            Post("load", () =>
            {
                Title = "CyviRel Connect Integration";
                PageLoadCompletedEvent.Publish(this);
            });
            if (LoggedIn)
            {
                LoadImage();
            }
            else
            {
                Callback(nameof(IScriptHandler.LoginPageInit), () => _script.LoginPageInit());
            }
        }

        #endregion

        #region What the user does in the page

        /// <summary>The login form's submit; empty values keep what SetLoginParams filled in.</summary>
        public void Login(string user, string pass, string remember)
        {
            if (Title == null || LoggedIn)
            {
                _print("page: the login page is not shown");
                return;
            }

            UserName = user ?? UserName;
            Password = pass ?? Password;
            RememberMe = remember ?? RememberMe;
            string u = UserName, p = Password, r = RememberMe;
            Callback(nameof(IScriptHandler.LoginPageSubmit), () => _script.LoginPageSubmit(u, p, r), u, p, r);
            if (u.Length == 0 || p.Length == 0)
            {
                _print("page: login refused (empty user name or password)");
                return;
            }

            LoggedIn = true;
            Callback(nameof(IScriptHandler.LoginSuccess), () => _script.LoginSuccess());
            LoadImage();
        }

        /// <summary>The user opens the image at another spot.</summary>
        public void Move(double longitude, double latitude)
        {
            if (RequireImage())
            {
                Latitude = latitude;
                Longitude = longitude;
                LoadImage();
            }
        }

        /// <summary>The user turns the view a quarter to the right.</summary>
        public void Rotate()
        {
            if (RequireImage())
            {
                _orientation = (_orientation + 1) % Orientations.Length;
                Callback(nameof(IScriptHandler.ImageNavRotateMap), () => _script.ImageNavRotateMap());
                CallLocationEvent();
                Callback(nameof(IScriptHandler.ImageNavViewUpdated), () => _script.ImageNavViewUpdated());
            }
        }

        /// <summary>The user logs out inside the page.</summary>
        public void Logout()
        {
            if (!LoggedIn)
            {
                _print("page: not logged in");
                return;
            }

            LogOutAndShowLoginPage();
        }

        #endregion

        #region Page functions

        private object Run(string script, object[] args)
        {
            switch (script)
            {
                case "SetLoginParams":
                    UserName = (string) args[0];
                    Password = (string) args[1];
                    RememberMe = (string) args[2];
                    return null;
                case "haveImgNav":
                    return LoggedIn && HasImage;
                case "gotoLocationXY":
                    if (HasImage)
                    {
                        Longitude = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
                        Latitude = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                        LoadImage();
                    }

                    return null;
                case "setExtractOptions":
                    ExtractOptions = string.Join(",", args.Select(Format));
                    return null;
                case "showCompass":
                case "hideCompass":
                    Compass = script == "showCompass";
                    return true;
                case "RenderAllOverlays":
                    Overlays = NewOverlays.ToList();
                    NewOverlays.Clear();
                    return null;
                case "DeleteOverlayObjects":
                    Overlays.Clear();
                    NewOverlays.Clear();
                    return null;
                case "createMyOverlay":
                    NewOverlays.Add($"{args[8]} x{((ArrayList) args[0]).Count} line {args[1]} {args[2]}px fill {args[4]} {args[5]}");
                    return null;
                case "getInfo":
                    return HasImage ? Invariant($"{Latitude},{Longitude},{Orientation}") : null;
                case "GetImageOrient":
                    return HasImage ? Orientation : null;
                case "GetViewPort":
                    // "false": the polygon is not in this reply; HaveViewPolygon follows.
                    return Answer(nameof(IScriptHandler.HaveViewPolygon), () => _script.HaveViewPolygon(), "false");
                case "GetShotPolygon":
                    // "true": HaveShotPolygon follows.
                    return HasImage ? Answer(nameof(IScriptHandler.HaveShotPolygon), () => _script.HaveShotPolygon(), "true") : "false";
                case "getMyViewport":
                    return HasImage ? PolygonAhead(2, 60, 8, 70) : null;
                case "getMyShotPoloygon":
                    return HasImage ? PolygonAhead(-10, 100, 50, 50) : null;
                case "setUnits":
                    Units = Convert.ToInt32(args[0]) == 1 ? "feet" : "meters";
                    return true;
                case "setContours":
                    ContourSettings = string.Join(",", args.Select(Format));
                    return true;
                case "showContours":
                case "hideContours":
                    Contours = script == "showContours";
                    return true;
                case "setTool":
                    Tool = LoggedIn ? (string) args[0] : Tool;
                    return LoggedIn;
                case "clearToolAnnotations":
                    return LoggedIn;
                case "logOut":
                    if (LoggedIn)
                    {
                        LogOutAndShowLoginPage();
                    }

                    return null;
                case "ExportWithTrailers":
                    if (HasImage)
                    {
                        string name = Invariant($"IMG{Math.Abs(Latitude * 1e4):000000}{Math.Abs(Longitude * 1e4):0000000}{Orientation}.psi");
                        string url = new Uri(Url).GetLeftPart(UriPartial.Authority) + "/export/" + name;
                        Callback(nameof(IScriptHandler.ExtraxtedImageNameEvent), () => _script.ExtraxtedImageNameEvent(url, name), url, name);
                    }

                    return null;
                default:
                    throw new COMException($"The page has no function '{script}'.", unchecked((int) 0x80020006));
            }
        }

        private object Answer(string callback, Action call, string reply)
        {
            if (!HasImage)
            {
                return null;
            }

            Callback(callback, call);
            return reply;
        }

        /// <summary>
        /// A quadrilateral in the looking direction: from near metres ahead (half width nearHalf)
        /// to far metres ahead (half width farHalf), as "lat,lon,..." pairs.
        /// </summary>
        private string PolygonAhead(double near, double far, double nearHalf, double farHalf)
        {
            double heading = _orientation * Math.PI / 2;
            var corners = new[] { (near, -nearHalf), (far, -farHalf), (far, farHalf), (near, nearHalf) };
            return string.Join(",", corners.Select(c =>
            {
                double east = c.Item1 * Math.Sin(heading) + c.Item2 * Math.Cos(heading);
                double north = c.Item1 * Math.Cos(heading) - c.Item2 * Math.Sin(heading);
                double lat = Latitude + north / MetersPerDegree;
                double lon = Longitude + east / (MetersPerDegree * Math.Cos(Latitude * Math.PI / 180));
                return Invariant($"{lat:F7},{lon:F7}");
            }));
        }

        #endregion

        #region Helpers

        private void OnLoaded(ViewerDockpaneViewModel viewModel)
        {
            // What ViewerDockpaneView.OnLoaded does: the handler becomes the page's script object.
            _script = viewModel.ViewerEventHandler;
            _print("page: loaded in the dock pane");
            ViewerDockpaneLoadedEvent.Publish(this);
        }

        private void LoadImage()
        {
            HasImage = true;
            CallLocationEvent();
            Callback(nameof(IScriptHandler.ImageNavImageLoadedEvent), () => _script.ImageNavImageLoadedEvent());
            Callback(nameof(IScriptHandler.EnableAddImageButton), () => _script.EnableAddImageButton("true"), "true");
        }

        private void CallLocationEvent()
        {
            string x = Longitude.ToString(CultureInfo.InvariantCulture), y = Latitude.ToString(CultureInfo.InvariantCulture);
            Callback(nameof(IScriptHandler.ImageNavLocationEvent), () => _script.ImageNavLocationEvent(x, y), x, y);
        }

        private void LogOutAndShowLoginPage()
        {
            LoggedIn = false;
            HasImage = false;
            Tool = null;
            Overlays.Clear();
            NewOverlays.Clear();
            Callback(nameof(IScriptHandler.LogoutSuccess), () => _script.LogoutSuccess());
            Post("load", () => PageLoadCompletedEvent.Publish(this));
            Callback(nameof(IScriptHandler.LoginPageInit), () => _script.LoginPageInit());
        }

        private bool RequireImage()
        {
            if (!HasImage)
            {
                _print("page: no image is shown");
            }

            return HasImage;
        }

        private void Callback(string name, Action call, params string[] args)
        {
            Post(name, () =>
            {
                _print($"page -> add-in: {name}({string.Join(", ", args)})");
                call();
            });
        }

        /// <summary>Runs the page event on the UI thread after the current call returns.</summary>
        private void Post(string name, Action action)
        {
            Interlocked.Increment(ref _callbacks);
            _ui.Post(_ =>
            {
                try
                {
                    Program.CheckDialogs();
                    action();
                }
                catch (Exception e)
                {
                    _print($"page: script error in {name}: {e.GetType().Name}: {e.Message}");
                }
            }, null);
        }

        private static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "\"" + text + "\"";
                case double number:
                    return Math.Round(number, 7).ToString(CultureInfo.InvariantCulture);
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        #endregion
    }
}
