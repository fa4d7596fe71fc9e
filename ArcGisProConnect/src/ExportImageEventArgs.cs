using System;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Class ExportImageEventArgs.
    /// </summary>
    /// <seealso cref="System.EventArgs"/>
    public class ExportImageEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the name of the image.
        /// </summary>
        /// <value>The name of the image.</value>
        public string ImageName { get; set; }
        /// <summary>
        /// Gets or sets the image URL.
        /// </summary>
        /// <value>The image URL.</value>
        public string ImageUrl { get; set; }
    }
}
