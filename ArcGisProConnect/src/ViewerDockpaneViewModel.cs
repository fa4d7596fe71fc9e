/*
 * View model of the image-viewer dockpane, holding the bindable heading and the left and right
 * status texts. It learns its view from ViewerDockpaneLoadedEvent, which the view publishes when
 * it loads. The view reads ViewerEventHandler from this model for the browser's scripting object,
 * so that property must be set before the view loads.
 */
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Events;
using System;
using System.Windows;

namespace ArcGis_Pro_Connect
{
    public class ViewerDockpaneViewModel : DockPane, IImageViewerWindow
    {
        private const string DockPaneId = "ArcGis_Pro_Connect_ViewerDockpane";
        private string _leftStatusMessage;
        private string _rightStatusMessage;
        public IViewerDockpaneView View { get; set; }
        public IViewerEventHandler ViewerEventHandler { get; set; }

        private string _heading = "My DockPane";
        
        internal ViewerDockpaneViewModel()
        {
            // Every publish of the event replaces View, so View stays null until a view has
            // loaded; IsViewLoaded reports exactly that.
            ViewerDockpaneLoadedEvent.Subscribe((view) => { View = view; });
        }

        public string Heading
        {
            get => _heading;

            set => SetProperty(ref _heading, value, () => Heading);
        }

        public string LeftStatusMessage
        {
            get => _leftStatusMessage;
            set => SetProperty(ref _leftStatusMessage, value, () => LeftStatusMessage);
        }

        public string RightStatusMessage
        {
            get => _rightStatusMessage;
            set => SetProperty(ref _rightStatusMessage, value, () => RightStatusMessage);
        }

        public bool IsViewLoaded()
        {
            return View != null;
        }

        /// <summary>
        /// Find looks the pane up by DockPaneId; if no pane is found, nothing happens.
        /// </summary>
        internal static void Show()
        {
            var pane = FrameworkApplication.DockPaneManager.Find(DockPaneId);
            pane?.Activate();
        }

        protected override void OnHidden()
        {
            // Notifies the module each time the pane is hidden.
            JallenexModule.Current.ImageViewerHidden();
        }
    }
}
