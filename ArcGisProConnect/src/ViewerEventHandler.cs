/*
 * Receives calls from the viewer web page and turns them into .NET events. Page script calls these
 * methods directly, because ViewerDockpaneView assigns this object as the browser's
 * ObjectForScripting. Most methods wrap their string arguments in event args and raise an event,
 * doing nothing when there are no subscribers. Only the location coordinates are parsed here;
 * status text goes straight to the module.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using ArcGISCommon;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// ComVisible is required for WPF's WebBrowser to accept this as ObjectForScripting;
    /// ComDefaultInterface names IScriptHandler as the interface COM clients get by default.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IScriptHandler))]
    public class ViewerEventHandler : IViewerEventHandler
    {
        public void ImageNavLocationEvent(string x, string y)
        {
            // The strings are parsed only when someone is subscribed, so bad input can throw only
            // then.
            if (LocationEvent != null)
            {
                // The page writes numbers with a "." decimal point, whatever the user's locale; a
                // non-number or null string throws or becomes 0.
                var center = new Coord2D<double>
                {
                    X = System.Convert.ToDouble(x, CultureInfo.InvariantCulture),
                    Y = System.Convert.ToDouble(y, CultureInfo.InvariantCulture)
                };

                LocationEvent(this, new LocationEventArgs(center));
            }
        }

        public void ImageNavRotateMap()
        {
            RotateMapEvent?.Invoke(this, EventArgs.Empty);
        }

        public void ImageNavViewUpdated()
        {
            ViewUpdatedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void ImageNavMarkViewPolygon()
        {
            MarkViewPolygon?.Invoke(this, EventArgs.Empty);
        }

        public void ImageNavImageLoadedEvent()
        {
            ImageLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void ExtraxtedImageNameEvent(string imgUrl, string imgName)
        {
            // The page passes the URL first; the args pair the values by name, so subscribers read
            // ImageName and ImageUrl rather than relying on position.
            ExportImage?.Invoke(this, new ExportImageEventArgs() { ImageName = imgName, ImageUrl = imgUrl });
        }

        public void EnableAddImageButton(string enableAddImage)
        {
            // The flag stays a string and is handed to the event args unparsed.
            EnableAddImage?.Invoke(this, new EnableAddImageEventArgs(enableAddImage));
        }

        public void LoginPageInit()
        {
            LoginPageInitEvent?.Invoke(this, EventArgs.Empty);
        }

        public void LoginPageSubmit(string user, string pass, string rememberUser)
        {
            // Credentials and the remember flag are forwarded exactly as the page sent them, all
            // as strings.
            LoginPageSubmitEvent?.Invoke(this, new LoginPageSubmitEventArgs() { UserName = user, Password = pass, RememberMe = rememberUser });
        }

        public void HaveViewPolygon()
        {
            HaveViewPolygonEvent?.Invoke(this, EventArgs.Empty);
        }

        public void HaveShotPolygon()
        {
            HaveShotPolygonEvent?.Invoke(this, EventArgs.Empty);
        }

        public void InfoEvent(string message, string imageName)
        {
            // Raises no event: message goes to the left status area and imageName to the right,
            // through the module's setters.
            var module = JallenexModule.Current;
            module.SetLeftViewerStatusMessage(message);
            module.SetRightViewerStatusMessage(imageName);
        }

        public string GetTileServersArr()
        {
            // Not supported
            return "";
        }

        public event EventHandler<EnableAddImageEventArgs> EnableAddImage;
        public event EventHandler LoginPageInitEvent;
        public event EventHandler<LoginPageSubmitEventArgs> LoginPageSubmitEvent;
        public event EventHandler ImageLoadedEvent;
        public event EventHandler<LocationEventArgs> LocationEvent;
        public event EventHandler RotateMapEvent;
        public event EventHandler ViewUpdatedEvent;
        public event EventHandler MarkViewPolygon;
        public event EventHandler<ExportImageEventArgs> ExportImage;
        public event EventHandler HaveViewPolygonEvent;
        public event EventHandler HaveShotPolygonEvent;

        /// <summary>
        /// These two events are not part of IViewerEventHandler, so subscribing needs a
        /// ViewerEventHandler reference.
        /// </summary>
        public event EventHandler LoginSuccessEvent;
        public event EventHandler LogoutSuccessEvent;

        public void LoginSuccess()
        {
            LoginSuccessEvent?.Invoke(this, EventArgs.Empty);
        }

        public void LogoutSuccess()
        {
            LogoutSuccessEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
