/*
 * Ribbon button that logs out through the module. It is enabled only while logged in, and any
 * exception from logging out goes to the module's handler.
 */
using ArcGIS.Desktop.Framework.Contracts;
using System;

namespace ArcGis_Pro_Connect
{
    public class LogOutTool : Button
    {
        private readonly IJallenexModule module;

        public LogOutTool()
        {
            this.module = JallenexModule.Current;
        }

        protected override void OnClick()
        {
            try
            {
                this.module.LogOut();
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
