using System;
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Adds the image shown in the viewer to the map; enabled while logged in and the page allows
    /// it.
    /// </summary>
    public class AddImageTool : Button
    {
        private readonly IJallenexModule module;

        public AddImageTool()
        {
            module = JallenexModule.Current;
        }

        protected override void OnClick()
        {
            try
            {
                module.BeginExportImage();
            }
            catch (Exception e)
            {
                module.ProcessUnhandledException(e);
            }
        }

        protected override void OnUpdate()
        {
            Enabled = module.LoginStatus && module.AddImageEnabled;
        }
    }
}
