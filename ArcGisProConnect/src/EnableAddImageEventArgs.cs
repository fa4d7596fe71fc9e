using System;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Class EnableAddImageEventArgs.
    /// </summary>
    /// <seealso cref="System.EventArgs"/>
    public class EnableAddImageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnableAddImageEventArgs"/> class.
        /// </summary>
        /// <param name="enableAddImage">The enable add image.</param>
        public EnableAddImageEventArgs(string enableAddImage)
        {
            // Kept as the string passed in, with no parsing; null is accepted.
            EnableAddImage = enableAddImage;
        }

        /// <summary>
        /// Gets or sets the enable add image.
        /// </summary>
        /// <value>The enable add image.</value>
        public string EnableAddImage { get; set; }
    }
}
