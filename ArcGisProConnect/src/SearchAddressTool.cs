/*
 * Ribbon button that clears keyboard focus and then runs the module's tool named SearchTool,
 * passing any exception to the module's handler. It is enabled only while the module reports a
 * successful login.
 */
using System;
using System.Windows.Input;
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    public class SearchAddressTool : Button 
    {
        public const string ToolName = "SearchTool";
        private readonly IJallenexModule module;

        public SearchAddressTool()
        {
            module = JallenexModule.Current;
        }

        protected override void OnClick()
        {
            try
            {
                // Passing null clears WPF keyboard focus, so no element keeps focus when the tool
                // opens.
                Keyboard.Focus(null);
                module.InvokeTool(ToolName);
            }
            catch (Exception e)
            {
                module.ProcessUnhandledException(e);
            }
        }

        protected override void OnUpdate()
        {
            Enabled = module.LoginStatus;
        }
    }
}
