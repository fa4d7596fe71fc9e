// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Mapping): the active map view, its camera and its overlays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.CIM;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Mapping.Events;

namespace ArcGIS.Desktop.Mapping
{
    /// <summary>
    /// Where the view looks: centre, heading in degrees, and the reference of the centre (null
    /// means the map's).
    /// </summary>
    public class Camera
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Heading { get; set; }

        public SpatialReference SpatialReference { get; set; }

        internal Camera Copy() => (Camera) MemberwiseClone();
    }

    /// <summary>
    /// A view of a map on a window of 800 by 600 pixels; pixels map linearly onto the extent, y
    /// down.
    /// </summary>
    public class MapView
    {
        /// <summary>Width of the view in pixels.</summary>
        public const int PixelWidth = 800;

        /// <summary>Height of the view in pixels.</summary>
        public const int PixelHeight = 600;

        private readonly object _sync = new object();
        private readonly List<MapOverlay> _overlays = new List<MapOverlay>();
        private readonly double _resolution;
        private Camera _camera;

        /// <summary>
        /// Stand-in only: a view of the map centred on the map's origin, metersPerPixel map units
        /// to a pixel.
        /// </summary>
        public MapView(Map map, double metersPerPixel = 5.0)
        {
            Map = map;
            _resolution = metersPerPixel;
            _camera = new Camera { SpatialReference = map.SpatialReference };
        }

        /// <summary>Stand-in only: raised after an overlay was added.</summary>
        public event EventHandler<MapOverlay> OverlayAdded;

        /// <summary>Stand-in only: raised after an overlay was removed.</summary>
        public event EventHandler<MapOverlay> OverlayRemoved;

        /// <summary>The view that has focus; set by the stand-in's host.</summary>
        public static MapView Active { get; set; }

        public Map Map { get; }

        /// <summary>A copy of the current camera.</summary>
        public Camera Camera
        {
            get
            {
                lock (_sync)
                {
                    return _camera.Copy();
                }
            }
        }

        /// <summary>The visible area, in the map's reference.</summary>
        public Envelope Extent
        {
            get
            {
                var camera = Camera;
                double halfWidth = PixelWidth * _resolution / 2, halfHeight = PixelHeight * _resolution / 2;
                return new Envelope(camera.X - halfWidth, camera.Y - halfHeight, camera.X + halfWidth,
                    camera.Y + halfHeight, Map.SpatialReference);
            }
        }

        /// <summary>Stand-in only: the overlays now shown.</summary>
        public IReadOnlyList<MapOverlay> Overlays
        {
            get
            {
                lock (_sync)
                {
                    return _overlays.ToList();
                }
            }
        }

        #region Navigation

        /// <summary>Centres the view on the geometry's extent.</summary>
        public Task<bool> PanToAsync(ArcGIS.Core.Geometry.Geometry geometry, TimeSpan? duration = null)
        {
            var center = ToMap(geometry).Extent.Center;
            var camera = Camera;
            camera.X = center.X;
            camera.Y = center.Y;
            return MoveCamera(camera);
        }

        /// <summary>Moves the view to the camera's centre and heading.</summary>
        public Task<bool> PanToAsync(Camera camera, TimeSpan? duration = null)
        {
            var center = (MapPoint) ToMap(MapPointBuilder.CreateMapPoint(camera.X, camera.Y, camera.SpatialReference));
            return MoveCamera(new Camera { X = center.X, Y = center.Y, Heading = camera.Heading, SpatialReference = Map.SpatialReference });
        }

        #endregion

        #region Screen and map

        public System.Windows.Point MapToScreen(MapPoint mapPoint)
        {
            var point = (MapPoint) ToMap(mapPoint);
            var extent = Extent;
            return new System.Windows.Point((point.X - extent.XMin) / _resolution, (extent.YMax - point.Y) / _resolution);
        }

        public MapPoint ScreenToMap(System.Windows.Point screenPoint)
        {
            var extent = Extent;
            return MapPointBuilder.CreateMapPoint(extent.XMin + screenPoint.X * _resolution,
                extent.YMax - screenPoint.Y * _resolution, Map.SpatialReference);
        }

        /// <summary>The view has no offset on the screen, so client and screen pixels are the same.</summary>
        public MapPoint ClientToMap(System.Windows.Point clientPoint) => ScreenToMap(clientPoint);

        #endregion

        /// <summary>Draws the geometry with the symbol on top of the map until the result is disposed.</summary>
        public IDisposable AddOverlay(ArcGIS.Core.Geometry.Geometry geometry, CIMSymbolReference symbolReference)
        {
            var overlay = new MapOverlay(this, geometry, symbolReference);
            lock (_sync)
            {
                _overlays.Add(overlay);
            }

            OverlayAdded?.Invoke(this, overlay);
            return overlay;
        }

        internal void RemoveOverlay(MapOverlay overlay)
        {
            bool removed;
            lock (_sync)
            {
                removed = _overlays.Remove(overlay);
            }

            if (removed)
            {
                OverlayRemoved?.Invoke(this, overlay);
            }
        }

        /// <summary>The geometry in the map's reference; one without a reference is taken to be in it.</summary>
        private ArcGIS.Core.Geometry.Geometry ToMap(ArcGIS.Core.Geometry.Geometry geometry)
        {
            return geometry.SpatialReference == null ? geometry : GeometryEngine.Instance.Project(geometry, Map.SpatialReference);
        }

        private Task<bool> MoveCamera(Camera camera)
        {
            lock (_sync)
            {
                _camera = camera;
            }

            FrameworkApplication.EventAggregator.GetEvent<MapViewCameraChangedEvent>()
                .Broadcast(new MapViewCameraChangedEventArgs(camera.Copy()));
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Stand-in only: an overlay shown on a map view; disposing it removes it.
    /// </summary>
    public sealed class MapOverlay : IDisposable
    {
        private readonly MapView _view;

        internal MapOverlay(MapView view, ArcGIS.Core.Geometry.Geometry geometry, CIMSymbolReference symbol)
        {
            _view = view;
            Geometry = geometry;
            Symbol = symbol;
        }

        public ArcGIS.Core.Geometry.Geometry Geometry { get; }

        public CIMSymbolReference Symbol { get; }

        public void Dispose()
        {
            _view.RemoveOverlay(this);
        }
    }
}
