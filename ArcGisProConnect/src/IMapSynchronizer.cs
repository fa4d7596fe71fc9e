/*
 * Declares asynchronous synchronisation in both directions between the image view and the map,
 * each driven by a centre point.
 */
using System.Threading.Tasks;
using ArcGIS.Core.Geometry;

namespace ArcGis_Pro_Connect
{
    public interface IMapSynchronizer
    {
        Task SyncImageToMapAsync(MapPoint mapCenterPoint);
        Task SyncMapToImageAsync(MapPoint imageCenterPoint);
    }
}
