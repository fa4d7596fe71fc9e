// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Framework): the application object that reads the add-in's Config.daml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using ArcGIS.Core.Events;
using ArcGIS.Desktop.Framework.Contracts;
using Module = ArcGIS.Desktop.Framework.Contracts.Module;

namespace ArcGIS.Desktop.Framework
{
    /// <summary>
    /// The running application: the add-in's modules, controls and dock panes, created from its
    /// Config.daml when first needed, and the event aggregator.
    /// </summary>
    public static class FrameworkApplication
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, XElement> Declarations = new Dictionary<string, XElement>();
        private static readonly Dictionary<string, object> Instances = new Dictionary<string, object>();
        private static Assembly _addInAssembly;
        private static string _defaultNamespace;

        public static EventAggregator EventAggregator { get; } = new EventAggregator();

        public static DockPaneManager DockPaneManager { get; } = new DockPaneManager();

        /// <summary>
        /// The module with this id, created (and initialized) on first use; null for an unknown id.
        /// </summary>
        public static Module FindModule(string id) => Get(id, "insertModule") as Module;

        #region Stand-in only

        /// <summary>
        /// Stand-in only: loads the add-in dll and the Config.daml beside it, takes the calling
        /// thread's synchronization context as the UI thread, and creates the modules marked
        /// autoLoad, as ArcGIS Pro does at start-up.
        /// </summary>
        public static void LoadAddIn(string assemblyPath)
        {
            var daml = XDocument.Load(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(assemblyPath)), "Config.daml"));
            UiThread.Context = SynchronizationContext.Current;
            lock (Sync)
            {
                _addInAssembly = Assembly.LoadFrom(assemblyPath);
                _defaultNamespace = (string) daml.Root.Attribute("defaultNamespace");
                foreach (var element in daml.Descendants().Where(e => e.Attribute("id") != null && e.Attribute("className") != null))
                {
                    Declarations[(string) element.Attribute("id")] = element;
                }
            }

            foreach (var module in Declarations.Values.Where(e => e.Name.LocalName == "insertModule").ToList())
            {
                if (string.Equals((string) module.Attribute("autoLoad"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    FindModule((string) module.Attribute("id"));
                }
            }
        }

        /// <summary>
        /// Stand-in only: what a click on a ribbon button does. Creates the button once, calls its
        /// OnUpdate, then OnClick if it is enabled; returns whether it was enabled.
        /// </summary>
        public static bool ExecuteControl(string id)
        {
            var button = Get(id, "button") as Button;
            if (button == null)
            {
                throw new ArgumentException($"'{id}' is not a button of the add-in (map tools need WPF, which does not run here).", nameof(id));
            }

            return button.Execute();
        }

        #endregion

        /// <summary>
        /// The instance declared with this id and element name, created once from its class.
        /// </summary>
        internal static object Get(string id, string elementName)
        {
            lock (Sync)
            {
                if (Instances.TryGetValue(id, out object existing))
                {
                    return existing;
                }

                if (!Declarations.TryGetValue(id, out XElement element) || element.Name.LocalName != elementName)
                {
                    return null;
                }

                var instance = Activator.CreateInstance(ResolveType((string) element.Attribute("className")), true);
                Instances[id] = instance;
                switch (instance)
                {
                    case Module module:
                        module.ID = id;
                        module.RunInitialize();
                        break;
                    case DockPane pane:
                        pane.ID = id;
                        break;
                }

                return instance;
            }
        }

        private static Type ResolveType(string className)
        {
            return _addInAssembly.GetType(className)
                ?? _addInAssembly.GetType(_defaultNamespace + "." + className)
                ?? throw new TypeLoadException($"Class '{className}' of Config.daml not found in the add-in.");
        }
    }

    /// <summary>
    /// Hands out one event object per event type.
    /// </summary>
    public sealed class EventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        internal EventAggregator()
        {
        }

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEvent), out EventBase value))
                {
                    value = new TEvent();
                    _events[typeof(TEvent)] = value;
                }

                return (TEvent) value;
            }
        }
    }

    /// <summary>
    /// Finds the add-in's dock panes by id.
    /// </summary>
    public sealed class DockPaneManager
    {
        internal DockPaneManager()
        {
        }

        /// <summary>
        /// The dock pane's view model, created on first use; null for an unknown id.
        /// </summary>
        public DockPane Find(string id) => FrameworkApplication.Get(id, "dockPane") as DockPane;
    }
}
