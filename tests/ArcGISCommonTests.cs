/*
 * Checks how the add-in reads the viewer's answers: a comma-separated coordinate string becomes
 * projected map points under a culture whose decimal sign is a comma, and the page's orientation
 * letters become marker angles.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Mapping;
using ArcGis_Pro_Connect;
using ArcGis_Pro_Connect.Proxies;
using ArcGISCommon;
using Xunit;

namespace ArcGisProConnect.Tests
{
    /// <summary>
    /// The viewer's answers as the add-in reads them: polygons and orientation.
    /// </summary>
    public class ArcGISCommonTests
    {
        [Fact]
        public async Task CsvPairsAreLatitudeThenLongitudeInTheInvariantCulture()
        {
            MapView.Active = MapView.Active ?? new MapView(new Map("Map"));
            var culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal sign, so a culture-dependent parse
            // would misread "51.5"; passing here shows the parser is culture-independent.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Five numbers give two points, latitude first: (51.5, -0.12) and (48.85, 2.35);
                // the unpaired 7 makes no point, and the space after a comma is accepted.
                var points = await new LatLongCsvParser(new SpatialConverter()).CsvToPointsAsync("51.5,-0.12, 48.85,2.35,7", null);

                Assert.Equal(2, points.Count);
                // Points come back in Web Mercator (wkid 3857, asserted below), so the second is
                // projected to WGS84; X 2.35 and Y 48.85 confirm the latitude-then-longitude
                // order.
                var second = (MapPoint) GeometryEngine.Instance.Project(points[1].GetProxyTarget(), SpatialReferences.WGS84);
                Assert.Equal(2.35, second.X, 6);
                Assert.Equal(48.85, second.Y, 6);
                Assert.Equal(3857, points[0].GetProxyTarget().SpatialReference.Wkid);
            }
            finally
            {
                // Restores the culture so that later tests on this thread are not affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PageOrientationBecomesTheMarkerAngle()
        {
            // Angles run counterclockwise from east (E 0, N 90, W 180, S 270); the lowercase "e"
            // shows that letter case is ignored.
            Assert.Equal(90.0, ImageOrientationUtils.StringOrientationToImageOrientation("N").ToAngleInDegrees());
            Assert.Equal(0.0, ImageOrientationUtils.StringOrientationToImageOrientation("e").ToAngleInDegrees());
            Assert.Equal(270.0, ImageOrientationUtils.StringOrientationToImageOrientation("S").ToAngleInDegrees());
            Assert.Equal(180.0, ImageOrientationUtils.StringOrientationToImageOrientation("W").ToAngleInDegrees());
            Assert.Equal(ImageOrientation.NotSet, ImageOrientationUtils.StringOrientationToImageOrientation(null));
            Assert.Equal(ImageOrientation.NotSet, ImageOrientationUtils.StringOrientationToImageOrientation("X"));
            Assert.Equal(ImageOrientation.Clockwise, ImageOrientation.East);
        }
    }
}
