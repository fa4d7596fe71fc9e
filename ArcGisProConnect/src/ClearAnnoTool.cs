/*
 * Ribbon button that asks the shared module to clear its annotations and sends any exception to
 * the module's handler; it is enabled only while the module reports a logged-in state.
 */
using System;

using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    public class ClearAnnoTool : Button
    {
        private readonly IJallenexModule module;

        /// <summary>
        /// Construct the ClearAnno Tool.
        /// </summary>
        public ClearAnnoTool()
        {
            // The module is captured once, so every click and update uses that same instance.
            module = JallenexModule.Current;
        }

        protected override void OnClick()
        {
            try
            {
                module.ClearAnnotations();
            }
            catch (Exception ex)
            {
                module.ProcessUnhandledException(ex);
            }
        }

        protected override void OnUpdate()
        {
            Enabled = module.LoginStatus;
        }
    }
}
