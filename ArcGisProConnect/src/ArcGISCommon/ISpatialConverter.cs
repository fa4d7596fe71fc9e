using System.Threading.Tasks;

namespace ArcGISCommon
{
    /// <summary>
    /// Converts the viewer's latitude and longitude into points on the map.
    /// </summary>
    public interface ISpatialConverter
    {
        Task<IMapPoint> LatLongToMapPointAsync(double latitude, double longitude, double elevation, ILayer layer);
    }
}
