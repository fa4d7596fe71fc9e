/*
 * Button that opens the feedback form as a modal dialog and disposes it once the dialog closes;
 * any exception goes to the module's unhandled-exception handler.
 */
using System;
using System.Windows.Forms;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGis_Pro_Connect.UI;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Feedback Tool command class.
    /// </summary>
    public class FeedbackTool : ArcGIS.Desktop.Framework.Contracts.Button
    {
        protected override void OnClick()
        {
            try
            {
                using (Form f = new FeedbackForm())
                {
                    f.Activate();
                    f.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                JallenexModule.Current.ProcessUnhandledException(ex);
            }
        }

        /// <summary>
        /// Left empty, so the enabled state is never changed here and the button does not depend on
        /// login.
        /// </summary>
        protected override void OnUpdate()
        {
        }
    }
}
