using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// State shared by the overlay, the notes and the share server: the capture, the cursors, the
    /// note clipboard and the share addresses.
    /// </summary>
    public static class App
    {
        public static NoteForm MainForm;
        /// <summary>
        /// The overlay paints the notes only in edit mode.
        /// </summary>
        public static bool EditMode = true;
        public static string DebugString = string.Empty;
        public static int ReadyTickCount;

        public static Bitmap AllScreenBitmap;
        /// <summary>
        /// The virtual screen at capture time; its top-left is the overlay's client origin.
        /// </summary>
        public static Rectangle AllScreenBound = Rectangle.Empty;

        private static Point m_ClientLocation = Point.Empty;
        private static Dictionary<int, Bitmap> m_MaskBitmaps = new Dictionary<int, Bitmap>();

        /// <summary>
        /// Captures every monitor into AllScreenBitmap and takes the window list with it.
        /// </summary>
        public static void GetAllScreenBitmap(bool again)
        {
            Rectangle bound = SystemInformation.VirtualScreen;
            var bitmap = new Bitmap(bound.Width, bound.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(bound.Location, Point.Empty, bound.Size);
            }
            if (AllScreenBitmap != null) AllScreenBitmap.Dispose();
            foreach (Bitmap mask in m_MaskBitmaps.Values) mask.Dispose();
            m_MaskBitmaps.Clear();
            AllScreenBitmap = bitmap;
            AllScreenBound = bound;
            NoteWindow.Refresh();
            NoteManager.ActivityNote.Refresh();
        }

        public static void UpdateClientLocation(Point location)
        {
            m_ClientLocation = location;
        }

        /// <summary>
        /// The real cursor in the overlay's client coordinates, read afresh on every call.
        /// </summary>
        public static Point MousePositionClient
        {
            get
            {
                Point p = Cursor.Position;
                return new Point(p.X - m_ClientLocation.X, p.Y - m_ClientLocation.Y);
            }
        }

        /// <summary>
        /// The captured pixel at a client point.
        /// </summary>
        public static Color GetScreenColor(Point clientPoint)
        {
            return AllScreenBitmap.GetPixel(clientPoint.X, clientPoint.Y);
        }

        /// <summary>
        /// The mosaic paint: the capture averaged over size-by-size blocks that line up with the
        /// client origin. The pixelated capture is made once per size and capture.
        /// </summary>
        public static TextureBrush MaskBrush(int size)
        {
            size = Math.Max(1, size);
            Bitmap mask;
            if (!m_MaskBitmaps.TryGetValue(size, out mask))
            {
                mask = Pixelate(AllScreenBitmap, size);
                m_MaskBitmaps[size] = mask;
            }
            return new TextureBrush(mask, WrapMode.Tile);
        }

        private static Bitmap Pixelate(Bitmap source, int size)
        {
            int width = source.Width, height = source.Height;
            var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var rect = new Rectangle(0, 0, width, height);
            BitmapData from = source.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixels = new int[width * height];
            for (int y = 0; y < height; y++)
                Marshal.Copy(from.Scan0 + y * from.Stride, pixels, y * width, width);
            source.UnlockBits(from);

            for (int top = 0; top < height; top += size)
            {
                for (int left = 0; left < width; left += size)
                {
                    int bottom = Math.Min(height, top + size), right = Math.Min(width, left + size);
                    long r = 0, g = 0, b = 0, count = (bottom - top) * (right - left);
                    for (int y = top; y < bottom; y++)
                    {
                        for (int x = left; x < right; x++)
                        {
                            int c = pixels[y * width + x];
                            r += (c >> 16) & 0xff;
                            g += (c >> 8) & 0xff;
                            b += c & 0xff;
                        }
                    }
                    int average = unchecked((int)0xff000000) | (int)(r / count) << 16 | (int)(g / count) << 8 | (int)(b / count);
                    for (int y = top; y < bottom; y++)
                        for (int x = left; x < right; x++)
                            pixels[y * width + x] = average;
                }
            }

            BitmapData to = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
                Marshal.Copy(pixels, y * width, to.Scan0 + y * to.Stride, width);
            result.UnlockBits(to);
            return result;
        }

        #region Cursors
        public static readonly Cursor CursorDefault = LoadCursor(Properties.Resources.CursorDefault);
        public static readonly Cursor CursorCut = LoadCursor(Properties.Resources.CursorCut);
        public static readonly Cursor CursorFocus = LoadCursor(Properties.Resources.CurFocus);
        public static readonly Cursor CursorSizeAll = LoadCursor(Properties.Resources.CursorSizeAll);
        public static readonly Cursor CursorText = LoadCursor(Properties.Resources.CursorTextRect);
        public static readonly Cursor RotationCursor = CursorFromBitmap(Properties.Resources.cursor_rotate);
        private static Dictionary<int, Cursor> m_BrushCursors = new Dictionary<int, Cursor>();

        private static Cursor LoadCursor(byte[] data)
        {
            return new Cursor(new MemoryStream(data));
        }

        /// <summary>
        /// A circle outline of the brush diameter, hot spot in its centre; made once per size.
        /// </summary>
        public static Cursor BrushCursor(int diameter)
        {
            Cursor cursor;
            if (!m_BrushCursors.TryGetValue(diameter, out cursor))
            {
                // Mono's cursors need a side that is a whole number of bytes of mask bits.
                int side = (diameter + 2 + 7) / 8 * 8;
                int offset = (side - diameter - 2) / 2;
                using (var bitmap = new Bitmap(side, side, PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawEllipse(Pens.Black, offset, offset, diameter + 1, diameter + 1);
                        g.DrawEllipse(Pens.White, offset + 1, offset + 1, diameter - 1, diameter - 1);
                    }
                    cursor = CursorFromBitmap(bitmap);
                }
                m_BrushCursors[diameter] = cursor;
            }
            return cursor;
        }

        /// <summary>
        /// Wraps a bitmap in a one-image .cur file (32-bit colour with its AND mask) with the hot
        /// spot in the centre, and loads it.
        /// </summary>
        private static Cursor CursorFromBitmap(Bitmap bitmap)
        {
            int width = bitmap.Width, height = bitmap.Height;
            int maskStride = ((width + 31) / 32) * 4;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int imageSize = 40 + width * height * 4 + maskStride * height;
            // ICONDIR, type 2 (cursor), one entry.
            w.Write((short)0); w.Write((short)2); w.Write((short)1);
            w.Write((byte)width); w.Write((byte)height); w.Write((byte)0); w.Write((byte)0);
            w.Write((short)(width / 2)); w.Write((short)(height / 2));
            w.Write(imageSize); w.Write(6 + 16);
            // BITMAPINFOHEADER: the height counts the colour rows and the mask rows.
            w.Write(40); w.Write(width); w.Write(height * 2); w.Write((short)1); w.Write((short)32);
            w.Write(0); w.Write(width * height * 4 + maskStride * height); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            for (int y = height - 1; y >= 0; y--)
                for (int x = 0; x < width; x++)
                    w.Write(bitmap.GetPixel(x, y).ToArgb());
            for (int y = height - 1; y >= 0; y--)
            {
                var row = new byte[maskStride];
                for (int x = 0; x < width; x++)
                    if (bitmap.GetPixel(x, y).A == 0) row[x / 8] |= (byte)(0x80 >> (x % 8));
                w.Write(row);
            }
            ms.Position = 0;
            return new Cursor(ms);
        }

        /// <summary>
        /// The stock resize cursor for a grip turned by the note's rotation, to the nearest 45
        /// degrees: the right grip of a note turned by 90 degrees resizes up and down.
        /// </summary>
        public static Cursor GripCursor(NoteGrip grip, float rotation)
        {
            int direction;
            switch (grip)
            {
                case NoteGrip.Right: direction = 0; break;
                case NoteGrip.BottomRight: direction = 45; break;
                case NoteGrip.Bottom: direction = 90; break;
                case NoteGrip.BottomLeft: direction = 135; break;
                case NoteGrip.Left: direction = 180; break;
                case NoteGrip.TopLeft: direction = 225; break;
                case NoteGrip.Top: direction = 270; break;
                case NoteGrip.TopRight: direction = 315; break;
                default: return Cursors.Default;
            }
            int turned = (int)Math.Round((direction + rotation) / 45.0) * 45;
            switch (((turned % 180) + 180) % 180)
            {
                case 0: return Cursors.SizeWE;
                case 45: return Cursors.SizeNWSE;
                case 90: return Cursors.SizeNS;
                default: return Cursors.SizeNESW;
            }
        }
        #endregion

        #region Toolbar icons
        private static readonly PrivateFontCollection m_Fonts = new PrivateFontCollection();
        public static readonly FontFamily FontAwesome = LoadFontAwesome();
        public static readonly StringFormat IconStringFormat = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        /// <summary>
        /// The font's memory stays allocated for the life of the process, as the collection needs.
        /// Mono draws a private font's glyphs as boxes, so an installed family of the same name is
        /// preferred where there is one.
        /// </summary>
        private static FontFamily LoadFontAwesome()
        {
            byte[] font = Properties.Resources.fontawesome;
            IntPtr memory = Marshal.AllocCoTaskMem(font.Length);
            Marshal.Copy(font, 0, memory, font.Length);
            m_Fonts.AddMemoryFont(memory, font.Length);
            FontFamily loaded = m_Fonts.Families[0];
            return FontFamily.Families.FirstOrDefault(f => f.Name == loaded.Name) ?? loaded;
        }
        #endregion

        #region Rotation label
        public static string AngleString = string.Empty;
        public static Region m_LastAngleRegion = CreateEmptyRegion();

        private static Region CreateEmptyRegion()
        {
            var region = new Region();
            region.MakeEmpty();
            return region;
        }

        /// <summary>
        /// Where the angle is drawn while a note is rotated: just right of and below the cursor.
        /// </summary>
        public static Rectangle AngleRect
        {
            get
            {
                Point p = MousePositionClient;
                return new Rectangle(p.X + 16, p.Y + 16, 48, 20);
            }
        }
        #endregion

        #region Note clipboard
        public static NoteObject NoteClipboard = NoteObject.Empty;
        public static Point NoteClipboardPoint = Point.Empty;
        #endregion

        #region Share
        /// <summary>
        /// Made once per run; every share address holds it, and the server answers only those.
        /// </summary>
        public static readonly string IdCode = Guid.NewGuid().ToString("N").Substring(0, 12);
        public static readonly int ListenPort = FindFreePort();
        public static bool is_file;
        public static string filename;

        private static int FindFreePort()
        {
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// This machine's first non-loopback IPv4 address, the one a phone on the LAN reaches.
        /// </summary>
        private static string LanAddress()
        {
            IPAddress address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return (address ?? IPAddress.Loopback).ToString();
        }

        private static string BaseUrl()
        {
            return "http://" + LanAddress() + ":" + ListenPort + "/" + IdCode;
        }

        public static string get_html_url()
        {
            return BaseUrl() + ".html";
        }

        public static string get_png_url()
        {
            return BaseUrl() + ".png";
        }

        /// <summary>
        /// Empty until a file is chosen, so no request matches it.
        /// </summary>
        public static string get_file_url()
        {
            if (string.IsNullOrEmpty(filename)) return string.Empty;
            return BaseUrl() + "/" + Uri.EscapeDataString(Path.GetFileName(filename));
        }
        #endregion
    }
}
