/*
 * Keeps the map view and the imagery centred on the same place, in either direction.
 * SyncImageToMapAsync converts the map centre to pixels and moves the imagery through the module
 * when the centre has moved far enough. SyncMapToImageAsync pans the active map view to the image
 * centre. Both methods share the SyncInProgress flag, so a call made while either sync is running
 * returns without doing anything. Errors are logged and not rethrown, and the flag is cleared
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Mapping;

namespace ArcGis_Pro_Connect
{
  public class MapSynchronizer : IMapSynchronizer
  {
    private IJallenexModule module = JallenexModule.Current;
    private SpatialConverter converter;

    internal SpatialConverter Converter
    {
      get
      {
        // The converter is created on first use unless one has already been assigned through the
        // setter.
        if (converter == null)
        {
          converter = new SpatialConverter();
        }
        return converter;
      }
      set
      {
        converter = value;
      }
    }

    internal MapPoint PreviousMapCenter { get; set; }
    internal bool SyncInProgress { get; set; }

    public async Task SyncImageToMapAsync(MapPoint mapCenterPoint)
    {
      if (SyncInProgress)
      {
        return;
      }

      SyncInProgress = true;

      try
      {
        // Starting at Int32.MaxValue means the first call, with no stored centre, always passes
        // the 25-pixel test below and moves the imagery.
        int pixelDiff = Int32.MaxValue;
        if (PreviousMapCenter != null)
        {
          var previousCenterPixel = await Converter.MapPointToPixelAsync(PreviousMapCenter);
          var newCenterPixel = await Converter.MapPointToPixelAsync(mapCenterPoint);
          // The distance is the larger of the x and y offsets, so a move of 10 pixels across and
          // 30 down gives 30, which triggers a sync.
          pixelDiff = Math.Max(Math.Abs(previousCenterPixel.X - newCenterPixel.X), Math.Abs(previousCenterPixel.Y - newCenterPixel.Y));
        }
        // Moves of 25 pixels or fewer leave the imagery where it is. The baseline is the centre the
        // imagery was last moved to, so small moves add up.
        if (pixelDiff > 25)
        {
          PreviousMapCenter = mapCenterPoint;
          var latLngCenter = await Converter.MapPointToLatLongAsync(mapCenterPoint);
          module.GoToLocation(latLngCenter);
        }
      }
      catch (Exception e)
      {
        LoggingConfiguration.GetLogger().Error("Error panning image.", e);
      }

      // The flag is cleared after the catch, so a logged failure does not block later syncs.
      SyncInProgress = false;
    }

    public async Task SyncMapToImageAsync(MapPoint imageCenterPoint)
    {
      if (SyncInProgress)
      {
        return;
      }

      SyncInProgress = true;

      try
      {
        await MapView.Active.PanToAsync(imageCenterPoint);
      }
      catch (Exception e)
      {
        LoggingConfiguration.GetLogger().Error("Error panning map.", e);
      }

      SyncInProgress = false;
    }
  }
}
