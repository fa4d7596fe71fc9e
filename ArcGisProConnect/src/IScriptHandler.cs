/*
 * Callbacks that the viewer web page invokes. ViewerEventHandler names this as its COM default
 * interface and serves as the browser's ObjectForScripting. Every argument arrives as a string.
 */
namespace ArcGis_Pro_Connect
{
    public interface IScriptHandler
    {
        void ImageNavLocationEvent(string x, string y);

        void ImageNavRotateMap();

        void ImageNavViewUpdated();

        void ImageNavMarkViewPolygon();

        void ImageNavImageLoadedEvent();

        void ExtraxtedImageNameEvent(string imgUrl, string imgName);

        void EnableAddImageButton(string enableAddImage);

        void LoginPageInit();

        void LoginPageSubmit(string user, string pass, string rememberUser);

        void HaveViewPolygon();

        void HaveShotPolygon();

        void InfoEvent(string msg, string imgName);

        /// <summary>
        /// The only member that hands a value back to the page.
        /// </summary>
        string GetTileServersArr();

        void LoginSuccess();
        void LogoutSuccess();
    }
}
