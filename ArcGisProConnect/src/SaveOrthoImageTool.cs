/*
 * Ribbon button that runs the module's tool named SaveImageTool on click and hands any exception
 * to the module's handler. It is enabled only while the module reports a successful login.
 */
using System;
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    public class SaveOrthoImageTool : Button
    {
        public const string ToolName = "SaveImageTool";
        private readonly IJallenexModule module;

        public SaveOrthoImageTool()
        {
            // The module is captured once at construction and reused by both click and update.
            module = JallenexModule.Current;
        }

        protected override void OnClick()
        {
            try
            {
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
