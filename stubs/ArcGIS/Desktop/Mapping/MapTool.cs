// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Mapping): the base of map tools and their mouse events (uses WPF types, so it cannot load under Mono).
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ArcGIS.Desktop.Mapping
{
    /// <summary>
    /// Mouse event on a map view, in client pixels.
    /// </summary>
    public class MapViewMouseEventArgs : EventArgs
    {
        internal MapViewMouseEventArgs(System.Windows.Point clientPoint)
        {
            ClientPoint = clientPoint;
        }

        public System.Windows.Point ClientPoint { get; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Mouse button event on a map view.
    /// </summary>
    public class MapViewMouseButtonEventArgs : MapViewMouseEventArgs
    {
        internal MapViewMouseButtonEventArgs(System.Windows.Point clientPoint, MouseButton changedButton) : base(clientPoint)
        {
            ChangedButton = changedButton;
        }

        public MouseButton ChangedButton { get; }
    }

    /// <summary>
    /// Base of a tool that works with the mouse on the map view.
    /// </summary>
    public abstract class MapTool
    {
        public Cursor Cursor { get; set; }

        protected virtual Task OnToolActivateAsync(bool hasMapViewChanged) => Task.CompletedTask;

        protected virtual Task OnToolDeactivateAsync(bool hasMapViewChanged) => Task.CompletedTask;

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnToolMouseDown(MapViewMouseButtonEventArgs e)
        {
        }

        /// <summary>Called after OnToolMouseDown when the event was handled.</summary>
        protected virtual Task HandleMouseDownAsync(MapViewMouseButtonEventArgs e) => Task.CompletedTask;

        protected virtual void OnToolMouseUp(MapViewMouseButtonEventArgs e)
        {
        }

        protected virtual void OnToolMouseMove(MapViewMouseEventArgs e)
        {
        }
    }
}
