using System.Threading.Tasks;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Core;
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework;
using System.Windows;
using ArcGIS.Desktop.Extensions;

using ArcGISCommon;
using System;
using ArcGis_Pro_Connect.Proxies;


namespace ArcGis_Pro_Connect
{
    public class SpatialConverter : ISpatialConverter
    {
        /// <summary>
        /// ScreenToMap must run on the QueuedTask thread; x and y are screen pixels.
        /// </summary>
        public async Task<MapPoint> PixelToMapPointAsync(double x, double y)
        {
            return await QueuedTask.Run(() =>
            {
                var point = new Point(x, y);
                return MapView.Active.ScreenToMap(point);
            });
        }



        public async Task<Coord2D<int>> MapPointToPixelAsync(MapPoint mapPoint)
        {
            return await QueuedTask.Run(() =>
                {
                    var mapPointLocation = MapView.Active.MapToScreen(mapPoint);
                    // The casts truncate toward zero, so 12.9 becomes pixel 12 and -0.5 becomes 0.
                    return new Coord2D<int>
                    {
                        X = (int)mapPointLocation.X,
                        Y = (int)mapPointLocation.Y
                    };
                });
        }


        public async Task<MapPoint> MapPointToLatLongAsync(MapPoint mapPoint)
        {
            // A point with no spatial reference is taken to be in the active map's reference
            // before it is projected.
            if(mapPoint.SpatialReference == null)
            {
                var spatialReference = MapView.Active.Map.SpatialReference;
                mapPoint = await QueuedTask.Run(() =>
                {
                    return MapPointBuilder.CreateMapPoint(mapPoint, spatialReference);
                });
            }

            return await QueuedTask.Run(() =>
            {
                return (MapPoint) GeometryEngine.Instance.Project(mapPoint, SpatialReferences.WGS84);
            });
        }

        /// <summary>
        /// The point is built as longitude, latitude, elevation. The layer's spatial reference is
        /// used first, then the map's; if both are null, a proxy wrapping a null point is returned.
        /// </summary>
        public async Task<IMapPoint> LatLongToMapPointAsync(double latitude, double longitude, double elevation, ILayer layer)
        {
            var wgs84 = await QueuedTask.Run(() =>
            {
                return SpatialReferenceBuilder.CreateSpatialReference(4326);
            });


            var latLon = await QueuedTask.Run(() =>
            {
                return MapPointBuilder.CreateMapPoint(longitude, latitude, elevation, wgs84);
            });

            //use the layer spatial reference if we can
            MapPoint projectedMapPoint = null;
            ArcGIS.Core.Geometry.SpatialReference spatialReference = null;
            LayerProxy layerProxy = layer as LayerProxy;
            if (layerProxy != null && layerProxy.HasTarget())
            {
                spatialReference = await QueuedTask.Run(() =>
                {
                    return layer.GetSpatialReference().GetProxyTarget();
                });
                
            }

            if (spatialReference == null)
            {
                spatialReference = MapView.Active.Map.SpatialReference;
            }

            if (spatialReference != null)
            {
                // Runs outside QueuedTask, unlike the projection in MapPointToLatLongAsync.
                projectedMapPoint = (MapPoint) GeometryEngine.Instance.Project(latLon, spatialReference);
            }
            return new MapPointProxy(projectedMapPoint);
        }
    }
}
