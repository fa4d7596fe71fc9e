// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Framework.Threading.Tasks, .Framework.Events, .Framework.Dialogs).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ArcGIS.Desktop.Framework.Threading.Tasks
{
    /// <summary>
    /// Runs work off the UI thread, one item at a time in the order queued, where ArcGIS Pro
    /// wants map and geometry calls made.
    /// </summary>
    public static class QueuedTask
    {
        private static readonly TaskFactory Queue =
            new TaskFactory(new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler);

        private static int _pending;
        private static long _started;

        /// <summary>Stand-in only: work items started and not yet finished.</summary>
        public static int Pending => Volatile.Read(ref _pending);

        /// <summary>Stand-in only: work items started so far.</summary>
        public static long Started => Interlocked.Read(ref _started);

        public static Task Run(Action action) => Track(Queue.StartNew(action));

        public static Task<T> Run<T>(Func<T> function) => Track(Queue.StartNew(function));

        public static Task Run(Func<Task> function) => Track(Queue.StartNew(function).Unwrap());

        public static Task<T> Run<T>(Func<Task<T>> function) => Track(Queue.StartNew(function).Unwrap());

        private static TTask Track<TTask>(TTask task) where TTask : Task
        {
            Interlocked.Increment(ref _started);
            Interlocked.Increment(ref _pending);
            task.ContinueWith(_ => Interlocked.Decrement(ref _pending), TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }
    }
}

namespace ArcGIS.Desktop.Framework.Events
{
    /// <summary>
    /// Payload of a change of the active tool; present because the add-in imports this namespace.
    /// </summary>
    public sealed class ActiveToolChangedEventArgs : EventArgs
    {
    }
}

namespace ArcGIS.Desktop.Framework.Dialogs
{
    /// <summary>
    /// ArcGIS Pro's message box; present because the add-in imports this namespace (it shows its
    /// messages with Windows Forms).
    /// </summary>
    public static class MessageBox
    {
    }
}
