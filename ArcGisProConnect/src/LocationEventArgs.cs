/*
 * Event data carrying one 2-D coordinate, set by the constructor and replaceable later through the
 * public setter.
 */
using System;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Location Event
    /// </summary>
    public class LocationEventArgs: EventArgs
    {
        public LocationEventArgs(Coord2D<double> location)
        {
            Coordinates = location;
        }
   
        public Coord2D<double> Coordinates { get; set; } 
        

    }
}
