/*
 * Adds .NET events on top of the page callbacks, so other code can subscribe instead of handling
 * script calls. InfoEvent, GetTileServersArr, LoginSuccess and LogoutSuccess have no matching
 * event here.
 */
using System;
using ArcGISCommon;

namespace ArcGis_Pro_Connect
{
    public interface IViewerEventHandler : IScriptHandler
    {
        event EventHandler<EnableAddImageEventArgs> EnableAddImage;
        event EventHandler LoginPageInitEvent;

        event EventHandler<LoginPageSubmitEventArgs> LoginPageSubmitEvent;
        event EventHandler ImageLoadedEvent;

        event EventHandler<LocationEventArgs> LocationEvent;

        event EventHandler RotateMapEvent;

        event EventHandler ViewUpdatedEvent;

        event EventHandler MarkViewPolygon;

        /// <summary>
        /// Raised from ExtraxtedImageNameEvent.
        /// </summary>
        event EventHandler<ExportImageEventArgs> ExportImage;

        event EventHandler HaveViewPolygonEvent;

        event EventHandler HaveShotPolygonEvent;
    }
}
