using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// Advanced settings: the whole settings file (IniFile.path) as plain text. OK writes the text
    /// back and closes with DialogResult.OK; Cancel, Escape or the close box leave the file as it
    /// was. A missing file starts as an empty text and is created by OK.
    /// </summary>
    public class AdvSetting : Form
    {
        private readonly TextBox tbContent;
        private readonly Button btnSubmit;
        private readonly Button btnCancel;

        public AdvSetting()
        {
            tbContent = new TextBox();
            btnSubmit = new Button();
            btnCancel = new Button();
            SuspendLayout();

            int margin = 12;
            Size client = new Size(600, 420);
            Size button_size = new Size(75, 23);

            btnSubmit.Text = Lang.t("BtnSubmit");
            btnSubmit.Size = button_size;
            btnSubmit.Location = new Point(client.Width - margin - button_size.Width, client.Height - margin - button_size.Height);
            btnSubmit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSubmit.TabIndex = 1;
            btnSubmit.UseVisualStyleBackColor = true;
            btnSubmit.Click += new EventHandler(btnSubmit_Click);

            btnCancel.Text = Lang.t("BtnCancel");
            btnCancel.Size = button_size;
            btnCancel.Location = new Point(btnSubmit.Left - 6 - button_size.Width, btnSubmit.Top);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.TabIndex = 2;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.DialogResult = DialogResult.Cancel;

            tbContent.Multiline = true;
            tbContent.AcceptsReturn = true;
            tbContent.AcceptsTab = true;
            tbContent.WordWrap = false;
            tbContent.ScrollBars = ScrollBars.Both;
            tbContent.Font = new Font(FontFamily.GenericMonospace, 10F);
            tbContent.Location = new Point(margin, margin);
            tbContent.Size = new Size(client.Width - margin * 2, btnSubmit.Top - margin - margin);
            tbContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbContent.TabIndex = 0;

            AutoScaleMode = AutoScaleMode.None;
            ClientSize = client;
            Controls.Add(tbContent);
            Controls.Add(btnSubmit);
            Controls.Add(btnCancel);
            // Enter belongs to the text box; only Escape has a form-wide meaning.
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            // The Setting dialog that opens this one is top-most, so this one must be as well to
            // appear above it.
            TopMost = true;
            Text = Lang.t("AdvanceSetting");
            ResumeLayout(false);

            tbContent.Text = read_settings_file();
            tbContent.Select(0, 0);
        }

        /// <summary>
        /// The settings file with its line ends made native; a missing file gives an empty text.
        /// </summary>
        private static string read_settings_file()
        {
            if (!File.Exists(IniFile.path))
            {
                return string.Empty;
            }
            string text = File.ReadAllText(IniFile.path);
            return text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Writes the text over the settings file (UTF-8 without a byte order mark, which the
        /// profile-string reader would take as part of the first section name) and closes with OK.
        /// </summary>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            File.WriteAllText(IniFile.path, tbContent.Text);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
