using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;
using FileSystem = Microsoft.VisualBasic.FileSystem;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ArcGis_Pro_Connect
{
  /// <summary>
  /// Writes a pipe-delimited NAV link file for an image into a per-user cache folder and adds it to
  /// the active map as a raster layer.
  /// </summary>
  public class ImageExporter : IImageExporter
  {
    /// <summary>
    /// async void: callers cannot await this, and any exception inside the try is logged and goes
    /// no further, so a failed export shows as a progress bar that stops at 50 or 60.
    /// </summary>
    public async void ExportImage(string imageName, string imageUrl)
    {
      string displayableName = imageName;

      // Both .psi and .pmi names map to the same .pxi file, so the two variants share one link
      // file and one reference count.
      displayableName = displayableName.Replace(".psi", ".pxi");
      displayableName = displayableName.Replace(".pmi", ".pxi");

      JallenexModule module = JallenexModule.Current;

      string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      // The folder name comes from the first 8 characters of the image name plus "-WHS"; a name
      // shorter than 8 characters makes Substring throw before the try block.
      string imageFileDirectory = Path.Combine(appData, "CyviRel", "ArcGISPro", string.Format("{0}-WHS", imageName.Substring(0, 8)));
      string imageFilePath = Path.Combine(imageFileDirectory, displayableName);

      try
      {

        module.SetProgressBarValue(50);

        string refCount = "1";
        // The reference count is written or bumped before the layer is created, so a failed layer
        // creation must undo it, which the null branch below does.
        AddJallenexPXIImage(imageFileDirectory, imageFilePath, imageUrl, refCount);
        RasterLayer rasterLayer = await OpenRasterDataset(imageFileDirectory, displayableName);

        module.SetProgressBarValue(60);

        if (rasterLayer == null)
        {
          DeleteJallenexPXIImage(imageFileDirectory, imageFilePath, imageUrl);
        }
        else
        {
          module.SetProgressBarValue(100);
        }
      }
      catch (Exception e)
      {
        module.ProcessUnhandledException(e);
      }
    }


    /// <summary>
    /// Adds a Jallenex PXI image to ArcGIS project
    /// </summary>
    private void AddJallenexPXIImage(string imageFileDirectory, string imageFilePath, string imageUrl, string refCount)
    {
      // Folder cache does not exist, create it
      if (!Directory.Exists(imageFileDirectory))
      {
        // CreateDirectory also creates any missing parent folders under the application data path.
        Directory.CreateDirectory(imageFileDirectory);
      }

      // NAV file does not exist, create it
      if (!File.Exists(imageFilePath))
      {
        // File number 1 is a process-wide VB file handle, so this must not overlap another
        // FileOpen on number 1.
        FileSystem.FileOpen(1, imageFilePath, OpenMode.Output);
        // Line layout is NAV|url| | |count; the count is read back as field index 4.
        FileSystem.PrintLine(1, "NAV|" + imageUrl + "| | |" + refCount);
        FileSystem.FileClose(1);
      }
      else
      {
        string[] currentFields;
        uint iRefCount = 0;

        // Read current entry
        TextFieldParser fileParser = new TextFieldParser(imageFilePath);
        fileParser.TextFieldType = FieldType.Delimited;
        fileParser.Delimiters = new string[] { "|" };
        fileParser.HasFieldsEnclosedInQuotes = false;

        currentFields = null;

        // Only the last well-formed line is kept, so with several lines the count comes from the
        // final one.
        while (!fileParser.EndOfData)
        {
          try
          {
            currentFields = fileParser.ReadFields();
          }
          catch (MalformedLineException lineException)
          {
            System.Diagnostics.Debugger.Break();
          }
        }

        fileParser.Close();

        // Update reference count
        if (currentFields != null)
        {
          // Field 4 is parsed as unsigned; a missing, empty or negative value throws here.
          // Example: a stored count of 2 is written back as 3.
          iRefCount = System.Convert.ToUInt32(currentFields[4]) + 1;
        }

        // Delete old NAV file
        try
        {
          // The file is deleted and rewritten rather than edited in place; if the delete fails,
          // the message is shown and the rewrite overwrites the file anyway.
          File.Delete(imageFilePath);
        }
        catch (Exception e)
        {
          Interaction.MsgBox(e.Message, MsgBoxStyle.OkOnly);
        }

        // Create new nav file using updated reference count
        FileSystem.FileOpen(1, imageFilePath, OpenMode.Output);
        FileSystem.PrintLine(1, "NAV|" + imageUrl + "| | |" + iRefCount);
        FileSystem.FileClose(1);
      }
    }


    /// <summary>
    /// Deletes a Jallenex PXI image from ArcGIS project
    /// </summary>
    private void DeleteJallenexPXIImage(string imageFileDirectory, string imageFilePath, string imageUrl)
    {
      // Performs nothing if cache hierarchy does not exist
      if (!Directory.Exists(imageFileDirectory))
      {
        return;
      }

      // The directory is checked but the file is not; a missing file makes the parser constructor
      // throw.
      TextFieldParser fileParser = new TextFieldParser(imageFilePath);
      string[] currentFields = null;

      // Read current entry
      fileParser.TextFieldType = FieldType.Delimited;
      fileParser.Delimiters = new string[] { "|" };
      fileParser.HasFieldsEnclosedInQuotes = false;
      while (!fileParser.EndOfData)
      {
        try
        {
          currentFields = fileParser.ReadFields();
        }
        catch (MalformedLineException lineException)
        {
          System.Diagnostics.Debugger.Break();
        }
      }

      fileParser.Close();

      // Update reference count
      uint iRefCount = 0;
      if (currentFields != null)
      {
        iRefCount = System.Convert.ToUInt32(currentFields[4]);
      }

      // If last reference, delete the NAV file
      if (iRefCount == 1)
      {
        File.Delete(imageFilePath);
      }
      // Delete and recreate NAV file
      else
      {
        File.Delete(imageFilePath);
        // If no fields were read the count is 0, and decrementing an unsigned 0 wraps to
        // uint.MaxValue.
        iRefCount--;
        FileSystem.FileOpen(1, imageFilePath, OpenMode.Output);
        FileSystem.PrintLine(1, "NAV|" + imageUrl + "| | |" + iRefCount);
        FileSystem.FileClose(1);
      }
    }

    /// <summary>
    /// Adds image as rasterlayer
    /// </summary>
    private async Task<RasterLayer> OpenRasterDataset(string imageFileDirectory, string rasterImage)
    {
      // Layer creation must run on the ArcGIS Pro main CIM thread, which is why it goes through
      // QueuedTask.Run.
      return await QueuedTask.Run(() =>
      {
        try
        {
          Uri uri = new Uri("file:///" + Path.Combine(imageFileDirectory, rasterImage));
          // Returns null when there is no active map view or the created layer is not a raster,
          // and the caller treats null as failure.
          return LayerFactory.Instance.CreateLayer(uri, MapView.Active.Map) as RasterLayer;
        }
        catch (Exception e)
        {
          // Ignore
        }

        return null;
      });
    }
  }
}
