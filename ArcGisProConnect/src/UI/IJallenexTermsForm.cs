using System.Windows.Forms;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// The licence dialog as TermsAndConditions uses it.
    /// </summary>
    public interface IJallenexTermsForm
    {
        #region Properties

        /// <summary>
        /// Gets or sets the path of the licence text, an .rtf file.
        /// </summary>
        string TermsAndConditionsFile { get; set; }

        /// <summary>
        /// Gets the result the dialog closed with: Yes when the licence was accepted.
        /// </summary>
        DialogResult DialogResult { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>The result the dialog closed with.</returns>
        DialogResult ShowDialog();

        #endregion Methods
    }
}
