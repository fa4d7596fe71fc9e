// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Mapping.Events): selection and camera events.
using System;
using ArcGIS.Core.Events;
using ArcGIS.Desktop.Framework;

namespace ArcGIS.Desktop.Mapping.Events
{
    /// <summary>
    /// Payload of MapSelectionChangedEvent.
    /// </summary>
    public sealed class MapSelectionChangedEventArgs : EventArgs
    {
        internal MapSelectionChangedEventArgs(Map map)
        {
            Map = map;
        }

        public Map Map { get; }
    }

    /// <summary>
    /// Raised when a map's selection changed.
    /// </summary>
    public sealed class MapSelectionChangedEvent : CompositePresentationEvent<MapSelectionChangedEventArgs>
    {
        public static SubscriptionToken Subscribe(Action<MapSelectionChangedEventArgs> action, bool keepSubscriberAlive = false)
        {
            return FrameworkApplication.EventAggregator.GetEvent<MapSelectionChangedEvent>().Register(action, keepSubscriberAlive);
        }
    }

    /// <summary>
    /// Payload of MapViewCameraChangedEvent.
    /// </summary>
    public sealed class MapViewCameraChangedEventArgs : EventArgs
    {
        internal MapViewCameraChangedEventArgs(Camera currentCamera)
        {
            CurrentCamera = currentCamera;
        }

        public Camera CurrentCamera { get; }
    }

    /// <summary>
    /// Raised when a map view's camera moved.
    /// </summary>
    public sealed class MapViewCameraChangedEvent : CompositePresentationEvent<MapViewCameraChangedEventArgs>
    {
        public static SubscriptionToken Subscribe(Action<MapViewCameraChangedEventArgs> action, bool keepSubscriberAlive = false)
        {
            return FrameworkApplication.EventAggregator.GetEvent<MapViewCameraChangedEvent>().Register(action, keepSubscriberAlive);
        }
    }
}
