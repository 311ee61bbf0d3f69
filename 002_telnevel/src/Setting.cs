/*
 * Presents a dialog that loads the program's current options from AppSetting into checkboxes, a
 * filename box and a hotkey editor, and writes them back only when Submit passes its check.
 * Setting_Load copies each stored value into its control, btnSubmit_Click copies them back in the
 * same pairs and then restarts the hotkey service, and Cancel closes without writing. The hotkey
 * key is stored as a key name but shown with a localized label for Space, so load and submit
 * translate it in opposite directions. The advanced-settings button appears only when an ini flag
 * turns it on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace telnevel
{
	public class Setting : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSubmit;
        /// <summary>
        /// The modifier toggles; their Checked state holds whether each modifier is part of the
        /// screenshot hotkey.
        /// </summary>
        private NoteLabelCode lcCtrl;
        private NoteLabelCode lcAlt;
        private NoteLabelCode lcShift;
		/// <summary>
		/// Holds the letters A to Z plus one localized entry that stands for the Space key.
		/// </summary>
		private System.Windows.Forms.ComboBox cbAlphabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox cbAutoSave;
		private System.Windows.Forms.TextBox tbAutoSaveFilename;
		private System.Windows.Forms.Button btnAutoSaveBrowser;
		private System.Windows.Forms.CheckBox cbRemenberRegion;
		private System.Windows.Forms.CheckBox cbShowColor;
        private System.Windows.Forms.CheckBox cbScaleAnnotationsWithDpi;
        private System.Windows.Forms.CheckBox cbTelemetry;
        private System.Windows.Forms.CheckBox cbScreenshotHotKey;
        /// <summary>
        /// Stays empty until Submit rejects a hotkey with no Ctrl or Alt.
        /// </summary>
        private System.Windows.Forms.Label lbError;
        private ControlLine controlLine1;
        private NoteLabelCode lcWin;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnAdvSetting;
        private ControlLine controlLine2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Setting()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Set after InitializeComponent so it replaces the font the designer code assigned.
			this.Font = SystemFonts.MessageBoxFont;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent in this class never creates components, so it stays null and
				// this check skips it.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbAlphabel = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbAutoSave = new System.Windows.Forms.CheckBox();
            this.tbAutoSaveFilename = new System.Windows.Forms.TextBox();
            this.btnAutoSaveBrowser = new System.Windows.Forms.Button();
            this.cbRemenberRegion = new System.Windows.Forms.CheckBox();
            this.cbShowColor = new System.Windows.Forms.CheckBox();
            this.cbScaleAnnotationsWithDpi = new System.Windows.Forms.CheckBox();
            this.cbTelemetry = new System.Windows.Forms.CheckBox();
            this.cbScreenshotHotKey = new System.Windows.Forms.CheckBox();
            this.lbError = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnAdvSetting = new System.Windows.Forms.Button();
            this.controlLine2 = new ControlLine();
            this.lcWin = new NoteLabelCode();
            this.lcCtrl = new NoteLabelCode();
            this.lcAlt = new NoteLabelCode();
            this.lcShift = new NoteLabelCode();
            this.controlLine1 = new ControlLine();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSubmit
            // 
            this.btnSubmit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSubmit.Location = new System.Drawing.Point(432, 293);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(75, 23);
            this.btnSubmit.TabIndex = 2;
            this.btnSubmit.Text = Lang.t("BtnSubmit");
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(351, 293);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = Lang.t("BtnCancel");
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Location = new System.Drawing.Point(-3, -4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(552, 67);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // cbAlphabel
            // 
            this.cbAlphabel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAlphabel.FormattingEnabled = true;
            this.cbAlphabel.Items.AddRange(new object[] {
            "A",
            "B",
            "C",
            "D",
            "E",
            "F",
            "G",
            "H",
            "I",
            "J",
            "K",
            "L",
            "M",
            "N",
            "O",
            "P",
            "Q",
            "R",
            "S",
            "T",
            "U",
            "V",
            "W",
            "X",
            "Y",
            "Z",
            Lang.t("SpaceKey")});
            this.cbAlphabel.Location = new System.Drawing.Point(276, 93);
            this.cbAlphabel.Name = "cbAlphabel";
            this.cbAlphabel.Size = new System.Drawing.Size(116, 20);
            this.cbAlphabel.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(145, 97);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(11, 12);
            this.label1.TabIndex = 8;
            this.label1.Text = "+";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(181, 97);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 12);
            this.label2.TabIndex = 9;
            this.label2.Text = "+";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(229, 97);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(11, 12);
            this.label3.TabIndex = 11;
            this.label3.Text = "+";
            // 
            // cbAutoSave
            // 
            this.cbAutoSave.AutoSize = true;
            this.cbAutoSave.Location = new System.Drawing.Point(17, 197);
            this.cbAutoSave.Name = "cbAutoSave";
            this.cbAutoSave.Size = new System.Drawing.Size(96, 16);
            this.cbAutoSave.TabIndex = 12;
            this.cbAutoSave.Text = Lang.t("AutoSaveText");
            this.cbAutoSave.UseVisualStyleBackColor = true;
            this.cbAutoSave.CheckedChanged += new System.EventHandler(this.cbAutoSave_CheckedChanged);
            // 
            // tbAutoSaveFilename
            // 
            this.tbAutoSaveFilename.BackColor = System.Drawing.Color.White;
            this.tbAutoSaveFilename.Location = new System.Drawing.Point(17, 217);
            this.tbAutoSaveFilename.Name = "tbAutoSaveFilename";
            this.tbAutoSaveFilename.ReadOnly = true;
            this.tbAutoSaveFilename.Size = new System.Drawing.Size(390, 21);
            this.tbAutoSaveFilename.TabIndex = 14;
            // 
            // btnAutoSaveBrowser
            // 
            this.btnAutoSaveBrowser.Location = new System.Drawing.Point(413, 216);
            this.btnAutoSaveBrowser.Name = "btnAutoSaveBrowser";
            this.btnAutoSaveBrowser.Size = new System.Drawing.Size(75, 23);
            this.btnAutoSaveBrowser.TabIndex = 15;
            this.btnAutoSaveBrowser.Text = Lang.t("BtnBrowser");
            this.btnAutoSaveBrowser.UseVisualStyleBackColor = true;
            this.btnAutoSaveBrowser.Click += new System.EventHandler(this.btnAutoSaveBrowser_Click);
            // 
            // cbRemenberRegion
            // 
            this.cbRemenberRegion.AutoSize = true;
            this.cbRemenberRegion.Location = new System.Drawing.Point(17, 129);
            this.cbRemenberRegion.Name = "cbRemenberRegion";
            this.cbRemenberRegion.Size = new System.Drawing.Size(108, 16);
            this.cbRemenberRegion.TabIndex = 18;
            this.cbRemenberRegion.Text = Lang.t("RememberRegion");
            this.cbRemenberRegion.UseVisualStyleBackColor = true;
            // 
            // cbShowColor
            // 
            this.cbShowColor.AutoSize = true;
            this.cbShowColor.Location = new System.Drawing.Point(17, 162);
            this.cbShowColor.Name = "cbShowColor";
            this.cbShowColor.Size = new System.Drawing.Size(78, 16);
            this.cbShowColor.TabIndex = 19;
            this.cbShowColor.Text = Lang.t("ShowColor");
            this.cbShowColor.UseVisualStyleBackColor = true;
            // 
            // cbScaleAnnotationsWithDpi
            // 
            this.cbScaleAnnotationsWithDpi.AutoSize = true;
            this.cbScaleAnnotationsWithDpi.Location = new System.Drawing.Point(145, 162);
            this.cbScaleAnnotationsWithDpi.Name = "cbScaleAnnotationsWithDpi";
            this.cbScaleAnnotationsWithDpi.Size = new System.Drawing.Size(252, 16);
            this.cbScaleAnnotationsWithDpi.TabIndex = 31;
            this.cbScaleAnnotationsWithDpi.Text = Lang.t("ScaleAnnotationsWithDpi");
            this.cbScaleAnnotationsWithDpi.UseVisualStyleBackColor = true;
            // 
            // cbTelemetry
            // 
            this.cbTelemetry.AutoSize = true;
            this.cbTelemetry.Location = new System.Drawing.Point(17, 247);
            this.cbTelemetry.Name = "cbTelemetry";
            this.cbTelemetry.Size = new System.Drawing.Size(300, 16);
            this.cbTelemetry.TabIndex = 30;
            this.cbTelemetry.Text = Lang.t("AnonymousTelemetry");
            this.cbTelemetry.UseVisualStyleBackColor = true;
            // 
            // cbScreenshotHotKey
            // 
            this.cbScreenshotHotKey.AutoSize = true;
            this.cbScreenshotHotKey.Location = new System.Drawing.Point(17, 95);
            this.cbScreenshotHotKey.Name = "cbScreenshotHotKey";
            this.cbScreenshotHotKey.Size = new System.Drawing.Size(132, 16);
            this.cbScreenshotHotKey.TabIndex = 20;
            this.cbScreenshotHotKey.Text = Lang.t("ScreenshotShortcut");
            this.cbScreenshotHotKey.UseVisualStyleBackColor = true;
            this.cbScreenshotHotKey.CheckedChanged += new System.EventHandler(this.cbScreenshotHotKey_CheckedChanged);
            // 
            // lbError
            // 
            this.lbError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.lbError.AutoSize = true;
            this.lbError.ForeColor = System.Drawing.Color.Red;
            this.lbError.Location = new System.Drawing.Point(9, 282);
            this.lbError.Name = "lbError";
            this.lbError.Size = new System.Drawing.Size(0, 12);
            this.lbError.TabIndex = 25;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(265, 97);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(11, 12);
            this.label4.TabIndex = 27;
            this.label4.Text = "+";
            // 
            // btnAdvSetting
            // 
            this.btnAdvSetting.Location = new System.Drawing.Point(17, 295);
            this.btnAdvSetting.Name = "btnAdvSetting";
            this.btnAdvSetting.Size = new System.Drawing.Size(75, 23);
            this.btnAdvSetting.TabIndex = 28;
            this.btnAdvSetting.Text = Lang.t("AdvanceSetting");
            this.btnAdvSetting.UseVisualStyleBackColor = true;
            this.btnAdvSetting.Visible = false;
            this.btnAdvSetting.Click += new System.EventHandler(this.btnAdvSetting_Click);
            // 
            // controlLine2
            // 
            this.controlLine2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.controlLine2.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.controlLine2.Location = new System.Drawing.Point(-470, 280);
            this.controlLine2.Margin = new System.Windows.Forms.Padding(0);
            this.controlLine2.MaximumSize = new System.Drawing.Size(3800, 2);
            this.controlLine2.Name = "controlLine2";
            this.controlLine2.Size = new System.Drawing.Size(1052, 2);
            this.controlLine2.TabIndex = 29;
            // 
            // lcWin
            // 
            this.lcWin.AutoSize = true;
            this.lcWin.Checked = false;
            this.lcWin.Location = new System.Drawing.Point(240, 96);
            this.lcWin.Name = "lcWin";
            this.lcWin.Padding = new System.Windows.Forms.Padding(1);
            this.lcWin.Size = new System.Drawing.Size(25, 14);
            this.lcWin.TabIndex = 26;
            this.lcWin.Text = "Win";
            // 
            // lcCtrl
            // 
            this.lcCtrl.AutoSize = true;
            this.lcCtrl.Checked = false;
            this.lcCtrl.Location = new System.Drawing.Point(114, 96);
            this.lcCtrl.Name = "lcCtrl";
            this.lcCtrl.Padding = new System.Windows.Forms.Padding(1);
            this.lcCtrl.Size = new System.Drawing.Size(31, 14);
            this.lcCtrl.TabIndex = 12;
            this.lcCtrl.Text = "Ctrl";
            // 
            // lcAlt
            // 
            this.lcAlt.AutoSize = true;
            this.lcAlt.Checked = false;
            this.lcAlt.Location = new System.Drawing.Point(156, 96);
            this.lcAlt.Name = "lcAlt";
            this.lcAlt.Padding = new System.Windows.Forms.Padding(1);
            this.lcAlt.Size = new System.Drawing.Size(25, 14);
            this.lcAlt.TabIndex = 13;
            this.lcAlt.Text = "Alt";
            // 
            // lcShift
            // 
            this.lcShift.AutoSize = true;
            this.lcShift.Checked = false;
            this.lcShift.Location = new System.Drawing.Point(192, 96);
            this.lcShift.Name = "lcShift";
            this.lcShift.Padding = new System.Windows.Forms.Padding(1);
            this.lcShift.Size = new System.Drawing.Size(37, 14);
            this.lcShift.TabIndex = 14;
            this.lcShift.Text = "Shift";
            // 
            // controlLine1
            // 
            this.controlLine1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.controlLine1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.controlLine1.Location = new System.Drawing.Point(0, 0);
            this.controlLine1.Margin = new System.Windows.Forms.Padding(0);
            this.controlLine1.MaximumSize = new System.Drawing.Size(3800, 2);
            this.controlLine1.Name = "controlLine1";
            this.controlLine1.Size = new System.Drawing.Size(582, 2);
            this.controlLine1.TabIndex = 15;
            // 
            // Setting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(519, 330);
            this.Controls.Add(this.cbTelemetry);
            this.Controls.Add(this.cbScaleAnnotationsWithDpi);
            this.Controls.Add(this.controlLine2);
            this.Controls.Add(this.btnAdvSetting);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lcWin);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cbAlphabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lcCtrl);
            this.Controls.Add(this.lcAlt);
            this.Controls.Add(this.lcShift);
            this.Controls.Add(this.controlLine1);
            this.Controls.Add(this.cbAutoSave);
            this.Controls.Add(this.tbAutoSaveFilename);
            this.Controls.Add(this.btnAutoSaveBrowser);
            this.Controls.Add(this.cbRemenberRegion);
            this.Controls.Add(this.cbShowColor);
            this.Controls.Add(this.cbScreenshotHotKey);
            this.Controls.Add(this.lbError);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Setting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Lang.t("SettingTitle");
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Setting_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void Setting_Load(object sender, System.EventArgs e)
		{
			cbAutoSave.Checked = AppSetting.AutoSaveEnable;
			cbShowColor.Checked = AppSetting.ShowColorNameEnable;
            cbTelemetry.Checked = AppSetting.TelemetryEnabled;
			cbRemenberRegion.Checked = AppSetting.RemenberRegionEnable;
            cbScaleAnnotationsWithDpi.Checked = AppSetting.ScaleAnnotationsWithDpi;
			tbAutoSaveFilename.Text = AppSetting.AutoSaveFilename;
            cbScreenshotHotKey.Checked = AppSetting.HotKeyEnable;
			lcCtrl.Checked = AppSetting.ScreenshotHotKey.Ctrl;
			lcAlt.Checked = AppSetting.ScreenshotHotKey.Alt;
			lcShift.Checked = AppSetting.ScreenshotHotKey.Shift;
            lcWin.Checked = AppSetting.ScreenshotHotKey.Win;
			// Space is stored under its key name, so it is swapped for the localized label to
			// match the last combo item; letters pass through unchanged.
			cbAlphabel.Text = AppSetting.ScreenshotHotKey.Alphabel.ToString().Replace("Space", Lang.t("SpaceKey"));
			// Same rule as cbAutoSave_CheckedChanged, applied once here because setting Checked to
			// its current value raises no change event.
			if(cbAutoSave.Checked == true){
				tbAutoSaveFilename.Enabled = true;
				btnAutoSaveBrowser.Enabled = true;
			}else{
				tbAutoSaveFilename.Enabled = false;
				btnAutoSaveBrowser.Enabled = false;
			}

			// A missing key counts as false, so the advanced button stays hidden unless the ini
			// file enables it.
			if(IniFile.ReadBoolValue("Advance","Enable",false) == true)
			{
				btnAdvSetting.Visible = true;
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void cbAutoSave_CheckedChanged(object sender, System.EventArgs e)
		{
			if(cbAutoSave.Checked == true){
				tbAutoSaveFilename.Enabled = true;
				btnAutoSaveBrowser.Enabled = true;
			}else{
				tbAutoSaveFilename.Enabled = false;
				btnAutoSaveBrowser.Enabled = false;
			}
		}

		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			//检查多键
			if(!lcAlt.Checked && !lcCtrl.Checked)
			{
				// The dialog stays open with nothing saved; Shift or Win alone is not enough, and
				// at least one of Ctrl or Alt must be checked.
				lbError.Text = Lang.t("HotKeyModifierRequired");
				return;
			}
			AppSetting.AutoSaveEnable = cbAutoSave.Checked;
			AppSetting.ShowColorNameEnable = cbShowColor.Checked;
            AppSetting.TelemetryEnabled = cbTelemetry.Checked;
            TelemetryClient.SetEnabled(cbTelemetry.Checked);
			AppSetting.RemenberRegionEnable = cbRemenberRegion.Checked;
            AppSetting.ScaleAnnotationsWithDpi = cbScaleAnnotationsWithDpi.Checked;
			AppSetting.AutoSaveFilename = tbAutoSaveFilename.Text;
            AppSetting.HotKeyEnable = cbScreenshotHotKey.Checked;
			// Reverses the Space translation from Setting_Load so AppSetting gets the key name,
			// for example the localized Space label becomes "Space".
			AppSetting.ScreenshotHotKey = new AppSetting.ShortcutKey(lcCtrl.Checked,lcAlt.Checked,lcShift.Checked, lcWin.Checked, cbAlphabel.Text.Replace(Lang.t("SpaceKey"), "Space"));
            try
            {
                // Runs only after the new hotkey has been stored in AppSetting.
                restart_key_map_service();
            }
            catch (Exception ex)
            {
                // A failed restart is only reported; the settings above stay saved and the dialog
                // still closes.
                System.Windows.Forms.MessageBox.Show(ex.Message, Lang.t("ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // The refresh is skipped when no main form exists.
            if (App.MainForm != null)
            {
                NoteManager.ActivityNote.Refresh();
                App.MainForm.Invalidate(true);
            }
			this.Close();
		}

        private void restart_key_map_service()
        {
            HotKeyServiceController.Restart();
        }

		private void btnAutoSaveBrowser_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            sfd.FileName = Lang.t("FileNamePrefix");
            sfd.Filter = Lang.t("AutoSaveFileFilter");
			if (sfd.ShowDialog()==DialogResult.OK)
			{
				// The chosen path is written to AppSetting at once, not deferred to Submit.
				AppSetting.AutoSaveFilename = sfd.FileName;
				tbAutoSaveFilename.Text = AppSetting.AutoSaveFilename;
			}
		}

        private void cbScreenshotHotKey_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void btnAdvSetting_Click(object sender, EventArgs e)
        {
            using (AdvSetting dlg = new AdvSetting())
            {
                dlg.ShowDialog();
            }
        }
	}
}
