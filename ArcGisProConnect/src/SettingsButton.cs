/*
 * Ribbon button that opens the module's settings form, routing any exception to the module's
 * handler.
 */
using System;
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    public class SettingsButton : Button
    {
        protected override void OnClick()
        {
            // Fetched before the try so the catch block can report through the same module.
            var module = JallenexModule.Current;
            try
            {
                if (Enabled)
                {
                    module.DisplaySettingsForm();
                }
            }
            catch (Exception e)
            {
                module.ProcessUnhandledException(e);
            }
        }

        protected override void OnUpdate()
        {
            // Settings stay available whether or not the user is logged in.
            Enabled = true;
        }
    }
}
