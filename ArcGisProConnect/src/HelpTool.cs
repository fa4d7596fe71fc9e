/*
 * Help button that opens the first PDF ending in User_Guide.pdf found beside the add-in assembly.
 * When there is none, it shows a message box with upgrade text and a clickable download link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGis_Pro_Connect.Properties;
using ArcGis_Pro_Connect.UI;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Help Tool command class.
    /// </summary>
    public class HelpTool : Button
    {
        protected override void OnClick()
        {
            try
            {
                var userGuidePaths = GetUserGuidePath();

                if (userGuidePaths.Length == 0)
                {
                    ShowNoUserGuideFoundDialog();
                    return;
                }

                // Process.Start hands the path to the shell, which opens it with the associated
                // PDF viewer; Directory.GetFiles does not guarantee order, so with several matches
                // the file chosen is not fixed.
                Process.Start(userGuidePaths[0]);
            }
            catch (Exception ex)
            {
                JallenexModule.Current.ProcessUnhandledException(ex);
            }
        }

        private string[] GetUserGuidePath()
        {
            var assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Directory.GetFiles(assemblyDir, "*User_Guide.pdf");
        }

        private void ShowNoUserGuideFoundDialog()
        {
            var messageBox = new CustomMessageBox
            {
                Text = Resources.NoUserGuide,
                msglabel1 = { Text = Resources.NoUserGuideMessage }
            };

            var msgLabel2Text = string.Format(Resources.HowToUpgrade, Resources.ContactPhone, Resources.DownloadLink);
            const StringComparison rule = StringComparison.OrdinalIgnoreCase;
            // The link runs from the first "http" to the next space: "http" at index 20 and a
            // space at 45 give a 25-character link whose target is the download resource.
            var indexLink = msgLabel2Text.IndexOf("http", rule);
            var lengthLink = msgLabel2Text.IndexOf(" ", indexLink, rule) - indexLink;

            messageBox.msglabel2.Text = msgLabel2Text;
            messageBox.msglabel2.Links.Add(indexLink, lengthLink, Resources.DownloadLink);
            messageBox.ShowDialog();
        }
        

        protected override void OnUpdate()
        {
        }
    }
}
