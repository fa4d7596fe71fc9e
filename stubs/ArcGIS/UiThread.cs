// Stand-in for the ArcGIS Pro SDK: the UI thread that ArcGIS Pro delivers events and view loads on.
using System;
using System.Threading;

namespace ArcGIS
{
    /// <summary>
    /// The UI thread's synchronization context, captured when the add-in is loaded.
    /// </summary>
    internal static class UiThread
    {
        internal static SynchronizationContext Context { get; set; }

        /// <summary>
        /// Runs the action on the UI thread: at once when already there or when there is no UI
        /// thread, otherwise posted to it.
        /// </summary>
        internal static void Run(Action action)
        {
            var context = Context;
            if (context == null || SynchronizationContext.Current == context)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        /// <summary>
        /// Queues the action on the UI thread, to run after the current work; at once when there is
        /// no UI thread.
        /// </summary>
        internal static void Post(Action action)
        {
            var context = Context;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }
    }
}
