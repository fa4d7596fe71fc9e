/*
 * Shows one polyline as a red line overlay on the active map view. Changing the geometry or the
 * visibility rebuilds the overlay on the worker thread that QueuedTask provides, so at most one
 * overlay from this object is on the view at a time. The line is drawn only when the annotation is
 * visible and the proxy geometry has a target.
 */
using ArcGis_Pro_Connect.Proxies;
using ArcGISCommon;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using System;
using System.Threading.Tasks;

namespace ArcGis_Pro_Connect {
    public class PolylineAnnotation : IPolylineAnnotation
    {
        IPolyline _geometry;
        IDisposable _overlay;
        public bool IsVisible { get; private set; }

        public async Task SetGeometryAsync(IPolyline polyline)
        {
            _geometry = polyline;
            await UpdateOverlayAsync();
        }
        public async Task ShowAsync(){

            IsVisible = true;
            await UpdateOverlayAsync();
        }
        public async Task HideAsync(){

            IsVisible = false;
            await UpdateOverlayAsync();
        }
        private async Task UpdateOverlayAsync(){
            await QueuedTask.Run(() => {
                RemoveOverlay();
                if (IsVisible && _geometry != null && _geometry.IsProxyWithTarget()){
                    var symbol = ArcGIS.Desktop.Mapping.SymbolFactory.Instance.ConstructLineSymbol(ColorFactory.Instance.RedRGB, 1, SimpleLineStyle.Solid);
                    _overlay = MapView.Active.AddOverlay(_geometry.GetProxyTarget(), symbol.MakeSymbolReference());
                }
            });
        }
        private void RemoveOverlay()
        {
            if (_overlay != null)
            {
                // Disposing the handle from AddOverlay removes the graphic from the view; clearing
                // the field stops a second dispose.
                _overlay.Dispose();
                _overlay = null;
            }
        }
    }
}
