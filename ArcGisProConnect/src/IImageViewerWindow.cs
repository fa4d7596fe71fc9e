/*
 * The readable and writable left and right status texts of the image viewer;
 * ViewerDockpaneViewModel implements both.
 */
namespace ArcGis_Pro_Connect
{
    public interface IImageViewerWindow
    {
        string LeftStatusMessage { get; set; }
        string RightStatusMessage { get; set; }
    }
}
