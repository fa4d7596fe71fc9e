/*
 * Keeps three map annotations for an image footprint: a location point plus view and image
 * polylines. Their display is controlled by one overall visibility flag and a per-annotation
 * enabled flag, and an annotation appears only when both are true. The geometry setters only pass
 * data to each annotation. ShowAsync shows the enabled ones, HideAsync hides all three, and the
 * Set...EnabledAsync methods apply a flag change at once. The location marker symbol is built on
 * the first show from an embedded image.
 */
using System.Threading.Tasks;

using ArcGIS.Core.CIM;
using ArcGIS.Desktop.Mapping;

using ArcGISCommon;

using ArcGis_Pro_Connect.Proxies;

using Bitmap = System.Drawing.Bitmap;
using MessageBox = System.Windows.Forms.MessageBox;
using Path = System.IO.Path;

namespace ArcGis_Pro_Connect
{
    public class FootprintAnnotation : IFootprintAnnotation
    {
        /// <summary>
        /// The enabled flags start false, so nothing is drawn until the matching Set...EnabledAsync
        /// call turns it on.
        /// </summary>
        private bool _locationAnnotationEnabled;
        private PointAnnotation _locationAnnotation;

        private bool _viewAnnotationEnabled;
        private PolylineAnnotation _viewAnnotation;

        private bool _imageAnnotationEnabled;
        private PolylineAnnotation _imageAnnotation;

        public bool IsVisible { get; private set; }

        public FootprintAnnotation()
        {
            _viewAnnotation = new PolylineAnnotation();
            _imageAnnotation = new PolylineAnnotation();
            _locationAnnotation = new PointAnnotation();
        }

        #region IFootprintAnnotation members

        public async Task SetViewPolygonAsync(ArcGISCommon.IPolyline polygon)
        {
            await _viewAnnotation.SetGeometryAsync(polygon);
        }

        public async Task SetImagePolygonAsync(ArcGISCommon.IPolyline polygon)
        {
            await _imageAnnotation.SetGeometryAsync(polygon);
        }

        public async Task SetLocationAsync(ArcGISCommon.IMapPoint mapPoint)
        {
            await _locationAnnotation.SetGeometryAsync(mapPoint);
        }

        public async Task SetImageOrientationAsync(ImageOrientation orientation)
        {
            // The orientation is turned into an angle in degrees, which the location marker uses
            // as its rotation.
            var angle = orientation.ToAngleInDegrees();
            await _locationAnnotation.SetAngleAsync(angle);
        }

        public async Task ShowAsync()
        {
            if (!IsVisible)
            {
                // The flag is set before any await, so a second ShowAsync that starts while this
                // one is still awaiting returns at once instead of showing everything twice.
                IsVisible = true;

                // The symbol has to exist before the location annotation is shown, which is why
                // this runs first.
                await InitializeLocationAnnotationAsync();

                if (_locationAnnotationEnabled)
                {
                    await _locationAnnotation.ShowAsync();
                }
                if (_viewAnnotationEnabled)
                {
                    await _viewAnnotation.ShowAsync();
                }
                if (_imageAnnotationEnabled)
                {
                    await _imageAnnotation.ShowAsync();
                }
            }
        }

        public async Task HideAsync()
        {
            if (IsVisible)
            {
                IsVisible = false;

                // All three are hidden whatever their enabled flags say.
                await _locationAnnotation.HideAsync();
                await _viewAnnotation.HideAsync();
                await _imageAnnotation.HideAsync();
            }
        }

        private async Task InitializeLocationAnnotationAsync()
        {
            // The symbol and the initial East angle are set only while the current reference fails
            // IsProxyWithTarget, so later shows reuse the first symbol and keep any angle set
            // since then.
            if (!_locationAnnotation.SymbolReference.IsProxyWithTarget())
            {
                _locationAnnotation.SymbolReference = CreateLocationSymbol();

                await _locationAnnotation.SetAngleAsync(ImageOrientation.East.ToAngleInDegrees());
            }
        }

        private ICIMSymbolReference CreateLocationSymbol()
        {
            var markerImage = LoadLocationMarkerImage();

            var symbol = SymbolFactory.Instance.ConstructPointSymbol(markerImage);

            return new CIMSymbolReferenceProxy(symbol.MakeSymbolReference());
        }

        private CIMMarker LoadLocationMarkerImage()
        {
            // The resource bitmap is written to a randomly named PNG in the temp folder because
            // the marker is built from a file path.
            var markerFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + ".png";
            using (var markerImage = Properties.Resources.location_marker_east)
            {
                markerImage.Save(markerFilePath);
            }

            return SymbolFactory.Instance.ConstructMarkerFromFile(markerFilePath);
        }

        public async Task SetLocationAnnotationEnabledAsync(bool enabled)
        {
            _locationAnnotationEnabled = enabled;
            
            // While the overall flag is false, enabling only records the flag and keeps the
            // annotation hidden; the next ShowAsync displays it.
            if (IsVisible && _locationAnnotationEnabled)
            {
                await _locationAnnotation.ShowAsync();
            }
            else
            {
                await _locationAnnotation.HideAsync();
            }
        }

        public async Task SetViewAnnotationEnabledAsync(bool enabled)
        {
            _viewAnnotationEnabled = enabled;

            if (IsVisible && _viewAnnotationEnabled)
            {
                await _viewAnnotation.ShowAsync();
            }
            else
            {
                await _viewAnnotation.HideAsync();
            }
        }

        public async Task SetImageAnnotationEnabledAsync(bool enabled)
        {
            _imageAnnotationEnabled = enabled;

            if (IsVisible && _imageAnnotationEnabled)
            {
                await _imageAnnotation.ShowAsync();
            }
            else
            {
                await _imageAnnotation.HideAsync();
            }
        }

        #endregion
    }
}
