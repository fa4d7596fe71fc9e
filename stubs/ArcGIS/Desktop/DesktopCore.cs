// Stand-in for the ArcGIS Pro SDK (ArcGIS.Desktop.Core, .Core.Events, .Core.Geoprocessing, ArcGIS.Desktop.Extensions).
using System;
using ArcGIS.Core.Events;
using ArcGIS.Desktop.Framework;

namespace ArcGIS.Desktop.Core
{
    /// <summary>
    /// An ArcGIS Pro project.
    /// </summary>
    public sealed class Project
    {
        /// <summary>Stand-in only: a project of this name.</summary>
        public Project(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace ArcGIS.Desktop.Core.Events
{
    /// <summary>
    /// Payload of the project events.
    /// </summary>
    public sealed class ProjectEventArgs : EventArgs
    {
        /// <summary>Stand-in only: the arguments for this project.</summary>
        public ProjectEventArgs(ArcGIS.Desktop.Core.Project project)
        {
            Project = project;
        }

        public ArcGIS.Desktop.Core.Project Project { get; }
    }

    /// <summary>
    /// Raised when the project is closed.
    /// </summary>
    public sealed class ProjectClosedEvent : CompositePresentationEvent<ProjectEventArgs>
    {
        public static SubscriptionToken Subscribe(Action<ProjectEventArgs> action, bool keepSubscriberAlive = false)
        {
            return FrameworkApplication.EventAggregator.GetEvent<ProjectClosedEvent>().Register(action, keepSubscriberAlive);
        }
    }
}

namespace ArcGIS.Desktop.Core.Geoprocessing
{
    /// <summary>
    /// Options for running a geoprocessing tool; present because the add-in imports this namespace.
    /// </summary>
    [Flags]
    public enum GPExecuteToolFlags
    {
        None = 0
    }
}

namespace ArcGIS.Desktop.Extensions
{
    /// <summary>
    /// Holder of desktop extension methods; present because the add-in imports this namespace.
    /// </summary>
    public static class DesktopExtensions
    {
    }
}
