using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// A message box with a line of text, a second line that can hold a link, and an "OK"
    /// button. The caller fills in the texts and links; the box sizes itself to them when shown.
    /// </summary>
    public class CustomMessageBox : Form
    {
        #region Constants

        private const int Gap = 12;
        private const int TextWidth = 420;

        #endregion Constants

        #region Fields

        /// <summary>
        /// The first line of the message.
        /// </summary>
        public Label msglabel1;

        /// <summary>
        /// The second line of the message; a click on one of its links opens the link's data.
        /// </summary>
        public LinkLabel msglabel2;

        private Button okButton;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomMessageBox"/> class.
        /// </summary>
        public CustomMessageBox()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Lays the texts out below each other and fits the box around them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LayoutMessage();
        }

        #endregion Protected Methods

        #region Private Methods

        private void LayoutMessage()
        {
            FitText(msglabel1, TextWidth);
            FitText(msglabel2, TextWidth);
            msglabel1.Location = new Point(Gap, Gap);
            msglabel2.Location = new Point(Gap, msglabel1.Bottom + Gap);
            int width = Math.Max(Math.Max(msglabel1.Width, msglabel2.Width), okButton.Width);
            okButton.Location = new Point(Gap + width - okButton.Width, msglabel2.Bottom + Gap);
            ClientSize = new Size(width + 2 * Gap, okButton.Bottom + Gap);
        }

        /// <summary>
        /// Sizes a label to its text wrapped at the given width. Label auto-sizing does not wrap
        /// under Mono, so the size is measured here.
        /// </summary>
        internal static void FitText(Label label, int width)
        {
            Size size = TextRenderer.MeasureText(label.Text, label.Font, new Size(width - 8, 0),
                TextFormatFlags.WordBreak);
            label.Size = new Size(size.Width + 8, size.Height + 4);
        }

        /// <summary>
        /// Opens the data of a clicked link, a web or mail address.
        /// </summary>
        internal static void OpenLink(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link.LinkData is string link)
            {
                Process.Start(link);
            }
        }

        #endregion Private Methods

        #region Layout

        private void InitializeComponent()
        {
            SuspendLayout();

            msglabel1 = new Label
            {
                Name = "msglabel1",
                AutoSize = false
            };

            msglabel2 = new LinkLabel
            {
                Name = "msglabel2",
                AutoSize = false
            };
            msglabel2.Links.Clear();
            msglabel2.LinkClicked += OpenLink;

            okButton = new Button
            {
                Name = "okButton",
                Text = "OK",
                DialogResult = DialogResult.OK,
                Size = new Size(80, 26),
                UseVisualStyleBackColor = true
            };

            Controls.Add(msglabel1);
            Controls.Add(msglabel2);
            Controls.Add(okButton);

            AcceptButton = okButton;
            CancelButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(TextWidth + 2 * Gap, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CustomMessageBox";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CyviRel Connect";

            ResumeLayout(false);
        }

        #endregion Layout
    }
}
