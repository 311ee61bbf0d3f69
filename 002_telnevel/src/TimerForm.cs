using System;
using System.Drawing;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// Small top-most countdown shown before a timed capture. It shows the seconds left as a big
    /// number, counts down once a second, and closes itself when the count reaches zero.
    /// </summary>
    public class TimerForm : Form
    {
        /// <summary>
        /// Time the caller waits after the dialog has closed before capturing, so that the
        /// countdown has left the screen and the windows below it have repainted.
        /// </summary>
        private const int settle_milliseconds = 300;

        private readonly Timer timer;
        private readonly Font number_font;
        private int remaining;

        /// <summary>
        /// The owner only decides the screen the countdown appears on: it is hidden during the
        /// count, so it is not made the dialog's Owner.
        /// </summary>
        public TimerForm(Form owner, int seconds)
        {
            remaining = seconds;

            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ShowIcon = false;
            ControlBox = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(48, 48, 48);
            ForeColor = Color.White;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);

            Font base_font = SystemFonts.MessageBoxFont;
            number_font = new Font(base_font.FontFamily, 36F, FontStyle.Bold);

            // Sized for the widest number of the count (the first one), plus a margin of half the
            // number's height on every side, and kept square when the number is narrow.
            Size number_size = TextRenderer.MeasureText(remaining.ToString(), number_font);
            int margin = number_size.Height / 2;
            int side = Math.Max(number_size.Width, number_size.Height) + margin * 2;
            ClientSize = new Size(side, number_size.Height + margin * 2);

            Screen screen = Screen.FromControl(owner);
            Rectangle area = screen.WorkingArea;
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);

            timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += timer_Tick;
        }

        /// <summary>
        /// Runs the countdown modally. The result is the number of milliseconds to wait before
        /// capturing, so that the countdown window has left the screen. The form is single-use:
        /// it is disposed here, which also destroys its window rather than leaving it hidden.
        /// </summary>
        public new int ShowDialog()
        {
            base.ShowDialog();
            Dispose();
            return settle_milliseconds;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            timer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Stop();
            base.OnFormClosed(e);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            remaining--;
            if (remaining <= 0)
            {
                timer.Stop();
                Close();
                return;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle client = ClientRectangle;
            using (Pen border = new Pen(Color.FromArgb(96, 96, 96)))
            {
                e.Graphics.DrawRectangle(border, 0, 0, client.Width - 1, client.Height - 1);
            }
            TextRenderer.DrawText(e.Graphics, remaining.ToString(), number_font, client, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine
                | TextFormatFlags.NoPrefix);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                number_font.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
