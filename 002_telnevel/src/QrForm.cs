/*
 * Shows a borderless, topmost, maximized about window. On Load, its two labels are rewritten with
 * the product version and the assembly file's last write date. Any click on the form or on those
 * labels hides it, and UpdateCode swaps in a stretched background image and gives the form focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using Microsoft.Win32;

namespace telnevel
{
    public partial class QrForm : Form
    {
        public QrForm()
        {
            InitializeComponent();
            Font = SystemFonts.MessageBoxFont;
        }

        public void UpdateCode(Image image)
        {
            BackgroundImage = image;
            BackgroundImageLayout = ImageLayout.Stretch;
            Focus();
        }

        private void QrForm_Load(object sender, EventArgs e)
        {
            Version ver = new Version(Application.ProductVersion);
            DateTime dt = File.GetLastWriteTime(GetType().Assembly.Location);
            lbName.Text = string.Format("{0} V{1}.{2}.{3}", 
                Lang.t("Cutter"), ver.Major, ver.Minor, ver.Build);
            // The date is written as year-month-day with zero-padded month and day, then a dot and
            // the localized text.
            lbSign.Text = string.Format("{0}-{1:D2}-{2:D2}.{3}", dt.Year, dt.Month, dt.Day, Lang.t("Guangzhou"));
        }

        private void QrForm_MouseClick(object sender, MouseEventArgs e)
        {
            // Hides rather than closes the form, so the same instance can be shown again.
            Hide();
        }

        private void lbPrivate_Click(object sender, EventArgs e)
        {

        }
    }
}
