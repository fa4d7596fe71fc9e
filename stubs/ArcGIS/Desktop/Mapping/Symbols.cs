// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Mapping): factories and extension methods that build and read CIM symbols.
using System;
using System.IO;
using System.Linq;
using ArcGIS.Core.CIM;

namespace ArcGIS.Desktop.Mapping
{
    /// <summary>
    /// Line styles for ConstructLineSymbol.
    /// </summary>
    public enum SimpleLineStyle
    {
        Solid
    }

    /// <summary>
    /// Builds symbols.
    /// </summary>
    public sealed class SymbolFactory
    {
        private SymbolFactory()
        {
        }

        public static SymbolFactory Instance { get; } = new SymbolFactory();

        public CIMPointSymbol ConstructPointSymbol(CIMMarker marker)
        {
            var symbol = new CIMPointSymbol();
            symbol.SymbolLayers.Add(marker);
            return symbol;
        }

        /// <summary>A picture marker showing the image file; throws when the file does not exist.</summary>
        public CIMMarker ConstructMarkerFromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Marker image not found.", path);
            }

            return new CIMPictureMarker { URL = path };
        }

        public CIMLineSymbol ConstructLineSymbol(CIMColor color, double width, SimpleLineStyle lineStyle)
        {
            var symbol = new CIMLineSymbol();
            symbol.SymbolLayers.Add(new CIMSolidStroke { Color = color, Width = width });
            return symbol;
        }
    }

    /// <summary>
    /// Named colours, and conversion between colour models.
    /// </summary>
    public sealed class ColorFactory
    {
        private ColorFactory()
        {
        }

        public static ColorFactory Instance { get; } = new ColorFactory();

        public CIMColor RedRGB => new CIMRGBColor { R = 255, G = 0, B = 0 };

        /// <summary>The colour in the RGB model: an RGB colour as it is, an HSV colour converted.</summary>
        public CIMColor ConvertToRGB(CIMColor color)
        {
            if (!(color is CIMHSVColor hsv))
            {
                return (CIMRGBColor) color;
            }

            double value = hsv.V / 100.0 * 255.0;
            double chroma = value * hsv.S / 100.0;
            double sector = (hsv.H % 360.0 + 360.0) % 360.0 / 60.0;
            double second = chroma * (1 - Math.Abs(sector % 2 - 1));
            double low = value - chroma;
            double[] rgb = sector < 1 ? new[] { chroma, second, 0 } : sector < 2 ? new[] { second, chroma, 0 }
                : sector < 3 ? new[] { 0, chroma, second } : sector < 4 ? new[] { 0, second, chroma }
                : sector < 5 ? new[] { second, 0, chroma } : new[] { chroma, 0, second };
            return new CIMRGBColor { R = Math.Round(rgb[0] + low), G = Math.Round(rgb[1] + low), B = Math.Round(rgb[2] + low) };
        }
    }

    /// <summary>
    /// Extension methods on CIM symbols.
    /// </summary>
    public static class SymbolExtensionMethods
    {
        public static CIMSymbolReference MakeSymbolReference(this CIMSymbol symbol)
        {
            return new CIMSymbolReference { Symbol = symbol };
        }

        /// <summary>Turns the point symbol by the angle in degrees.</summary>
        public static void SetAngle(this CIMPointSymbol symbol, double angle)
        {
            symbol.Angle = angle;
        }

        /// <summary>
        /// The colour of the first symbol layer that has one (fill, stroke or vector marker), or null.
        /// </summary>
        public static CIMColor GetColor(this CIMSymbol symbol)
        {
            var layers = (symbol as CIMMultiLayerSymbol)?.SymbolLayers ?? Enumerable.Empty<CIMSymbolLayer>();
            return layers.Select(layer => layer is CIMSolidFill fill ? fill.Color
                    : layer is CIMSolidStroke stroke ? stroke.Color
                    : (layer as CIMVectorMarker)?.Color)
                .FirstOrDefault(color => color != null);
        }
    }
}
