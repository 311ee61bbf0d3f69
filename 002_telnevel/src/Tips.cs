using System;
using System.Drawing;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// Short-lived message window centred on the primary screen's working area. It is shown
    /// without blocking the caller and closes itself through a UI timer, so it needs the calling
    /// thread to run (or soon run) a message loop.
    /// </summary>
    public static class Tips
    {
        /// <summary>
        /// The tip on screen, if any. A new tip replaces it, so calls in quick succession never
        /// stack windows on top of each other.
        /// </summary>
        private static TipWindow current;

        /// <summary>
        /// Shows text for about the given time and returns at once.
        /// </summary>
        public static void Show(string text, int milliseconds)
        {
            if (current != null && !current.IsDisposed)
            {
                current.Close();
            }
            current = null;

            TipWindow tip = new TipWindow(text);
            Timer timer = new Timer();
            timer.Interval = milliseconds;
            timer.Tick += delegate
            {
                timer.Stop();
                timer.Dispose();
                if (!tip.IsDisposed)
                {
                    tip.Close();
                }
            };
            // A tip closed early (replaced by the next one) also stops its timer.
            tip.FormClosed += delegate
            {
                timer.Stop();
                timer.Dispose();
                if (current == tip)
                {
                    current = null;
                }
            };

            current = tip;
            tip.Show();
            timer.Start();
        }

        /// <summary>
        /// Borderless dark window that paints the text itself. It does not take the focus away
        /// from the window the user is working in.
        /// </summary>
        private sealed class TipWindow : Form
        {
            private const int WS_EX_TOOLWINDOW = 0x00000080;
            private const int WS_EX_TOPMOST = 0x00000008;
            private const int WS_EX_NOACTIVATE = 0x08000000;

            private readonly string text;
            private readonly Font text_font;
            private readonly Size padding_size;

            /// <summary>
            /// Wrapping flags shared by measuring and painting, so the text fits the size that was
            /// measured.
            /// </summary>
            private const TextFormatFlags format = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix
                | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            public TipWindow(string text)
            {
                this.text = text;
                text_font = SystemFonts.MessageBoxFont;

                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                ShowIcon = false;
                ControlBox = false;
                TopMost = true;
                StartPosition = FormStartPosition.Manual;
                AutoScaleMode = AutoScaleMode.None;
                BackColor = Color.FromArgb(48, 48, 48);
                ForeColor = Color.White;
                Font = text_font;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                    | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);

                // The padding follows the font height, so it grows with the DPI like the text.
                int pad = Math.Max(8, text_font.Height);
                padding_size = new Size(pad, pad / 2 + 2);

                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                // Long texts, such as a full auto-save path, wrap at most of the screen width.
                int max_text_width = Math.Max(100, area.Width * 4 / 5 - padding_size.Width * 2);
                Size text_size = TextRenderer.MeasureText(text, text_font,
                    new Size(max_text_width, int.MaxValue), format);
                Size size = new Size(Math.Min(text_size.Width, max_text_width) + padding_size.Width * 2,
                    text_size.Height + padding_size.Height * 2);
                size.Height = Math.Min(size.Height, area.Height);

                ClientSize = size;
                Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    // Tool window: no taskbar button and no Alt+Tab entry; no-activate keeps the
                    // keyboard with the overlay when the tip is clicked.
                    cp.ExStyle |= WS_EX_TOOLWINDOW | WS_EX_TOPMOST | WS_EX_NOACTIVATE;
                    return cp;
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Rectangle client = ClientRectangle;
                using (Pen border = new Pen(Color.FromArgb(96, 96, 96)))
                {
                    e.Graphics.DrawRectangle(border, 0, 0, client.Width - 1, client.Height - 1);
                }
                Rectangle text_bounds = new Rectangle(padding_size.Width, padding_size.Height,
                    client.Width - padding_size.Width * 2, client.Height - padding_size.Height * 2);
                TextRenderer.DrawText(e.Graphics, text, text_font, text_bounds, ForeColor, format);
            }
        }
    }
}
