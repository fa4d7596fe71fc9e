/*
 * Makes sure the user has accepted the license for the current product version before the program
 * continues. EnforceTermsAndConditions first resolves the installation path and the agreement-file
 * path. It then compares the version stored in the agreement file with Application.ProductVersion.
 * On a mismatch or a missing file, it shows the license dialog, and a Yes answer writes the
 * current version back to the file. Installation problems are raised as
 * TermsAndConditionsException; only that type is caught, shown to the user and turned into false.
 * Other IO errors propagate to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ArcGis_Pro_Connect.UI;

namespace ArcGis_Pro_Connect
{
    public class TermsAndConditions : ITermsAndConditions
    {
        private const string AgreementFile = "NAVAgree.txt";
        private const string TermsAndConditionsFile = "SoftwareLicense_CyviRel.rtf";
        private readonly ILogger logger = LoggingConfiguration.GetLogger();
        /// <summary>
        /// Lazily created form; SetTestTermsAndConditionsForm can replace it, and must do so before
        /// the first access, or the created form is discarded.
        /// </summary>
        private IJallenexTermsForm termsAndConditionsForm;
        public IJallenexTermsForm JallenexTermsForm 
        { 
            get { return termsAndConditionsForm ?? (termsAndConditionsForm = new JallenexTermsForm()); }
        }


        private static string CurrentProductVersion
        {
            // Stored in the agreement file; when this value changes, the saved acceptance no
            // longer matches and the dialog is shown again.
            get { return Application.ProductVersion; }
        }

        public bool EnforceTermsAndConditions()
        {
            try
            {
                // The installation path is resolved even when the agreement is already on file, so
                // a broken installation fails here for every user.
                var installationPath = GetExtensionInstallationPath();
                var agreeFilePath = GetAgreeFilePath();
                var licenseAccepted = AgreeFileExistsForCurrentVersion(agreeFilePath);
                if (!licenseAccepted)
                {
                    licenseAccepted = DisplayTermsAndConditionsDialog(installationPath);
                    if (licenseAccepted)
                    {
                        SaveAgreeFile(agreeFilePath);
                    }
                }
                return licenseAccepted;
            }
            catch (TermsAndConditionsException ex)
            {
                ShowErrorMessage(ex.Message);
            }
            return false;
        }

        public virtual void ShowErrorMessage(string message)
        {
            var messageLine2 = string.Format(Properties.Resources.Reinstall2, Properties.Resources.ContactEmail, Properties.Resources.ContactPhone);
            // The message is shown first, followed by Reinstall1 on the same line, then a blank
            // line, and then Reinstall2 filled with the contact email and phone.
            MessageBox.Show(string.Format("{0} {1}\n\n{2}", message, Properties.Resources.Reinstall1, messageLine2), Properties.Resources.Error, MessageBoxButtons.OK);
        }

        public virtual void SaveAgreeFile(string agreeFilePath)
        {
            FileStream fileStream = null;
            try
            {
                // FileMode.Create overwrites any earlier agreement, so the file only ever holds
                // the latest accepted version.
                fileStream = File.Open(agreeFilePath, FileMode.Create);
                // The writer takes ownership of the stream; if its constructor throws, fileStream
                // is still set and the finally block closes it.
                using (var writer = new StreamWriter(fileStream, new ASCIIEncoding()))
                {
                    fileStream = null; //set fileStream to null so it doesn't get disposed twice
                    // The version is written as one ASCII line, which
                    // AgreeFileExistsForCurrentVersion later reads back with ReadLine.
                    writer.WriteLine(CurrentProductVersion);
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose(); // Ensure we close the file, even if error encountered.
                }
            }
        }

        internal void SetTestTermsAndConditionsForm(IJallenexTermsForm testForm)
        {
            termsAndConditionsForm = testForm;
        }

        internal virtual string GetExtensionInstallationPath()
        {
            try
            {
                var appInfo = new ApplicationInfo();
                var installationPath = appInfo.GetInstallationPath();
                // A null path is not an error from the call itself, so it falls through to the
                // throw after the try block.
                if (installationPath != null)
                {
                    return installationPath;
                }
            }
            catch (Exception e)
            {
                logger.Error("Error getting installation path:", e);
                // Any failure is logged and rethrown as TermsAndConditionsException with the
                // original as inner exception, so EnforceTermsAndConditions can report it.
                throw new TermsAndConditionsException(Properties.Resources.CorruptInstallation, e);
            }
            // Placed outside the try so that the generic catch above does not wrap this exception
            // a second time.
            throw new TermsAndConditionsException(Properties.Resources.CorruptInstallation);

        }

        internal virtual string GetAgreeFilePath()
        {
            try
            {
                var appInfo = new ApplicationInfo();
                // The agreement file lives in the program's application-data folder, not the
                // installation folder.
                return Path.Combine(appInfo.GetJallenexAppDataPath(), AgreementFile);
            }
            catch (Exception e)
            {
                logger.Error("Error getting agree file path:", e);
                throw new TermsAndConditionsException(Properties.Resources.CorruptInstallation, e);
            }
        }

        internal virtual bool AgreeFileExistsForCurrentVersion(string argreeFilePath)
        {
            if (!File.Exists(argreeFilePath)) return false;

            FileStream fileStream = null;
            try
            {
                fileStream = File.Open(argreeFilePath, FileMode.Open);
                using (var reader = new StreamReader(fileStream))
                {
                    fileStream = null; //set fileStream to null so it doesn't get disposed twice
                    // Only the first line is read; an empty file yields null, which never equals
                    // the current version, so the dialog is shown.
                    var versionInAgreeFile = reader.ReadLine();
                    // The comparison ignores case, so for example "1.2.3A" and "1.2.3a" count as a
                    // match.
                    return (string.Compare(CurrentProductVersion, versionInAgreeFile, StringComparison.OrdinalIgnoreCase) == 0);
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose(); // Ensure we close the file, even if error encountered.
                }
            }
        }

        internal virtual string GetTermsAndConditionsFilePath(string installationPath)
        {
            var termsAndConditionsFilePath = Path.Combine(installationPath, TermsAndConditionsFile);
            // A missing license file is treated as a broken installation, and the dialog is never
            // shown.
            if (!File.Exists(termsAndConditionsFilePath))
            {
                logger.Error("Error getting terms and conditions file path.  installationPath: {0}", installationPath);
                throw new TermsAndConditionsException(Properties.Resources.CorruptInstallation);
            }
            return termsAndConditionsFilePath;
        }

        internal virtual bool DisplayTermsAndConditionsDialog(string installationPath)
        {
            var termsAndConditionsFilePath = GetTermsAndConditionsFilePath(installationPath);
            JallenexTermsForm.TermsAndConditionsFile = termsAndConditionsFilePath;
            JallenexTermsForm.ShowDialog();
            // Only DialogResult.Yes counts as acceptance; No, Cancel or closing the form returns
            // false, and nothing is saved.
            return (JallenexTermsForm.DialogResult == DialogResult.Yes);
        }
    }
}
