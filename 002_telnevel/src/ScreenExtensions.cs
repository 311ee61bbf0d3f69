using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace telnevel
{
    /// <summary>
    /// Per-monitor DPI scaling: the factor is the monitor's effective DPI over 96, so 120 DPI
    /// gives 1.25 and ScalePixel(4, 1.25f) gives 5.
    /// </summary>
    public static class ScreenExtensions
    {
        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, DpiType dpiType, out uint dpiX, out uint dpiY);

        public static int ScalePixel(int value, float scalingFactor)
        {
            return Convert.ToInt32(Math.Round(value * scalingFactor));
        }

        public static int ScalePixel(int value, Graphics graphics)
        {
            return ScalePixel(value, graphics.DpiX / 96f);
        }

        public static int ScalePixel(int value, Screen screen)
        {
            return ScalePixel(value, GetScalingFactor(screen));
        }

        public static float GetScalingFactor(Screen screen)
        {
            return GetScalingFactor(screen.Bounds.Location);
        }

        /// <summary>
        /// The factor of the monitor under a point given in the control's client coordinates.
        /// </summary>
        public static float GetScalingFactor(this Control control, Point clientPoint)
        {
            return GetScalingFactor(control.PointToScreen(clientPoint));
        }

        /// <summary>
        /// Notes keep their pixel size unless the setting asks them to follow the DPI.
        /// </summary>
        public static float GetAnnotationScalingFactor(Control control, Point clientPoint)
        {
            return AppSetting.ScaleAnnotationsWithDpi ? GetScalingFactor(control, clientPoint) : 1f;
        }

        private static float GetScalingFactor(Point screenPoint)
        {
            uint dpiX, dpiY;
            IntPtr monitor = MonitorFromPoint(new POINT { X = screenPoint.X, Y = screenPoint.Y }, MONITOR_DEFAULTTONEAREST);
            GetDpiForMonitor(monitor, DpiType.Effective, out dpiX, out dpiY);
            return dpiX / 96f;
        }
    }
}
