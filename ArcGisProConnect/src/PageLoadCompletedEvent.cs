/*
 * Static helpers over ArcGIS Pro's event aggregator for a notification that carries the dockpane
 * view. ViewerDockpaneView publishes it each time its browser finishes loading a page. Every
 * helper resolves the same shared event through GetEvent.
 */
using ArcGIS.Core.Events;
using ArcGIS.Desktop.Framework;

namespace ArcGis_Pro_Connect
{
    public class PageLoadCompletedEvent : CompositePresentationEvent<IViewerDockpaneView> 
    {
        /// <summary>
        /// With keepSubscriberAlive left false, the aggregator does not keep the subscriber alive,
        /// so a collected subscriber silently stops receiving. The returned token allows removal
        /// later.
        /// </summary>
        public static SubscriptionToken Subscribe(System.Action<IViewerDockpaneView> action, bool keepSubscriberAlive = false)
        {
            return FrameworkApplication.EventAggregator.GetEvent<PageLoadCompletedEvent>().Register(action, keepSubscriberAlive);
        }

        public static void Unsubscribe(System.Action<IViewerDockpaneView> action)
        {
            FrameworkApplication.EventAggregator.GetEvent<PageLoadCompletedEvent>().Unregister(action);
        }

        public static void Unsubscribe(SubscriptionToken token)
        {
            FrameworkApplication.EventAggregator.GetEvent<PageLoadCompletedEvent>().Unregister(token);
        }

        public static void Publish(IViewerDockpaneView viewerDockpaneView)
        {
            FrameworkApplication.EventAggregator.GetEvent<PageLoadCompletedEvent>().Broadcast(viewerDockpaneView);
        }
    }
}
