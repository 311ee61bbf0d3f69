/*
 * Declares user32 entry points through P/Invoke, with a sequentially laid-out RECT matching the
 * native struct so ClipCursor can take it by reference, and a helper that paints a control into a
 * bitmap cut to both sizes.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// The user32 calls the controls and the overlay make, and a control-to-bitmap render.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Holds edges, not a size: Right and Bottom come from Rectangle.Right and
            /// Rectangle.Bottom, so a 10-wide rectangle at X 5 gives Left 5, Right 15.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(Rectangle rectangle)
            {
                Left = rectangle.Left;
                Top = rectangle.Top;
                Right = rectangle.Right;
                Bottom = rectangle.Bottom;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool ClipCursor(ref RECT rect);

        [DllImport("user32.dll")]
        public static extern uint GetCaretBlinkTime();

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Draws the control's own look into the bitmap, at its top-left.
        /// </summary>
        public static void RenderControl(Control control, Bitmap bitmap)
        {
            // Each side is the smaller of bitmap and control, so a 100x50 control into an 80x80
            // bitmap draws into 80x50.
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, Math.Min(bitmap.Width, control.Width), Math.Min(bitmap.Height, control.Height)));
        }
    }
}
