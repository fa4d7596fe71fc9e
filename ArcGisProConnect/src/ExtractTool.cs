using System;

using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Extract Tool command class.
    /// </summary>
    public class ExtractTool : Button
    {
        /// <summary>
        /// The operation name for this tool.
        /// </summary>
        public const string ToolName = "ExtractTool";

        /// <summary>
        /// Captured once in the constructor, so JallenexModule.Current must already be set when the
        /// button is created.
        /// </summary>
        private readonly IJallenexModule module;

        /// <summary>
        /// Construct the Extract Tool.
        /// </summary>
        public ExtractTool()
        {
            module = JallenexModule.Current;
        }

        /// <summary>
        /// Gets or sets whether this tool is selected.
        /// </summary>
        public bool Selected
        {
            get { return IsChecked; }
            set { IsChecked = value; }
        }

        protected override void OnClick()
        {
            try
            {
                // Exceptions go to the module so a failing tool never escapes the click handler
                // into the host.
                module.InvokeTool(ToolName);
            }
            catch (Exception ex)
            {
                module.ProcessUnhandledException(ex);
            }
        }

        protected override void OnUpdate()
        {
            // Disabled whenever the module reports no login; re-evaluated on every update pass.
            Enabled = module.LoginStatus;
        }
    }
}
