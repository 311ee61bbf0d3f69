using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// Scrolling capture: captures a screen region, scrolls the window under it with the mouse
    /// wheel, and stitches the frames into one tall image. Frames are joined where the top rows of
    /// the new frame repeat the bottom rows of the previous one, compared pixel for pixel, so
    /// plain scrolling content comes out without repeated or missing rows. Parts of the region
    /// that do not scroll (a fixed header, a moving scroll bar, a blinking caret) break that match;
    /// the capture then ends with what was stitched so far.
    /// </summary>
    public static class LongImage
    {
        [DllImport("user32.dll")]
        static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        static extern void mouse_event(uint dwFlags, uint dx, uint dy, int dwData, UIntPtr dwExtraInfo);

        private const uint MOUSEEVENTF_WHEEL = 0x0800;

        /// <summary>
        /// One wheel notch; negative values scroll down.
        /// </summary>
        private const int WHEEL_DELTA = 120;

        /// <summary>
        /// Wait after moving the mouse or scrolling before the region is captured, for the window
        /// below to repaint (and, before the first frame, for the hidden overlay to leave the
        /// screen).
        /// </summary>
        private const int repaint_wait = 250;

        private const int max_height = 20000;

        /// <summary>
        /// A bitmap's pixels as raw 32bpp ARGB values, row after row.
        /// </summary>
        private sealed class Frame
        {
            public int Width;
            public int Height;
            public int[] Pixels;
        }

        /// <summary>
        /// Captures selection, given in the overlay's client coordinates (origin at the top-left
        /// of the virtual screen), while scrolling the window under it down one notch at a time.
        /// The result is at most 20000 pixels tall; it is the first frame alone when nothing
        /// scrolls, and null when the selection lies outside every screen.
        /// </summary>
        public static Bitmap GetImage(Rectangle selection)
        {
            Rectangle virtual_screen = SystemInformation.VirtualScreen;
            Rectangle region = selection;
            region.Offset(virtual_screen.Location);
            region.Intersect(virtual_screen);
            if (region.Width <= 0 || region.Height <= 0)
            {
                return null;
            }

            Point saved_cursor = Cursor.Position;
            Point centre = new Point(region.Left + region.Width / 2, region.Top + region.Height / 2);

            // The pointer goes to the region before the first frame, so hover effects of the
            // window below are the same in the first frame as in the later ones.
            SetCursorPos(centre.X, centre.Y);
            Thread.Sleep(repaint_wait);
            Frame previous = capture(region);

            List<int[]> pieces = new List<int[]>();
            pieces.Add(previous.Pixels);
            int total_height = previous.Height;

            while (total_height < max_height)
            {
                SetCursorPos(centre.X, centre.Y);
                mouse_event(MOUSEEVENTF_WHEEL, 0, 0, -WHEEL_DELTA, UIntPtr.Zero);
                Thread.Sleep(repaint_wait);
                Frame next = capture(region);
                int overlap = find_overlap(previous, next);
                // A frame equal to the previous one means nothing scrolled; no overlap means the
                // content changed in place or jumped further than a frame, and appending would
                // leave a gap.
                if (overlap >= next.Height || overlap == 0)
                {
                    break;
                }

                int new_rows = Math.Min(next.Height - overlap, max_height - total_height);
                int[] rows = new int[new_rows * next.Width];
                Array.Copy(next.Pixels, overlap * next.Width, rows, 0, rows.Length);
                pieces.Add(rows);
                total_height += new_rows;
                previous = next;
            }

            SetCursorPos(saved_cursor.X, saved_cursor.Y);
            return build(region.Width, total_height, pieces);
        }

        /// <summary>
        /// Number of rows at the top of next that repeat the bottom rows of previous: the largest
        /// such count, 0 when they do not overlap, and next.Height when all of next equals the
        /// bottom of previous.
        /// </summary>
        private static int find_overlap(Frame previous, Frame next)
        {
            for (int count = Math.Min(previous.Height, next.Height); count > 0; count--)
            {
                if (rows_equal(previous, previous.Height - count, next, 0, count))
                {
                    return count;
                }
            }
            return 0;
        }

        private static bool rows_equal(Frame a, int a_row, Frame b, int b_row, int count)
        {
            int width = a.Width;
            int a_index = a_row * width;
            int b_index = b_row * width;
            int length = count * width;
            for (int i = 0; i < length; i++)
            {
                if (a.Pixels[a_index + i] != b.Pixels[b_index + i])
                {
                    return false;
                }
            }
            return true;
        }

        private static Frame capture(Rectangle region)
        {
            using (Bitmap bitmap = new Bitmap(region.Width, region.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(region.Location, Point.Empty, region.Size);
                }
                return read(bitmap);
            }
        }

        /// <summary>
        /// Copies the pixels out as 32bpp ARGB, whatever the bitmap's own format.
        /// </summary>
        private static Frame read(Bitmap bitmap)
        {
            Frame frame = new Frame();
            frame.Width = bitmap.Width;
            frame.Height = bitmap.Height;
            frame.Pixels = new int[frame.Width * frame.Height];

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, frame.Width, frame.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < frame.Height; y++)
                {
                    IntPtr row = new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride);
                    Marshal.Copy(row, frame.Pixels, y * frame.Width, frame.Width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return frame;
        }

        /// <summary>
        /// One 32bpp ARGB bitmap of the given size from whole rows of pixels, piece after piece,
        /// stopping at height rows.
        /// </summary>
        private static Bitmap build(int width, int height, List<int[]> pieces)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                int y = 0;
                foreach (int[] piece in pieces)
                {
                    int rows = piece.Length / width;
                    for (int r = 0; r < rows && y < height; r++, y++)
                    {
                        IntPtr row = new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride);
                        Marshal.Copy(piece, r * width, row, width);
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
