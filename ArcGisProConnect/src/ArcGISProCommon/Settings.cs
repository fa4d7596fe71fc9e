namespace ArcGISProCommon
{
    /// <summary>
    /// The add-in's user settings, kept by SettingsManager in the app data folder.
    /// </summary>
    public class Settings
    {
        #region Connection

        public string ChimpUrl { get; set; } = "https://viewer.example";

        public string NodeId { get; set; } = string.Empty;

        public string UpdatesUrl { get; set; } = "https://updates.example/update";

        public bool CheckUpdates { get; set; } = true;

        #endregion Connection

        #region Login

        /// <summary>
        /// The page's remember-me flag as text, "true" or "false".
        /// </summary>
        public string RememberMe { get; set; } = "false";

        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Encrypted with Crypto; null when not remembered.
        /// </summary>
        public string Password { get; set; }

        #endregion Login

        #region Overlays

        public bool OverlayAll { get; set; } = true;

        public bool OverlaySelected { get; set; }

        public bool OverlayNone { get; set; }

        /// <summary>
        /// Fills overlay polygons when true, outlines only when false.
        /// </summary>
        public bool OverlayOpacity { get; set; } = true;

        public int PointCountLimit { get; set; } = 500;

        #endregion Overlays

        #region Viewer

        /// <summary>
        /// 1 is feet, 0 meters.
        /// </summary>
        public short Units { get; set; } = 1;

        public bool DisplayCompass { get; set; } = true;

        public bool DisplayCountourLines { get; set; }

        public string MajorDistance { get; set; } = "10";

        public string MajorColor { get; set; } = "#FF0000";

        public string MinorDistance { get; set; } = "2";

        public string MinorColor { get; set; } = "#0000FF";

        public int ExtractType { get; set; }

        public bool RemoveExtractedOverlays { get; set; }

        public bool RemoveExtractedCompass { get; set; }

        public bool RemoveExtractedShotDate { get; set; }

        #endregion Viewer

        #region Map

        public bool DisplayLocation { get; set; } = true;

        public bool DisplayViewRegion { get; set; } = true;

        public bool DisplayFootprint { get; set; } = true;

        public bool ZoomToPolygon { get; set; }

        public bool RotateMap { get; set; }

        public bool SyncImageToMap { get; set; } = true;

        public bool SyncMapToImage { get; set; }

        #endregion Map
    }
}
