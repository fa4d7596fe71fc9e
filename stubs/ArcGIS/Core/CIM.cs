// Stand-in for the ArcGIS Pro SDK (ArcGIS.Core.CIM): the cartographic objects for colours, symbols and renderers.
using System.Collections.Generic;

namespace ArcGIS.Core.CIM
{
    #region Colours

    /// <summary>
    /// Base of the colours.
    /// </summary>
    public abstract class CIMColor
    {
    }

    /// <summary>
    /// An RGB colour, channels 0 to 255.
    /// </summary>
    public class CIMRGBColor : CIMColor
    {
        public double R { get; set; }

        public double G { get; set; }

        public double B { get; set; }
    }

    /// <summary>
    /// An HSV colour: hue 0 to 360 degrees, saturation and value 0 to 100.
    /// </summary>
    public class CIMHSVColor : CIMColor
    {
        public double H { get; set; }

        public double S { get; set; }

        public double V { get; set; }
    }

    #endregion

    #region Symbol layers

    /// <summary>
    /// Base of the layers a multi-layer symbol is drawn from.
    /// </summary>
    public abstract class CIMSymbolLayer
    {
    }

    /// <summary>
    /// Fills an area with one colour.
    /// </summary>
    public class CIMSolidFill : CIMSymbolLayer
    {
        public CIMColor Color { get; set; }
    }

    /// <summary>
    /// Draws a line of one colour and width (points).
    /// </summary>
    public class CIMSolidStroke : CIMSymbolLayer
    {
        public CIMColor Color { get; set; }

        public double Width { get; set; }
    }

    /// <summary>
    /// Base of the point markers; Size in points.
    /// </summary>
    public abstract class CIMMarker : CIMSymbolLayer
    {
        public double Size { get; set; }
    }

    /// <summary>
    /// A marker drawn as a vector shape of one colour.
    /// </summary>
    public class CIMVectorMarker : CIMMarker
    {
        public CIMColor Color { get; set; }
    }

    /// <summary>
    /// A marker drawn from a picture file.
    /// </summary>
    public class CIMPictureMarker : CIMMarker
    {
        /// <summary>Location of the picture.</summary>
        public string URL { get; set; }
    }

    #endregion

    #region Symbols and renderers

    /// <summary>
    /// Base of the symbols.
    /// </summary>
    public abstract class CIMSymbol
    {
    }

    /// <summary>
    /// A symbol drawn from an ordered list of layers.
    /// </summary>
    public abstract class CIMMultiLayerSymbol : CIMSymbol
    {
        public List<CIMSymbolLayer> SymbolLayers { get; set; } = new List<CIMSymbolLayer>();
    }

    /// <summary>
    /// Symbol for points; Angle in degrees.
    /// </summary>
    public class CIMPointSymbol : CIMMultiLayerSymbol
    {
        public double Angle { get; set; }
    }

    /// <summary>
    /// Symbol for lines.
    /// </summary>
    public class CIMLineSymbol : CIMMultiLayerSymbol
    {
    }

    /// <summary>
    /// Symbol for polygons.
    /// </summary>
    public class CIMPolygonSymbol : CIMMultiLayerSymbol
    {
    }

    /// <summary>
    /// A reference to a symbol, as layers and overlays hold it.
    /// </summary>
    public class CIMSymbolReference
    {
        public CIMSymbol Symbol { get; set; }
    }

    /// <summary>
    /// Base of the layer renderers.
    /// </summary>
    public abstract class CIMRenderer
    {
    }

    /// <summary>
    /// Draws every feature of a layer with one symbol.
    /// </summary>
    public class CIMSimpleRenderer : CIMRenderer
    {
        public CIMSymbolReference Symbol { get; set; }
    }

    #endregion
}
