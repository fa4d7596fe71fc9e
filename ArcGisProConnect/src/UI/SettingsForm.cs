/*
 * Edits every add-in setting except the login in a dialog whose layout is built in code on a fixed
 * grid. Each time the dialog becomes visible, it copies the settings file into its controls
 * through SettingsManager. Save reads the file again, overwrites only the fields the dialog owns,
 * writes it and raises SettingsChanged. Update checks are handed to the listener of
 * CheckForUpdatesEvent, whose answer comes back through SetCheckForUpdatesResponse or
 * SetNewVersionAvailableResponse, marshalled to the UI thread. When shown modelessly, a user close
 * only hides the instance, so the same form can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ArcGISProCommon;
using ArcGis_Pro_Connect.Properties;

namespace ArcGis_Pro_Connect.UI
{
    /// <summary>
    /// Edits the add-in settings other than the login. The settings are read from the settings
    /// file each time the dialog is shown and written back by Save. The module keeps one instance
    /// and shows it again, so closing only hides it.
    /// </summary>
    public class SettingsForm : Form, ISettingsForm
    {
        #region Constants

        /// <summary>
        /// Gap is the margin between groups and around the form.
        /// </summary>
        private const int Gap = 12;
        /// <summary>
        /// ColumnWidth is the width of each of the two group columns.
        /// </summary>
        private const int ColumnWidth = 350;
        /// <summary>
        /// FieldLeft is the x-position of input fields inside a group. Labels and check boxes start
        /// at Gap instead.
        /// </summary>
        private const int FieldLeft = 150;
        /// <summary>
        /// RowHeight is the vertical step between rows, used through RowTop.
        /// </summary>
        private const int RowHeight = 24;

        #endregion Constants

        #region Fields

        private TextBox chimpUrlTextBox;
        private TextBox nodeIdTextBox;
        private TextBox updatesUrlTextBox;
        private CheckBox checkUpdatesCheckBox;
        private Button checkForUpdatesButton;
        private Label checkForUpdatesResponseLabel;
        /// <summary>
        /// Hidden until a newer version is reported, and hidden again by any other response or when
        /// the dialog is shown again.
        /// </summary>
        private LinkLabel downloadLinkLabel;

        private RadioButton overlayAllRadioButton;
        private RadioButton overlaySelectedRadioButton;
        private RadioButton overlayNoneRadioButton;
        private CheckBox overlayOpacityCheckBox;
        private NumericUpDown pointCountLimitNumeric;

        private RadioButton unitsFeetRadioButton;
        private RadioButton unitsMetersRadioButton;
        private CheckBox displayCompassCheckBox;
        private CheckBox displayCountourLinesCheckBox;
        private TextBox majorDistanceTextBox;
        private TextBox majorColorTextBox;
        private TextBox minorDistanceTextBox;
        private TextBox minorColorTextBox;
        private NumericUpDown extractTypeNumeric;
        private CheckBox removeExtractedOverlaysCheckBox;
        private CheckBox removeExtractedCompassCheckBox;
        private CheckBox removeExtractedShotDateCheckBox;

        private CheckBox displayLocationCheckBox;
        private CheckBox displayViewRegionCheckBox;
        private CheckBox displayFootprintCheckBox;
        private CheckBox zoomToPolygonCheckBox;
        private CheckBox rotateMapCheckBox;
        private CheckBox syncImageToMapCheckBox;
        private CheckBox syncMapToImageCheckBox;

        private Button saveButton;
        private Button cancelButton;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsForm"/> class.
        /// </summary>
        public SettingsForm()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Raised after Save has written the settings.
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Raised when the "Check for updates" button is clicked.
        /// </summary>
        public event EventHandler CheckForUpdatesEvent;

        #endregion Events

        #region Public Methods

        /// <summary>
        /// Shows the outcome of an update check and hides the download link. Can be called from
        /// any thread.
        /// </summary>
        /// <param name="response">The text to show.</param>
        public void SetCheckForUpdatesResponse(string response)
        {
            // The update response can arrive from any thread. Invoke runs the change on the UI
            // thread and blocks the caller until it has run.
            RunOnUiThread(() =>
            {
                checkForUpdatesResponseLabel.Text = response;
                // Clears a link left over from an earlier new-version response.
                downloadLinkLabel.Visible = false;
            });
        }

        /// <summary>
        /// Shows the newer version and the link it can be downloaded from. Can be called from any
        /// thread.
        /// </summary>
        /// <param name="version">The newer version.</param>
        public void SetNewVersionAvailableResponse(string version)
        {
            RunOnUiThread(() =>
            {
                checkForUpdatesResponseLabel.Text = Resources.NewVersion + " " + version;
                downloadLinkLabel.Text = Resources.DownloadLink;
                // Removes any earlier or default link first, because a LinkLabel does not accept
                // overlapping link ranges. The new link covers the whole text, and its data is the
                // address that OpenLink opens.
                downloadLinkLabel.Links.Clear();
                downloadLinkLabel.Links.Add(0, Resources.DownloadLink.Length, Resources.DownloadLink);
                downloadLinkLabel.Visible = true;
            });
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Reloads the settings and clears the last update response each time the dialog is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Runs only when the dialog becomes visible. Edits that were not saved are therefore
            // replaced by the file contents the next time the dialog is shown. When there is no
            // file, the defaults are shown.
            if (Visible)
            {
                // An unreadable settings file makes LoadSettings throw, and the exception is not
                // caught here.
                ShowSettings(new SettingsManager().LoadSettings());
                checkForUpdatesResponseLabel.Text = string.Empty;
                downloadLinkLabel.Visible = false;
            }

            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Hides a modeless dialog instead of closing it, so it can be shown again. A modal dialog
        /// is only hidden by closing anyway.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A modal dialog is already only hidden when closed, so only a modeless one needs
            // this. Cancelling the close keeps the instance alive for the next show. Other close
            // reasons, such as the application shutting down, let the close go ahead.
            if (!Modal && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }

            // The base class is called after Cancel is set, so FormClosing handlers see the
            // cancelled close.
            base.OnFormClosing(e);
        }

        #endregion Protected Methods

        #region Private Methods

        private void ShowSettings(Settings settings)
        {
            chimpUrlTextBox.Text = settings.ChimpUrl;
            nodeIdTextBox.Text = settings.NodeId;
            updatesUrlTextBox.Text = settings.UpdatesUrl;
            checkUpdatesCheckBox.Checked = settings.CheckUpdates;

            // OverlayAll wins over OverlaySelected, and OverlayNone is not read at all, so exactly
            // one radio button ends up checked. For example, all three flags false checks None,
            // and both OverlayAll and OverlaySelected true checks All.
            overlayAllRadioButton.Checked = settings.OverlayAll;
            overlaySelectedRadioButton.Checked = !settings.OverlayAll && settings.OverlaySelected;
            overlayNoneRadioButton.Checked = !settings.OverlayAll && !settings.OverlaySelected;
            overlayOpacityCheckBox.Checked = settings.OverlayOpacity;
            // Clamped to the control's range of 0 to 1,000,000. A stored value of 2,000,000 is
            // shown as 1,000,000 and saved that way.
            SetNumericValue(pointCountLimitNumeric, settings.PointCountLimit);

            // Only 1 means feet. Any other stored value, such as 2, shows Meters and is saved back
            // as 0.
            unitsFeetRadioButton.Checked = settings.Units == 1;
            unitsMetersRadioButton.Checked = settings.Units != 1;
            displayCompassCheckBox.Checked = settings.DisplayCompass;
            displayCountourLinesCheckBox.Checked = settings.DisplayCountourLines;
            majorDistanceTextBox.Text = settings.MajorDistance;
            majorColorTextBox.Text = settings.MajorColor;
            minorDistanceTextBox.Text = settings.MinorDistance;
            minorColorTextBox.Text = settings.MinorColor;
            // Clamped to the control's range of 0 to 9.
            SetNumericValue(extractTypeNumeric, settings.ExtractType);
            removeExtractedOverlaysCheckBox.Checked = settings.RemoveExtractedOverlays;
            removeExtractedCompassCheckBox.Checked = settings.RemoveExtractedCompass;
            removeExtractedShotDateCheckBox.Checked = settings.RemoveExtractedShotDate;

            displayLocationCheckBox.Checked = settings.DisplayLocation;
            displayViewRegionCheckBox.Checked = settings.DisplayViewRegion;
            displayFootprintCheckBox.Checked = settings.DisplayFootprint;
            zoomToPolygonCheckBox.Checked = settings.ZoomToPolygon;
            rotateMapCheckBox.Checked = settings.RotateMap;
            syncImageToMapCheckBox.Checked = settings.SyncImageToMap;
            syncMapToImageCheckBox.Checked = settings.SyncMapToImage;
        }

        /// <summary>
        /// Writes every field the dialog shows into the given object. Fields it does not show, such
        /// as RememberMe, UserName and Password, are left as they are.
        /// </summary>
        private void ReadSettings(Settings settings)
        {
            settings.ChimpUrl = chimpUrlTextBox.Text;
            settings.NodeId = nodeIdTextBox.Text;
            settings.UpdatesUrl = updatesUrlTextBox.Text;
            settings.CheckUpdates = checkUpdatesCheckBox.Checked;

            // Because ShowSettings always checks exactly one overlay radio button, exactly one of
            // the three flags is saved as true.
            settings.OverlayAll = overlayAllRadioButton.Checked;
            settings.OverlaySelected = overlaySelectedRadioButton.Checked;
            settings.OverlayNone = overlayNoneRadioButton.Checked;
            settings.OverlayOpacity = overlayOpacityCheckBox.Checked;
            // The cast cannot overflow, because the control's value stays between 0 and 1,000,000.
            settings.PointCountLimit = (int) pointCountLimitNumeric.Value;

            settings.Units = (short) (unitsFeetRadioButton.Checked ? 1 : 0);
            settings.DisplayCompass = displayCompassCheckBox.Checked;
            settings.DisplayCountourLines = displayCountourLinesCheckBox.Checked;
            settings.MajorDistance = majorDistanceTextBox.Text;
            settings.MajorColor = majorColorTextBox.Text;
            settings.MinorDistance = minorDistanceTextBox.Text;
            settings.MinorColor = minorColorTextBox.Text;
            settings.ExtractType = (int) extractTypeNumeric.Value;
            settings.RemoveExtractedOverlays = removeExtractedOverlaysCheckBox.Checked;
            settings.RemoveExtractedCompass = removeExtractedCompassCheckBox.Checked;
            settings.RemoveExtractedShotDate = removeExtractedShotDateCheckBox.Checked;

            settings.DisplayLocation = displayLocationCheckBox.Checked;
            settings.DisplayViewRegion = displayViewRegionCheckBox.Checked;
            settings.DisplayFootprint = displayFootprintCheckBox.Checked;
            settings.ZoomToPolygon = zoomToPolygonCheckBox.Checked;
            settings.RotateMap = rotateMapCheckBox.Checked;
            settings.SyncImageToMap = syncImageToMapCheckBox.Checked;
            settings.SyncMapToImage = syncMapToImageCheckBox.Checked;
        }

        /// <summary>
        /// The settings file is read again before writing, so a login saved while the dialog was
        /// open is kept.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // The file is loaded, changed and saved in that order. If either step throws, the
            // error is shown, the dialog stays open and SettingsChanged is not raised.
            try
            {
                var manager = new SettingsManager();
                Settings settings = manager.LoadSettings();
                ReadSettings(settings);
                manager.SaveSettings(settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Raised only after a successful write, so listeners that reload the file see the new
            // values.
            SettingsChanged?.Invoke(this, EventArgs.Empty);
            // On a modal dialog, setting DialogResult already closes it and ShowDialog returns OK.
            // Close covers the modeless case, where OnFormClosing turns it into a hide.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Edits are discarded simply by not writing them. The next show reloads the file
            // anyway.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void CheckForUpdatesButton_Click(object sender, EventArgs e)
        {
            CheckForUpdatesEvent?.Invoke(this, EventArgs.Empty);
        }

        private void RunOnUiThread(Action action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// NumericUpDown throws ArgumentOutOfRangeException for a Value outside Minimum to Maximum,
        /// so the value is clamped first.
        /// </summary>
        private static void SetNumericValue(NumericUpDown numeric, decimal value)
        {
            numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, value));
        }

        #endregion Private Methods

        #region Layout

        /// <summary>
        /// Controls that hold a setting are named after its Settings property. The connection group
        /// at (12, 12) spans both columns: 2 × 350 + 12 = 712 wide, ending at y = 198, so the
        /// columns start at 210. The left column holds overlays (210 to 382) and then the map group
        /// (394 to 590). The viewer group at x = 374 stretches to the map group's bottom, ending at
        /// x = 724. The Save and Cancel buttons sit right-aligned at y = 602, giving a client size
        /// of 736 × 640. Viewer check boxes start at row 3 because the units group occupies y = 20
        /// to 70, and RowTop(3) = 94 is the first row below it.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            // Connection
            var connectionGroup = CreateGroup("Connection", Gap, Gap, 2 * ColumnWidth + Gap, 186);
            AddLabel(connectionGroup, "Viewer URL:", 0);
            chimpUrlTextBox = AddTextBox(connectionGroup, nameof(Settings.ChimpUrl), 0, 540);
            AddLabel(connectionGroup, "Node ID:", 1);
            nodeIdTextBox = AddTextBox(connectionGroup, nameof(Settings.NodeId), 1, 200);
            AddLabel(connectionGroup, "Updates URL:", 2);
            updatesUrlTextBox = AddTextBox(connectionGroup, nameof(Settings.UpdatesUrl), 2, 540);
            checkUpdatesCheckBox = AddCheckBox(connectionGroup, nameof(Settings.CheckUpdates),
                "Check for updates automatically", 3);

            checkForUpdatesButton = new Button
            {
                Name = "checkForUpdatesButton",
                Text = "Check for updates",
                Location = new Point(Gap, 24 + 4 * RowHeight + 4),
                Size = new Size(FieldLeft - 2 * Gap + 10, 26),
                UseVisualStyleBackColor = true
            };
            checkForUpdatesButton.Click += CheckForUpdatesButton_Click;
            connectionGroup.Controls.Add(checkForUpdatesButton);

            checkForUpdatesResponseLabel = new Label
            {
                Name = "checkForUpdatesResponse",
                AutoSize = true,
                Location = new Point(FieldLeft, 24 + 4 * RowHeight + 10)
            };
            connectionGroup.Controls.Add(checkForUpdatesResponseLabel);

            downloadLinkLabel = new LinkLabel
            {
                Name = "downloadLink",
                AutoSize = true,
                Location = new Point(FieldLeft, 24 + 5 * RowHeight + 14),
                Visible = false
            };
            downloadLinkLabel.LinkClicked += CustomMessageBox.OpenLink;
            connectionGroup.Controls.Add(downloadLinkLabel);

            int columnTop = connectionGroup.Bottom + Gap;

            // Overlays
            var overlaysGroup = CreateGroup("Map features on the image", Gap, columnTop, ColumnWidth, 172);
            overlayAllRadioButton = AddRadioButton(overlaysGroup, nameof(Settings.OverlayAll),
                "All visible features", Gap, RowTop(0));
            overlaySelectedRadioButton = AddRadioButton(overlaysGroup, nameof(Settings.OverlaySelected),
                "Selected features only", Gap, RowTop(1));
            overlayNoneRadioButton = AddRadioButton(overlaysGroup, nameof(Settings.OverlayNone),
                "No features", Gap, RowTop(2));
            overlayOpacityCheckBox = AddCheckBox(overlaysGroup, nameof(Settings.OverlayOpacity),
                "Fill polygons", 3);
            AddLabel(overlaysGroup, "Point count limit:", 4);
            pointCountLimitNumeric = AddNumeric(overlaysGroup, nameof(Settings.PointCountLimit), 4, 1000000);

            // Map
            var mapGroup = CreateGroup("Map", Gap, overlaysGroup.Bottom + Gap, ColumnWidth, 196);
            displayLocationCheckBox = AddCheckBox(mapGroup, nameof(Settings.DisplayLocation),
                "Show the image location", 0);
            displayViewRegionCheckBox = AddCheckBox(mapGroup, nameof(Settings.DisplayViewRegion),
                "Show the view region", 1);
            displayFootprintCheckBox = AddCheckBox(mapGroup, nameof(Settings.DisplayFootprint),
                "Show the image footprint", 2);
            zoomToPolygonCheckBox = AddCheckBox(mapGroup, nameof(Settings.ZoomToPolygon),
                "Move the map to the image footprint", 3);
            rotateMapCheckBox = AddCheckBox(mapGroup, nameof(Settings.RotateMap),
                "Rotate the map with the image", 4);
            syncImageToMapCheckBox = AddCheckBox(mapGroup, nameof(Settings.SyncImageToMap),
                "Move the image when the map moves", 5);
            syncMapToImageCheckBox = AddCheckBox(mapGroup, nameof(Settings.SyncMapToImage),
                "Move the map when the image view moves", 6);

            // Viewer
            int viewerLeft = Gap + ColumnWidth + Gap;
            var viewerGroup = CreateGroup("Viewer", viewerLeft, columnTop, ColumnWidth, mapGroup.Bottom - columnTop);

            var unitsGroup = new GroupBox
            {
                Name = nameof(Settings.Units),
                Text = "Units",
                Location = new Point(Gap, 20),
                Size = new Size(ColumnWidth - 2 * Gap, 50)
            };
            viewerGroup.Controls.Add(unitsGroup);
            unitsFeetRadioButton = AddRadioButton(unitsGroup, "UnitsFeet", "Feet", Gap, 20);
            unitsMetersRadioButton = AddRadioButton(unitsGroup, "UnitsMeters", "Meters", FieldLeft, 20);

            displayCompassCheckBox = AddCheckBox(viewerGroup, nameof(Settings.DisplayCompass),
                "Show the compass", 3);
            displayCountourLinesCheckBox = AddCheckBox(viewerGroup, nameof(Settings.DisplayCountourLines),
                "Show contour lines", 4);
            AddLabel(viewerGroup, "Major interval:", 5);
            majorDistanceTextBox = AddTextBox(viewerGroup, nameof(Settings.MajorDistance), 5, 80);
            AddLabel(viewerGroup, "Major line color:", 6);
            majorColorTextBox = AddTextBox(viewerGroup, nameof(Settings.MajorColor), 6, 80);
            AddLabel(viewerGroup, "Minor interval:", 7);
            minorDistanceTextBox = AddTextBox(viewerGroup, nameof(Settings.MinorDistance), 7, 80);
            AddLabel(viewerGroup, "Minor line color:", 8);
            minorColorTextBox = AddTextBox(viewerGroup, nameof(Settings.MinorColor), 8, 80);
            AddLabel(viewerGroup, "Extract type:", 9);
            extractTypeNumeric = AddNumeric(viewerGroup, nameof(Settings.ExtractType), 9, 9);
            removeExtractedOverlaysCheckBox = AddCheckBox(viewerGroup, nameof(Settings.RemoveExtractedOverlays),
                "Remove overlays from extracted images", 10);
            removeExtractedCompassCheckBox = AddCheckBox(viewerGroup, nameof(Settings.RemoveExtractedCompass),
                "Remove the compass from extracted images", 11);
            removeExtractedShotDateCheckBox = AddCheckBox(viewerGroup, nameof(Settings.RemoveExtractedShotDate),
                "Remove the shot date from extracted images", 12);

            // Buttons
            int right = viewerGroup.Right;
            cancelButton = new Button
            {
                Name = "cancelButton",
                Text = "Cancel",
                Size = new Size(80, 26),
                Location = new Point(right - 80, mapGroup.Bottom + Gap),
                UseVisualStyleBackColor = true
            };
            cancelButton.Click += CancelButton_Click;

            saveButton = new Button
            {
                Name = "saveButton",
                Text = "Save",
                Size = new Size(80, 26),
                Location = new Point(right - 80 - 8 - 80, mapGroup.Bottom + Gap),
                UseVisualStyleBackColor = true
            };
            saveButton.Click += SaveButton_Click;

            Controls.Add(connectionGroup);
            Controls.Add(overlaysGroup);
            Controls.Add(mapGroup);
            Controls.Add(viewerGroup);
            Controls.Add(saveButton);
            Controls.Add(cancelButton);

            AcceptButton = saveButton;
            CancelButton = cancelButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(right + Gap, cancelButton.Bottom + Gap);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SettingsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CyviRel Connect Settings";

            ResumeLayout(false);
            PerformLayout();
        }

        private static GroupBox CreateGroup(string text, int x, int y, int width, int height)
        {
            return new GroupBox
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(width, height)
            };
        }

        /// <summary>
        /// The 22 pixels leave room for the group caption. For example, row 4 starts at 22 + 4 × 24
        /// = 118.
        /// </summary>
        private static int RowTop(int row)
        {
            return 22 + row * RowHeight;
        }

        /// <summary>
        /// The 3-pixel offset lines the label text up with the 20-pixel-high field in the same row.
        /// </summary>
        private static void AddLabel(Control parent, string text, int row)
        {
            parent.Controls.Add(new Label
            {
                Text = text,
                AutoSize = true,
                Location = new Point(Gap, RowTop(row) + 3)
            });
        }

        private static TextBox AddTextBox(Control parent, string name, int row, int width)
        {
            var textBox = new TextBox
            {
                Name = name,
                Location = new Point(FieldLeft, RowTop(row)),
                Size = new Size(width, 20)
            };
            parent.Controls.Add(textBox);
            return textBox;
        }

        private static CheckBox AddCheckBox(Control parent, string name, string text, int row)
        {
            var checkBox = new CheckBox
            {
                Name = name,
                Text = text,
                AutoSize = true,
                Location = new Point(Gap, RowTop(row)),
                UseVisualStyleBackColor = true
            };
            parent.Controls.Add(checkBox);
            return checkBox;
        }

        /// <summary>
        /// Takes coordinates instead of a row so the feet and meters buttons can sit side by side.
        /// Radio buttons in the same parent clear each other when one is checked.
        /// </summary>
        private static RadioButton AddRadioButton(Control parent, string name, string text, int x, int y)
        {
            var radioButton = new RadioButton
            {
                Name = name,
                Text = text,
                AutoSize = true,
                Location = new Point(x, y),
                UseVisualStyleBackColor = true
            };
            parent.Controls.Add(radioButton);
            return radioButton;
        }

        /// <summary>
        /// The range 0 to maximum set here is what SetNumericValue clamps stored values to.
        /// </summary>
        private static NumericUpDown AddNumeric(Control parent, string name, int row, int maximum)
        {
            var numeric = new NumericUpDown
            {
                Name = name,
                Minimum = 0,
                Maximum = maximum,
                Location = new Point(FieldLeft, RowTop(row)),
                Size = new Size(80, 20)
            };
            parent.Controls.Add(numeric);
            return numeric;
        }

        #endregion Layout
    }
}
