/*
 * Shows a borderless, maximized, topmost window with a main QR code and an optional support code
 * laid over a background picture, placing every control in proportion to where that picture lands
 * under zoom. UpdateCode and UpdateSupportCode swap the images and their URLs, then call
 * UpdateLayout, which is also rerun on Load and on every resize. The URLs are kept in m_Url and
 * m_SupportUrl so the clipboard actions can copy them later. A left click on the form, or on
 * either code's image or caption, hides the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace telnevel
{
    public partial class QrCodeForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Built in code instead of the designer, so they are assigned once here and positioned
        /// only by UpdateLayout.
        /// </summary>
        private readonly System.Windows.Forms.Label m_IntroTitle;
        private readonly System.Windows.Forms.Label m_IntroBody;
        private readonly System.Windows.Forms.Panel m_SupportPanel;
        private readonly System.Windows.Forms.PictureBox m_SupportImage;
        private readonly System.Windows.Forms.Label m_SupportText;
        private string m_SupportUrl = string.Empty;

        public QrCodeForm()
        {
            InitializeComponent();
            this.Font = SystemFonts.MessageBoxFont;
            // GetBackgroundBounds scales against the pixel size of this image.
            this.BackgroundImage = telnevel.Properties.Resources.QrShareBackground;

            m_IntroTitle = new System.Windows.Forms.Label();
            m_IntroTitle.BackColor = System.Drawing.Color.Transparent;
            m_IntroTitle.ForeColor = System.Drawing.Color.White;
            m_IntroTitle.Font = new System.Drawing.Font(SystemFonts.MessageBoxFont.FontFamily, 20F, System.Drawing.FontStyle.Bold);
            m_IntroTitle.Text = Lang.t("ShareIntroTitle");
            m_IntroTitle.AutoEllipsis = true;

            m_IntroBody = new System.Windows.Forms.Label();
            m_IntroBody.BackColor = System.Drawing.Color.Transparent;
            m_IntroBody.ForeColor = System.Drawing.Color.FromArgb(205, 218, 232);
            m_IntroBody.Font = new System.Drawing.Font(SystemFonts.MessageBoxFont.FontFamily, 11F, System.Drawing.FontStyle.Regular);
            m_IntroBody.Text = Lang.t("ShareIntroBody");
            m_IntroBody.AutoEllipsis = true;

            m_SupportPanel = new System.Windows.Forms.Panel();
            m_SupportPanel.BackColor = System.Drawing.Color.FromArgb(18, 36, 54);
            // Stays hidden until UpdateSupportCode receives a non-null image.
            m_SupportPanel.Visible = false;

            m_SupportImage = new System.Windows.Forms.PictureBox();
            m_SupportImage.BackColor = System.Drawing.Color.White;
            m_SupportImage.SizeMode = PictureBoxSizeMode.Zoom;
            m_SupportImage.MouseClick += new System.Windows.Forms.MouseEventHandler(SupportImage_MouseClick);

            m_SupportText = new System.Windows.Forms.Label();
            m_SupportText.ForeColor = System.Drawing.Color.White;
            m_SupportText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_SupportText.AutoEllipsis = true;
            m_SupportText.MouseClick += new System.Windows.Forms.MouseEventHandler(SupportImage_MouseClick);

            m_SupportPanel.Controls.Add(m_SupportImage);
            m_SupportPanel.Controls.Add(m_SupportText);
            Controls.Add(m_IntroTitle);
            Controls.Add(m_IntroBody);
            Controls.Add(m_SupportPanel);

            Resize += new EventHandler(QrCodeForm_Resize);
            // Lays out the controls once now; the Resize handler keeps them tracking the window
            // afterwards.
            UpdateLayout();
        }
        internal string m_Url = string.Empty;
        /// <summary>
        /// 更新二维码。
        /// </summary>
        /// <param name="image"></param>
        /// <param name="url"></param>
        public void UpdateCode(Image image, string url)
        {
            // The old image is captured before it is replaced, so it can be disposed once pbImage
            // no longer shows it. Passing the same instance again skips disposal, which would
            // otherwise destroy the image being displayed.
            Image oldImage = pbImage.Image;
            m_Url = url;
            pbImage.Image = image;
            // A null image hides the whole main code panel, caption included.
            panel1.Visible = image != null;
            if (oldImage != null && oldImage != image)
            {
                oldImage.Dispose();
            }
            lbTopText.Text = Lang.t("TextScanToMobile");
            UpdateLayout();
            // 需要把焦点下来，不然其他程序响应不了esc按键
            this.Focus();
        }

        public void UpdateSupportCode(Image chineseImage, string chineseUrl, Image internationalImage, string internationalUrl)
        {
            // The Chinese code is chosen when the UI language is Chinese or when no international
            // image exists. For example, an English UI given a null international image still
            // shows the Chinese image and URL.
            bool useChineseSupport = Lang.IsChinese || internationalImage == null;
            m_SupportImage.Image = useChineseSupport ? chineseImage : internationalImage;
            m_SupportUrl = useChineseSupport ? chineseUrl : internationalUrl;
            m_SupportText.Text = Lang.t(useChineseSupport ? "SupportWechat" : "SupportInternational");
            // The panel appears only if the chosen image is non-null.
            m_SupportPanel.Visible = m_SupportImage.Image != null;
            UpdateLayout();
        }

        public void ClearSupportCode()
        {
            m_SupportImage.Image = null;
            m_SupportUrl = string.Empty;
            m_SupportPanel.Visible = false;
        }

        private void QrCodeForm_Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Reproduces the Zoom layout of the background: one uniform scale from the smaller ratio,
        /// with the result centred. For example, a 1600x900 image in a 1243x740 client gives scale
        /// 0.777, size 1243x699 and top offset 20.
        /// </summary>
        private Rectangle GetBackgroundBounds()
        {
            // With no image or an empty client area, falls back to the whole client rectangle.
            if (BackgroundImage == null || ClientSize.Width <= 0 || ClientSize.Height <= 0) {
                return ClientRectangle;
            }

            float scale = Math.Min((float)ClientSize.Width / BackgroundImage.Width, (float)ClientSize.Height / BackgroundImage.Height);
            int width = Convert.ToInt32(BackgroundImage.Width * scale);
            int height = Convert.ToInt32(BackgroundImage.Height * scale);
            return new Rectangle(
                (ClientSize.Width - width) / 2,
                (ClientSize.Height - height) / 2,
                width,
                height);
        }

        private void UpdateLayout()
        {
            if (m_IntroTitle == null || panel1 == null) {
                return;
            }

            Rectangle background = GetBackgroundBounds();
            // Design sizes are given for a background 1672 pixels wide. At a width of 1243 the
            // scale is about 0.743, so qrSize is 134, qrPadding is 10 and the text height is
            // raised to its minimum of 48, giving a 154x202 panel.
            float scale = background.Width / 1672f;
            // The Math.Max floors keep the codes and captions usable on small screens.
            int qrSize = Math.Max(132, Convert.ToInt32(180f * scale));
            int qrPadding = Math.Max(10, Convert.ToInt32(14f * scale));
            int qrTextHeight = Math.Max(48, Convert.ToInt32(56f * scale));
            Size codeSize = new Size(qrSize + (qrPadding * 2), qrSize + (qrPadding * 2) + qrTextHeight);

            // The intro block starts 6% in from the left and 10% down, and is 45% of the
            // background width.
            int introLeft = background.Left + Convert.ToInt32(background.Width * 0.06f);
            int introTop = background.Top + Convert.ToInt32(background.Height * 0.10f);
            int introWidth = Convert.ToInt32(background.Width * 0.45f);
            int titleHeight = Math.Max(64, Convert.ToInt32(76f * scale));
            int bodyHeight = Math.Max(72, Convert.ToInt32(90f * scale));
            m_IntroTitle.SetBounds(introLeft, introTop, introWidth, titleHeight);
            m_IntroBody.SetBounds(introLeft, introTop + titleHeight, introWidth, bodyHeight);

            // Both code panels share a vertical centre at 55% of the background height. The main
            // code is centred horizontally at 38% of the width and the support code at 14%.
            int codeTop = background.Top + Convert.ToInt32(background.Height * 0.55f) - (codeSize.Height / 2);
            // Overrides the designer's transparent colour so both panels share the same dark
            // backing.
            panel1.BackColor = Color.FromArgb(18, 36, 54);
            panel1.Size = codeSize;
            panel1.Location = new Point(
                background.Left + Convert.ToInt32(background.Width * 0.38f) - (codeSize.Width / 2),
                codeTop);

            pbImage.SetBounds(qrPadding, qrPadding, qrSize, qrSize);
            // Switched to a fixed size so the caption centres and truncates with an ellipsis
            // inside the QR column.
            lbTopText.AutoSize = false;
            lbTopText.AutoEllipsis = true;
            lbTopText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbTopText.SetBounds(qrPadding, qrPadding + qrSize, qrSize, qrPadding + qrTextHeight);

            m_SupportPanel.Size = codeSize;
            m_SupportPanel.Location = new Point(
                background.Left + Convert.ToInt32(background.Width * 0.14f) - (codeSize.Width / 2),
                codeTop);
            m_SupportImage.SetBounds(qrPadding, qrPadding, qrSize, qrSize);
            m_SupportText.SetBounds(qrPadding, qrPadding + qrSize, qrSize, qrPadding + qrTextHeight);

            // Raising these four controls in this order leaves the support panel on top wherever
            // controls overlap.
            m_IntroTitle.BringToFront();
            m_IntroBody.BringToFront();
            panel1.BringToFront();
            m_SupportPanel.BringToFront();
        }

        private void SupportImage_MouseClick(object sender, MouseEventArgs e)
        {
            // Right-click copies the support URL only when one is set; a left click hides the form
            // like any other click.
            if (e.Button == MouseButtons.Right && m_SupportUrl != string.Empty) {
                Clipboard.SetText(m_SupportUrl, TextDataFormat.Text);
            } else if (e.Button == MouseButtons.Left) {
                Hide();
            }
        }

        private void QRCodeForm_Load(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        private void QRCodeForm_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) {
                Hide();
            }
        }

        private void lbPrivate_Click(object sender, EventArgs e)
        {
        }

        private void 复制到剪切板ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies the main URL last passed to UpdateCode, then hides the window.
            Clipboard.SetText(m_Url, TextDataFormat.Text);
            Hide();
        }
    }

}
