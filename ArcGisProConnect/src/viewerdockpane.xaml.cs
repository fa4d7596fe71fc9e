/*
 * Code-behind of the image-viewer dockpane, hosting a WPF WebBrowser. On load it turns off the
 * process-wide download restriction, sets the scripting object and publishes
 * ViewerDockpaneLoadedEvent. After each page load it publishes PageLoadCompletedEvent.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Interaction logic for viewerdockpane.xaml
    /// </summary>
    public partial class ViewerDockpaneView : UserControl, IViewerDockpaneView
    {
        private readonly ILogger _logger = LoggingConfiguration.GetLogger();
        [DllImport("urlmon.dll")]
        [return: MarshalAs(UnmanagedType.Error)]
        private static extern int CoInternetSetFeatureEnabled(uint FeatureEntry,[MarshalAs(UnmanagedType.U4)] UInt32 SettingType, bool Enable);

        public ViewerDockpaneView()
        {
            Loaded += OnLoaded;

            InitializeComponent();

            // Hooked after InitializeComponent, because that call creates POLWebBrowser.
            POLWebBrowser.LoadCompleted += OnBrowserLoadCompleted;
        }

        private void OnBrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            _logger.Debug("Web page loaded");
            PageLoadCompletedEvent.Publish(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Applies to the whole process, not just this browser.
            CoInternetSetFeatureEnabled((uint) WebBrowserSettings.BrowserFeatureList.FEATURE_RESTRICT_FILEDOWNLOAD,
                (uint) WebBrowserSettings.SettingType.SET_FEATURE_ON_PROCESS, false);
            _logger.Debug("Image viewer dockpane loaded");

            // DataContext must already be a ViewerDockpaneViewModel, or the cast throws; if its
            // ViewerEventHandler is unset, the page gets null.
            ViewerDockpaneViewModel viewModel = (ViewerDockpaneViewModel)DataContext;
            POLWebBrowser.ObjectForScripting = viewModel.ViewerEventHandler;

            ViewerDockpaneLoadedEvent.Publish(this);
        }

        public object ExecuteBrowserScript(string script, params object[] args)
        {
            _logger.Debug("Executing script '{0}'", script);
            // Calls the page's global function with that name, passing args, and returns its
            // result.
            return POLWebBrowser.InvokeScript(script, args);
        }

        public async Task<string> GetWebDocumentTitleAsync()
        {
            // Polls every 100 ms with no timeout; continuations resume on the caller's context,
            // which keeps browser access on the UI thread when called from it.
            while (POLWebBrowser.Document == null)
            {
                await Task.Delay(100);
            }

            var document = (mshtml.HTMLDocument)POLWebBrowser.Document;
            _logger.Debug("Document title: '{0}'", document.title);
            return document.title;
        }

        public void NavigateToUrl(string url)
        {
            _logger.Info("Navigating to URL: " + url);
            // new Uri throws for a null, relative or malformed string.
            POLWebBrowser.Navigate(new Uri(url));
        }
    }
}
