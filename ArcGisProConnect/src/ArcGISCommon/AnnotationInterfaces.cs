using System.Threading.Tasks;

namespace ArcGISCommon
{
    /// <summary>
    /// The marker at the image's location and the image and view footprints drawn on the map.
    /// </summary>
    public interface IFootprintAnnotation
    {
        Task SetViewPolygonAsync(IPolyline polygon);

        Task SetImagePolygonAsync(IPolyline polygon);

        Task SetLocationAsync(IMapPoint mapPoint);

        Task SetImageOrientationAsync(ImageOrientation orientation);

        Task ShowAsync();

        Task HideAsync();

        Task SetLocationAnnotationEnabledAsync(bool enabled);

        Task SetViewAnnotationEnabledAsync(bool enabled);

        Task SetImageAnnotationEnabledAsync(bool enabled);
    }

    /// <summary>
    /// A single point symbol drawn on the map.
    /// </summary>
    public interface IPointAnnotation
    {
    }

    /// <summary>
    /// A single polyline drawn on the map.
    /// </summary>
    public interface IPolylineAnnotation
    {
    }
}
