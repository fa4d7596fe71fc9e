/*
 * Keeps the position, angle, symbol and visibility of one point marker, and redraws it as a
 * graphic overlay on the active map view. Each async setter stores its value and then rebuilds the
 * overlay on the QueuedTask thread. The rebuild disposes any existing overlay and adds a new one
 * only when the marker is visible and both the location and the symbol proxies have targets. The
 * synchronous SetAngle and the SymbolReference setter only change the symbol, so the change shows
 * on the next rebuild.
 */
using System;
using System.Threading.Tasks;
using ArcGIS.Core.CIM;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Events;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGISCommon;
using ArcGis_Pro_Connect.Proxies;

namespace ArcGis_Pro_Connect
{
    class PointAnnotation : IPointAnnotation
    {
        /// <summary>
        /// Handle returned by AddOverlay; disposing it takes the graphic off the map, and null
        /// means nothing is currently drawn.
        /// </summary>
        private IDisposable _overlay;
        private IMapPoint _location;
        private double _angle;
        private ICIMSymbolReference _symbolReference;

        public bool IsVisible { get; private set; }

        public ICIMSymbolReference SymbolReference
        {
            get { return _symbolReference; }
            set
            {
                _symbolReference = value;
                // Re-applies the stored angle so a newly assigned symbol keeps the current
                // rotation; this does not redraw.
                SetAngle(this._angle);
            }
        }

        public async Task SetGeometryAsync(IMapPoint mapPoint)
        {
            _location = mapPoint;
            await UpdateOverlayAsync();
        }

        public async Task SetAngleAsync(double angle)
        {
            SetAngle(angle);
            await UpdateOverlayAsync();
        }

        public void SetAngle(double angle)
        {
            _angle = angle;
            // Rotates the proxied point symbol in place; without a symbol or proxy target only
            // _angle is kept, and it is applied when a symbol is assigned.
            if (SymbolReference != null && SymbolReference.IsProxyWithTarget())
            {
                var pointSymbol = (CIMPointSymbol)SymbolReference.GetProxyTarget().Symbol;
                if (pointSymbol == null) return;
                pointSymbol.SetAngle(_angle);
            }
        }

        public async Task ShowAsync()
        {
            IsVisible = true;
            await UpdateOverlayAsync();
        }

        public async Task HideAsync()
        {
            IsVisible = false;
            await UpdateOverlayAsync();
        }

        private async Task UpdateOverlayAsync()
        {
            await QueuedTask.Run(() =>
            {
                // The old overlay is always removed first, so hiding, or a missing location or
                // symbol, leaves nothing drawn instead of a stale graphic.
                RemoveOverlay();
                if (IsVisible && _location != null && _location.IsProxyWithTarget() && SymbolReference != null && SymbolReference.IsProxyWithTarget())
                {
                    // A fresh point is built from the location's X and Y tagged as WGS84, so the
                    // stored location is read as longitude and latitude.
                    var point = new MapPointBuilder(_location.X, _location.Y, SpatialReferences.WGS84)
                        .ToGeometry();
                    _overlay = MapView.Active.AddOverlay(point, SymbolReference.GetProxyTarget());
                }
            });
        }

        private void RemoveOverlay()
        {
            if (_overlay != null)
            {
                _overlay.Dispose();
                _overlay = null;
            }
        }
    }
}
