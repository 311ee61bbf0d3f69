/*
 * Stands in for the Windows library shcore on Linux. Under Mono a
 * [DllImport("shcore.dll")] is loaded as libshcore.so next to the exe.
 *
 * GetDpiForMonitor reports the DPI of the X display named by $DISPLAY,
 * computed from the default screen's size in pixels and millimetres (an
 * Xvfb started with -dpi 96 gives 96). There is one screen, so the monitor
 * handle and the DPI type are ignored.
 *
 * Build: gcc -shared -fPIC -O2 -o libshcore.so shcore.c -lX11
 */
#include <X11/Xlib.h>

#define S_OK         0
#define E_FAIL       ((int)0x80004005)
#define DEFAULT_DPI  96

/* pixels per inch from pixels and millimetres, rounded */
static unsigned int dpi(int pixels, int mm)
{
    if (pixels <= 0 || mm <= 0)
        return DEFAULT_DPI;
    return (unsigned int)(pixels * 25.4 / mm + 0.5);
}

int GetDpiForMonitor(void *hmonitor, int dpiType, unsigned int *dpiX, unsigned int *dpiY)
{
    static Display *display; /* one connection for the whole process */
    int screen;

    (void)hmonitor;
    (void)dpiType;
    if (!display)
        display = XOpenDisplay(NULL);
    if (!display) {
        *dpiX = *dpiY = DEFAULT_DPI;
        return E_FAIL;
    }
    screen = DefaultScreen(display);
    *dpiX = dpi(DisplayWidth(display, screen), DisplayWidthMM(display, screen));
    *dpiY = dpi(DisplayHeight(display, screen), DisplayHeightMM(display, screen));
    return S_OK;
}
