using System;
using System.Drawing;
using System.Windows.Forms;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// Shows how far adding an image to the map has got, from 0 to 100.
    /// </summary>
    public class ProgressBarForm : Form
    {
        #region Fields

        private Label messageLabel;
        private ProgressBar progressBar;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBarForm"/> class.
        /// </summary>
        public ProgressBarForm()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Sets the progress; values outside 0 to 100 are clamped. Can be called from any thread.
        /// </summary>
        /// <param name="value">The progress in percent.</param>
        public void ShowProgress(int value)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(ShowProgress), value);
                return;
            }

            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
        }

        #endregion Public Methods

        #region Layout

        private void InitializeComponent()
        {
            SuspendLayout();

            messageLabel = new Label
            {
                Name = "messageLabel",
                Text = "Adding the image to the map...",
                AutoSize = true,
                Location = new Point(12, 12)
            };

            progressBar = new ProgressBar
            {
                Name = "progressBar",
                Minimum = 0,
                Maximum = 100,
                Location = new Point(12, 38),
                Size = new Size(360, 23)
            };

            Controls.Add(messageLabel);
            Controls.Add(progressBar);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(384, 75);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProgressBarForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CyviRel Connect";

            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Layout
    }
}
