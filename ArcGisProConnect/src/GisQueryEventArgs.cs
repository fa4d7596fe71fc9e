using System;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Class GisQueryEventArgs.
    /// </summary>
    /// <seealso cref="System.EventArgs"/>
    public class GisQueryEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the poly.
        /// </summary>
        /// <value>The poly.</value>
        public string Poly { get; set; }
    }
}
