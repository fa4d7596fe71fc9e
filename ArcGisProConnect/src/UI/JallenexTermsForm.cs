using System;
using System.Drawing;
using System.Windows.Forms;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// Shows the licence from an .rtf file and asks the user to accept or decline it: "Accept"
    /// closes with DialogResult.Yes, "Decline" with DialogResult.No.
    /// </summary>
    public class JallenexTermsForm : Form, IJallenexTermsForm
    {
        #region Fields

        private RichTextBox termsRichTextBox;
        private Button acceptButton;
        private Button declineButton;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JallenexTermsForm"/> class.
        /// </summary>
        public JallenexTermsForm()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the path of the licence text, an .rtf file, loaded when the dialog is
        /// shown.
        /// </summary>
        public string TermsAndConditionsFile { get; set; }

        #endregion Properties

        #region Protected Methods

        /// <summary>
        /// Loads the licence text each time the dialog is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible && !string.IsNullOrEmpty(TermsAndConditionsFile))
            {
                termsRichTextBox.LoadFile(TermsAndConditionsFile);
            }

            base.OnVisibleChanged(e);
        }

        #endregion Protected Methods

        #region Layout

        private void InitializeComponent()
        {
            SuspendLayout();

            termsRichTextBox = new RichTextBox
            {
                Name = "termsText",
                ReadOnly = true,
                BackColor = SystemColors.Window,
                Location = new Point(12, 12),
                Size = new Size(560, 380),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };

            declineButton = new Button
            {
                Name = "declineButton",
                Text = "Decline",
                DialogResult = DialogResult.No,
                Size = new Size(80, 26),
                Location = new Point(492, 404),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                UseVisualStyleBackColor = true
            };

            acceptButton = new Button
            {
                Name = "acceptButton",
                Text = "Accept",
                DialogResult = DialogResult.Yes,
                Size = new Size(80, 26),
                Location = new Point(404, 404),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                UseVisualStyleBackColor = true
            };

            Controls.Add(termsRichTextBox);
            Controls.Add(acceptButton);
            Controls.Add(declineButton);

            AcceptButton = acceptButton;
            CancelButton = declineButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(584, 442);
            MinimizeBox = false;
            Name = "JallenexTermsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CyviRel Connect for ArcGIS Pro - Licence Agreement";

            ResumeLayout(false);
        }

        #endregion Layout
    }
}
