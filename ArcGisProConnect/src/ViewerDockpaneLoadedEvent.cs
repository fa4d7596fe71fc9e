/*
 * Same helpers as PageLoadCompletedEvent, but for a separate event. ViewerDockpaneView publishes
 * it from its Loaded handler after wiring the browser's scripting object. ViewerDockpaneViewModel
 * subscribes to it to capture the view.
 */
using ArcGIS.Core.Events;
using ArcGIS.Desktop.Framework;

namespace ArcGis_Pro_Connect
{
    public class ViewerDockpaneLoadedEvent : CompositePresentationEvent<IViewerDockpaneView> 
    {
        public static SubscriptionToken Subscribe(System.Action<IViewerDockpaneView> action, bool keepSubscriberAlive = false)
        {
            return FrameworkApplication.EventAggregator.GetEvent<ViewerDockpaneLoadedEvent>().Register(action, keepSubscriberAlive);
        }

        /// <summary>
        /// Removes by the delegate that was registered; the token overload removes by the value
        /// Subscribe returned.
        /// </summary>
        public static void Unsubscribe(System.Action<IViewerDockpaneView> action)
        {
            FrameworkApplication.EventAggregator.GetEvent<ViewerDockpaneLoadedEvent>().Unregister(action);
        }

        public static void Unsubscribe(SubscriptionToken token)
        {
            FrameworkApplication.EventAggregator.GetEvent<ViewerDockpaneLoadedEvent>().Unregister(token);
        }

        public static void Publish(IViewerDockpaneView viewerDockpaneView)
        {
            FrameworkApplication.EventAggregator.GetEvent<ViewerDockpaneLoadedEvent>().Broadcast(viewerDockpaneView);
        }
    }
}
