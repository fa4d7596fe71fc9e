using System;

namespace ArcGISCommon
{
    /// <summary>
    /// The direction the viewer's image looks, as the page reports it: Normal looks north, and
    /// Clockwise, Mirror and CounterClockwise turn that by 90, 180 and 270 degrees.
    /// </summary>
    public enum ImageOrientation
    {
        NotSet,
        Normal,
        Clockwise,
        Mirror,
        CounterClockwise,
        East = Clockwise
    }

    public static class ImageOrientationUtils
    {
        /// <summary>
        /// Reads the page's GetImageOrient answer, the compass letter N, E, S or W; anything else,
        /// null included, is NotSet.
        /// </summary>
        public static ImageOrientation StringOrientationToImageOrientation(string orientation)
        {
            switch (orientation?.Trim().ToUpperInvariant())
            {
                case "N":
                    return ImageOrientation.Normal;
                case "E":
                    return ImageOrientation.Clockwise;
                case "S":
                    return ImageOrientation.Mirror;
                case "W":
                    return ImageOrientation.CounterClockwise;
                default:
                    return ImageOrientation.NotSet;
            }
        }

        /// <summary>
        /// The counterclockwise turn, in degrees, of a marker drawn pointing east so that it points
        /// the way the image looks; NotSet leaves it pointing east.
        /// </summary>
        public static double ToAngleInDegrees(this ImageOrientation orientation)
        {
            switch (orientation)
            {
                case ImageOrientation.Normal:
                    return 90.0;
                case ImageOrientation.Mirror:
                    return 270.0;
                case ImageOrientation.CounterClockwise:
                    return 180.0;
                default:
                    return 0.0;
            }
        }
    }
}
