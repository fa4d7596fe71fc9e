/*
 * Declares exporting one image, given its name and its URL.
 */
namespace ArcGis_Pro_Connect
{
    public interface IImageExporter
    {
        void ExportImage(string imageName, string imageUrl);
    }
}
