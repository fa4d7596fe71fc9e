/*
 * Ribbon button that asks the module to start its location tool; it is enabled only while the
 * module reports a login.
 */
using ArcGIS.Desktop.Framework.Contracts;
using System;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Displays the current location.
    /// </summary>
    public class LocationTool : Button
    {
        public const String ToolName = @"LocationTool";
        private readonly IJallenexModule module;


        public LocationTool()
        {
            this.module = JallenexModule.Current;
        }


        /// <summary>
        /// Mirrors the button's checked state, so setting it changes the visual check without
        /// invoking the tool.
        /// </summary>
        public Boolean Selected
        {
            set
            {
                this.IsChecked = value;
            }

            get
            {
                return this.IsChecked;
            }
        }


        protected override void OnClick()
        {
            try
            {
                // Errors go to the module's handler instead of escaping from the click.
                this.module.InvokeTool(ToolName);
            }
            catch (Exception e)
            {
                this.module.ProcessUnhandledException(e);
            }
        }


        protected override void OnUpdate()
        {
            this.Enabled = this.module.LoginStatus;
        }
    }
}
