using System;
using System.Windows.Forms;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// The settings dialog as the module uses it: shown on demand, reporting saved settings and
    /// update check requests through its events.
    /// </summary>
    public interface ISettingsForm
    {
        #region Events

        /// <summary>
        /// Raised after the settings have been saved.
        /// </summary>
        event EventHandler SettingsChanged;

        /// <summary>
        /// Raised when the user asks for an update check.
        /// </summary>
        event EventHandler CheckForUpdatesEvent;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets whether the dialog is showing.
        /// </summary>
        bool Visible { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Activates the dialog.
        /// </summary>
        void Activate();

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>The result the dialog closed with.</returns>
        DialogResult ShowDialog();

        /// <summary>
        /// Brings the dialog to the front.
        /// </summary>
        void BringToFront();

        /// <summary>
        /// Shows the outcome of an update check.
        /// </summary>
        /// <param name="response">The text to show.</param>
        void SetCheckForUpdatesResponse(string response);

        /// <summary>
        /// Shows that a newer version can be downloaded.
        /// </summary>
        /// <param name="version">The newer version.</param>
        void SetNewVersionAvailableResponse(string version);

        #endregion Methods
    }
}
