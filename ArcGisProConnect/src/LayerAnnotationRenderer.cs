/*
 * Draws the map's feature layers as overlays in the image viewer. RenderLayerAnnotationsAsync
 * picks the layers (every feature layer, or only layers with selected features when
 * RenderSelectionOnly is set). It searches each visible one for features intersecting
 * SearchGeometry and turns each shape's vertices into a flat Y, X list through SpatialConverter.
 * Polylines and polygons are split into one list per part, and each layer's lists go to the viewer
 * with a style read from its simple renderer, before all overlays are rendered at once. Map,
 * SearchGeometry and PointCountLimit are read only during that call, so they must be set before
 * it.
 */
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
  internal class LayerAnnotationRenderer
  {
    #region Member Variables

    /// <summary>
    /// Receives one overlay for each layer that yields features, then the final render call.
    /// </summary>
    private IPictViewer _imageViewer;
    /// <summary>
    /// Converts each vertex to latitude and longitude; one instance serves every call.
    /// </summary>
    private SpatialConverter _spatialConverter;

    #endregion

    #region Constructor

    public LayerAnnotationRenderer(IPictViewer imageViewer)
    {
      _imageViewer = imageViewer;
      _spatialConverter = new SpatialConverter();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Read inside RenderLayerAnnotationsAsync; if it is left null, the first use of it throws a
    /// NullReferenceException.
    /// </summary>
    public Map Map { get; set; }
    public Geometry SearchGeometry { get; set; }
    public bool UseFillColor { get; set; }
    public bool RenderSelectionOnly { get; set; }
    /// <summary>
    /// Counts vertices: a feature is kept only while its list holds at most twice this many
    /// numbers. At the default of 0, every feature with a vertex is dropped.
    /// </summary>
    public int PointCountLimit { get; set; }

    #endregion

    #region Public Methods

    public async Task RenderLayerAnnotationsAsync()
    {
      List<FeatureLayer> layers = new List<FeatureLayer>();
      List<(MapMember Layer, long Id)> selectedIdList = new List<(MapMember Layer, long Id)>();

      //
      // Create a list of objectIds that will be filtered (used if RenderSelectionOnly = true)
      //
      if (RenderSelectionOnly)
      {
        Dictionary<MapMember, List<long>> selectedFeatures = new Dictionary<MapMember, List<long>>();

        // The map selection is read on the worker thread that QueuedTask provides, as ArcGIS Pro
        // requires for map calls of this kind.
        await QueuedTask.Run(() =>
        {
          selectedFeatures = Map.GetSelection();
        });

        foreach (var item in selectedFeatures)
        {
          // Only feature layers are searched later; selected IDs of other map members are still
          // recorded but never matched.
          if (item.Key is FeatureLayer featureLayer)
          {
            layers.Add(featureLayer);
          }

          foreach (long selectedId in item.Value)
          {
            // Object IDs are kept with their layer, since the same ID can stand in several layers.
            selectedIdList.Add((item.Key, selectedId));
          }
        }
      }
      else
      {
        // Flattening reaches feature layers nested in group layers; the selection is not consulted
        // in this branch.
        layers = Map.GetLayersAsFlattenedList().OfType<FeatureLayer>().ToList();
      }

      //
      // For each layer in Map
      //
      foreach (FeatureLayer layer in layers)
      {
        // Hidden layers get no overlay, even when they hold selected features.
        if (layer.IsVisible)
        {
          ArrayList features = new ArrayList();
          // Default style, kept when no feature is found or the symbol is not a multilayer symbol.
          SymbolStyle style = new SymbolStyle(UseFillColor);

          await QueuedTask.Run(async () =>
          {
            // Layers drawn by any other kind of renderer stop here with no features, so they
            // produce no overlay.
            if (!(layer.GetRenderer() is CIMSimpleRenderer renderer))
            {
              return;
            }

            // Set from the most recently read feature's geometry, and copied into the style only
            // at the end.
            string layerType = "";

            SpatialQueryFilter spatialQueryFilter = new SpatialQueryFilter
            {
              FilterGeometry = SearchGeometry,
              SpatialRelationship = SpatialRelationship.Intersects
            };

            using (RowCursor cursor = layer.Search(spatialQueryFilter))
            {
              while (cursor.MoveNext())
              {
                using (Feature feature = cursor.Current as Feature)
                {
                  //
                  // If should only use selected, then skip this non-selected feature
                  //
                  if (RenderSelectionOnly)
                  {
                    long currentOID = feature.GetObjectID();

                    // Tuple equality matches both the layer reference and the ID; Contains scans
                    // the whole list for each feature.
                    if (!selectedIdList.Contains((layer, currentOID)))
                    {
                      continue;
                    }
                  }

                  Geometry geometry = feature.GetShape();
                  ArrayList assembledFeature = null;

                  // Other geometry kinds leave assembledFeature null, so the feature is skipped.
                  if (geometry is MapPoint)
                  {
                    assembledFeature = await ExtractFeatureGeometryAsync(geometry as MapPoint);
                    layerType = "points";
                  }
                  else if (geometry is Multipoint)
                  {
                    assembledFeature = await ExtractFeatureGeometryAsync(geometry as Multipoint);
                    layerType = "points";
                  }
                  else if (geometry is Polyline)
                  {
                    assembledFeature = await ExtractFeatureGeometryAsync(geometry as Polyline);
                    layerType = "polylines";
                  }
                  else if (geometry is Polygon)
                  {
                    assembledFeature = await ExtractFeatureGeometryAsync(geometry as Polygon);
                    layerType = "polygons";
                  }

                  //
                  // If the point count is too high it can cause problems with the overlay list
                  //
                  if (assembledFeature != null)
                  {
                    // Each vertex adds two numbers, so a limit of 500 keeps features with at most
                    // 500 vertices, that is 1000 entries.
                    if (assembledFeature.Count <= 2 * PointCountLimit)
                    {
                      // AddRange flattens the returned parts into features, so each part becomes
                      // its own entry holding Y, X numbers.
                      features.AddRange(SplitIntoParts(assembledFeature, geometry as Multipart));
                    }
                  }
                }
              }
            }

            //
            // Get overlay style
            //
            if ((features.Count > 0) && (renderer.Symbol.Symbol is CIMMultiLayerSymbol))
            {
              // Read only when something will be drawn; the renderer's one symbol decides colours
              // and weight for the whole layer.
              style = ExtractStyleFromSymbol(renderer.Symbol.Symbol as CIMMultiLayerSymbol, UseFillColor);
              style.LayerType = layerType;
            }
          });

          if (features.Count > 0)
          {
            // One overlay per layer carries all parts of all its features in a single style.
            _imageViewer.CreateMyOverlay(features, style.LineColor, style.LineWeight, style.LineOpacity, style.FillColor, style.FillOpacity, false, "true", style.LayerType);
          }
        }
      }

      //
      // Render all overlays
      //
      _imageViewer.RenderAllOverlays();
    }

    #endregion

    #region Private Methods

    private async Task<ArrayList> ExtractFeatureGeometryAsync(MapPoint point)
    {
      MapPoint latLongPoint = await _spatialConverter.MapPointToLatLongAsync(point);

      // Latitude comes first, then longitude, the same order used for every other shape.
      return new ArrayList() { latLongPoint.Y, latLongPoint.X };
    }

    private async Task<ArrayList> ExtractFeatureGeometryAsync(Multipoint shape)
    {
      return await MapPointCollectionToLatLongAsync(shape.Points);
    }

    private async Task<ArrayList> ExtractFeatureGeometryAsync(Polyline line)
    {
      return await MapPointCollectionToLatLongAsync(line.Points);
    }

    private async Task<ArrayList> ExtractFeatureGeometryAsync(Polygon polygon)
    {
      return await MapPointCollectionToLatLongAsync(polygon.Points);
    }

    /// <summary>
    /// One Y, X list a part (path or ring) of a polyline or polygon, so that no line joins one part
    /// to the next; a point or multipoint stays one list. A part of n segments has n + 1 points.
    /// </summary>
    private ArrayList SplitIntoParts(ArrayList latLongs, Multipart multipart)
    {
      if (multipart == null)
      {
        // The whole list is wrapped, so callers receive a list of part lists from both branches.
        return new ArrayList() { latLongs };
      }

      ArrayList parts = new ArrayList();
      int start = 0;
      foreach (var part in multipart.Parts)
      {
        // Example: a closed square ring of 4 segments has 5 points, so 10 numbers are taken and
        // the next part starts 10 entries further on.
        int count = 2 * (part.Count + 1);
        parts.Add(new ArrayList(latLongs.GetRange(start, count)));
        start += count;
      }

      return parts;
    }

    private SymbolStyle ExtractStyleFromSymbol(CIMMultiLayerSymbol symbol, bool useFillColor)
    {
      var athenaStyle = new SymbolStyle(useFillColor);

      // Symbol layers are read in order and each match overwrites earlier values, so the last
      // fill, stroke or marker layer wins.
      foreach (var symbolLayer in symbol.SymbolLayers)
      {
        if (symbolLayer is CIMSolidFill)
        {
          CIMSolidFill cimSolidFill = (CIMSolidFill)symbolLayer;

          athenaStyle.FillColor = CIMColorToHtmlColor(cimSolidFill.Color);
        }
        else if (symbolLayer is CIMSolidStroke)
        {
          CIMSolidStroke cimSolidStroke = (CIMSolidStroke)symbolLayer;

          athenaStyle.LineColor = CIMColorToHtmlColor(cimSolidStroke.Color);
          // Math.Round rounds halves to even: a width of 2.5 gives "2" and 3.5 gives "4".
          athenaStyle.LineWeight = System.Math.Round(cimSolidStroke.Width).ToString();
        }
        else if (symbolLayer is CIMVectorMarker)
        {
          CIMVectorMarker cimVectorMarker = (CIMVectorMarker)symbolLayer;

          // Half the marker size, without rounding: a size of 8 gives "4".
          athenaStyle.LineWeight = (cimVectorMarker.Size / 2).ToString();
          // Marker fill and line both take the symbol's overall colour rather than the marker's
          // own.
          athenaStyle.FillColor = CIMColorToHtmlColor(symbol.GetColor());

          athenaStyle.LineColor = CIMColorToHtmlColor(symbol.GetColor());
        }
      }

      return athenaStyle;
    }

    private async Task<ArrayList> MapPointCollectionToLatLongAsync(ReadOnlyPointCollection points)
    {
      ArrayList latLongPoints = new ArrayList();

      foreach (var point in points)
      {
        // Points are converted one at a time, each awaited before the next starts.
        var latLongPoint = await _spatialConverter.MapPointToLatLongAsync(point);

        latLongPoints.Add(latLongPoint.Y);
        latLongPoints.Add(latLongPoint.X);
      }

      return latLongPoints;
    }

    private string CIMColorToHtmlColor(CIMColor color)
    {
      // A colour of another model (HSV, CMYK and so on) is converted to RGB first. Example: R=255,
      // G=128, B=0 gives "#FF8000".
      var RGBColor = (CIMRGBColor)ColorFactory.Instance.ConvertToRGB(color);
      // The casts drop any fraction, so 127.9 becomes 127; X2 pads each channel to two hex digits,
      // so 10 gives "0A".
      int red = (int)RGBColor.R;
      int green = (int)RGBColor.G;
      int blue = (int)RGBColor.B;

      return $"#{red.ToString("X2")}{green.ToString("X2")}{blue.ToString("X2")}";
    }

    #endregion
  }
}
