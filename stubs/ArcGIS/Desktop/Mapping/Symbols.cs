// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Mapping): factories and extension methods that build and read CIM symbols.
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
    /// Named colours.
    /// </summary>
    public sealed class ColorFactory
    {
        private ColorFactory()
        {
        }

        public static ColorFactory Instance { get; } = new ColorFactory();

        public CIMColor RedRGB => new CIMRGBColor { R = 255, G = 0, B = 0 };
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
