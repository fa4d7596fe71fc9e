/*
 * Holds default drawing settings for an overlay as text values: a black line of weight 1, fully
 * opaque, and a red fill.
 */
using ArcGISCommon;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Symbol style mirrors the Symbol class in ArcMap
    /// </summary>
    public class SymbolStyle
    {
        public string LineColor { get; set; }
        public string LineWeight { get; set; }
        public string LineOpacity { get; set; }
        public string FillColor { get; set; }
        public string FillOpacity { get; set; }
        public string LayerType { get; set; }

        public SymbolStyle(bool useFillColor)
        {
            LineColor = "#000000";
            LineWeight = "1";
            LineOpacity = "1.0";
            FillColor = "#ff0000";
            // With useFillColor the fill is 20% opaque; otherwise the fill is fully transparent
            // and only the outline shows.
            FillOpacity = useFillColor ? "0.2" : "0.0";
            // Null means no layer type has been chosen.
            LayerType = null;
        }
    }
}
