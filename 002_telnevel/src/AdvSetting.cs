using System;
using System.Drawing;
using System.IO;
using System.Text;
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

        /// <summary>
        /// Encoding the file was read with, so OK writes it back the same way. A byte order mark
        /// decides it; without one the file is taken as the system's default code page, which is
        /// how the profile-string API that IniFile uses reads and writes it.
        /// </summary>
        private Encoding file_encoding = default_encoding();

        public AdvSetting()
        {
            tbContent = new TextBox();
            btnSubmit = new Button();
            btnCancel = new Button();
            SuspendLayout();

            int margin = 12;
            Size client = new Size(600, 420);
            // Both buttons get the designer's 75 x 23, or more when a translation needs it.
            Font font = SystemFonts.MessageBoxFont ?? SystemFonts.DefaultFont;
            int text_width = Math.Max(TextRenderer.MeasureText(Lang.t("BtnSubmit"), font).Width,
                TextRenderer.MeasureText(Lang.t("BtnCancel"), font).Width);
            Size button_size = new Size(Math.Max(75, text_width + 16), Math.Max(23, font.Height + 10));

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
            MinimumSize = new Size(320, 240);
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
            Font = font;
            ResumeLayout(false);

            tbContent.Text = read_settings_file();
            tbContent.Select(0, 0);
        }

        /// <summary>
        /// Reads the settings file with its line ends made native, so a file written elsewhere
        /// still shows one setting per line. A missing or unreadable file gives an empty text.
        /// </summary>
        private string read_settings_file()
        {
            byte[] bytes;
            try
            {
                if (!File.Exists(IniFile.path))
                {
                    return string.Empty;
                }
                bytes = File.ReadAllBytes(IniFile.path);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            int bom_length;
            file_encoding = detect_encoding(bytes, out bom_length);
            string text = file_encoding.GetString(bytes, bom_length, bytes.Length - bom_length);
            return text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// The encoding named by a byte order mark, with the mark's length; without a mark, the
        /// default code page and length 0.
        /// </summary>
        private static Encoding detect_encoding(byte[] bytes, out int bom_length)
        {
            if (bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
            {
                bom_length = 3;
                return new UTF8Encoding(true);
            }
            if (bytes.Length >= 2 && bytes[0] == 0xFF && bytes[1] == 0xFE)
            {
                bom_length = 2;
                return new UnicodeEncoding(false, true);
            }
            if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
            {
                bom_length = 2;
                return new UnicodeEncoding(true, true);
            }
            bom_length = 0;
            return default_encoding();
        }

        /// <summary>
        /// The system's default code page without a byte order mark. Where that is UTF-8 (Mono on
        /// Linux), Encoding.Default would write a mark, which the profile-string API would read as
        /// part of the first section name.
        /// </summary>
        private static Encoding default_encoding()
        {
            if (Encoding.Default.CodePage == Encoding.UTF8.CodePage)
            {
                return new UTF8Encoding(false);
            }
            return Encoding.Default;
        }

        /// <summary>
        /// Writes the text over the settings file, creating its folder when needed, and closes
        /// with OK. When writing fails the message is shown and the dialog stays open with the
        /// edits.
        /// </summary>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                string folder = Path.GetDirectoryName(IniFile.path);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // WriteAllText writes the encoding's preamble, which is the byte order mark the
                // file had (none for the default code page).
                File.WriteAllText(IniFile.path, tbContent.Text, file_encoding);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Lang.t("ErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
