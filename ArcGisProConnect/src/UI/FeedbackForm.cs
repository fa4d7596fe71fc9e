/*
 * Shows the add-in's contact details from the resources in a fixed-size dialog that closes with
 * DialogResult.OK. The two free-text labels are not auto-sized, so OnLoad wraps them at TextWidth
 * with CustomMessageBox.FitText before placing anything. The email and phone values then line up
 * in one column to the right of their captions, and the form is sized to fit the widest row. The
 * email address is a link whose data is a mailto address, opened by CustomMessageBox.OpenLink.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ArcGis_Pro_Connect.Properties;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// Tells the user how to reach the makers of the add-in: email, phone and further details.
    /// </summary>
    public class FeedbackForm : Form
    {
        #region Constants

        private const int Gap = 12;
        private const int TextWidth = 400;

        #endregion Constants

        #region Fields

        private Label introLabel;
        private Label emailLabel;
        private LinkLabel contactEmailLinkLabel;
        private Label phoneLabel;
        private Label contactPhoneLabel;
        private Label furtherDetailsLabel;
        private Button closeButton;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackForm"/> class.
        /// </summary>
        public FeedbackForm()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Lays the texts out below each other and fits the form around them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CustomMessageBox.FitText(introLabel, TextWidth);
            CustomMessageBox.FitText(furtherDetailsLabel, TextWidth);
            // The value column starts half a gap to the right of the wider caption. For example,
            // captions 35 and 41 pixels wide give 12 + 41 + 6 = 59. The caption widths come from
            // auto-sizing, so they are only known by the time OnLoad runs.
            int fieldLeft = Gap + Math.Max(emailLabel.Width, phoneLabel.Width) + Gap / 2;
            introLabel.Location = new Point(Gap, Gap);
            emailLabel.Location = new Point(Gap, introLabel.Bottom + Gap);
            contactEmailLinkLabel.Location = new Point(fieldLeft, emailLabel.Top);
            phoneLabel.Location = new Point(Gap, emailLabel.Bottom + Gap / 2);
            contactPhoneLabel.Location = new Point(fieldLeft, phoneLabel.Top);
            furtherDetailsLabel.Location = new Point(Gap, phoneLabel.Bottom + Gap);
            // The widest of the four variable-width labels sets the right edge. The Close button
            // is right-aligned to it, and the form keeps one gap of margin beyond it.
            int right = Math.Max(Math.Max(introLabel.Right, furtherDetailsLabel.Right),
                Math.Max(contactEmailLinkLabel.Right, contactPhoneLabel.Right));
            closeButton.Location = new Point(right - closeButton.Width, furtherDetailsLabel.Bottom + Gap);
            ClientSize = new Size(right + Gap, closeButton.Bottom + Gap);
        }

        #endregion Protected Methods

        #region Layout

        /// <summary>
        /// Only the intro and further-details labels have AutoSize off, because their sizes are set
        /// by FitText in OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            introLabel = new Label
            {
                Name = "introLabel",
                Text = "We would like to hear from you. Send us your questions, comments and suggestions:",
                AutoSize = false
            };

            emailLabel = new Label { Name = "emailLabel", Text = "Email:", AutoSize = true };
            contactEmailLinkLabel = new LinkLabel
            {
                Name = "contactEmail",
                Text = Resources.ContactEmail,
                AutoSize = true
            };
            contactEmailLinkLabel.Links.Clear();
            contactEmailLinkLabel.Links.Add(0, Resources.ContactEmail.Length, "mailto:" + Resources.ContactEmail);
            contactEmailLinkLabel.LinkClicked += CustomMessageBox.OpenLink;

            phoneLabel = new Label { Name = "phoneLabel", Text = "Phone:", AutoSize = true };
            contactPhoneLabel = new Label
            {
                Name = "contactPhone",
                Text = Resources.ContactPhone,
                AutoSize = true
            };

            furtherDetailsLabel = new Label
            {
                Name = "furtherDetails",
                Text = Resources.FurtherDetails,
                AutoSize = false
            };

            closeButton = new Button
            {
                Name = "closeButton",
                Text = "Close",
                DialogResult = DialogResult.OK,
                Size = new Size(80, 26),
                UseVisualStyleBackColor = true
            };

            Controls.Add(introLabel);
            Controls.Add(emailLabel);
            Controls.Add(contactEmailLinkLabel);
            Controls.Add(phoneLabel);
            Controls.Add(contactPhoneLabel);
            Controls.Add(furtherDetailsLabel);
            Controls.Add(closeButton);

            AcceptButton = closeButton;
            CancelButton = closeButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(TextWidth + 2 * Gap, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FeedbackForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CyviRel Connect Feedback";

            ResumeLayout(false);
        }

        #endregion Layout
    }
}
