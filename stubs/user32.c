/*
 * Stands in for the Windows library user32 on Linux. Under Mono a
 * [DllImport("user32.dll")] is loaded as libuser32.so next to the exe.
 *
 * Hot keys: this host has no global hot keys, so RegisterHotKey and
 * UnregisterHotKey only keep a table in the process and refuse duplicates
 * the way Windows does. ClipCursor, GetCaretBlinkTime, SendMessage and
 * PostMessage are plain stand-ins that deliver nothing; MonitorFromPoint
 * names the one X screen.
 *
 * Windows and input work on the X server named by $DISPLAY:
 * EnumWindows (top-level windows, topmost first), IsWindowVisible and GetWindowRect use Xlib with window ids as HWNDs;
 * SetCursorPos moves the pointer and mouse_event turns the wheel through
 * XTEST.
 *
 * Build: gcc -shared -fPIC -O2 -o libuser32.so user32.c -lX11 -lXtst
 */
#include <stdint.h>
#include <stddef.h>
#include <X11/Xlib.h>
#include <X11/extensions/XTest.h>

typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;
typedef int (*WNDENUMPROC)(void *hwnd, void *lparam);

/* ---- Hot keys ---- */

#define MAX_HOTKEYS 64

static struct {
    int used;
    void *hwnd;
    int id;
    unsigned int modifiers, vk;
} hotkeys[MAX_HOTKEYS];

int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int vk)
{
    int i, free_slot = -1;

    for (i = 0; i < MAX_HOTKEYS; i++) {
        if (!hotkeys[i].used) {
            if (free_slot < 0)
                free_slot = i;
        } else if ((hotkeys[i].modifiers == modifiers && hotkeys[i].vk == vk) ||
                   (hotkeys[i].hwnd == hwnd && hotkeys[i].id == id)) {
            return 0; /* key combination or id already taken */
        }
    }
    if (free_slot < 0)
        return 0;
    hotkeys[free_slot].used = 1;
    hotkeys[free_slot].hwnd = hwnd;
    hotkeys[free_slot].id = id;
    hotkeys[free_slot].modifiers = modifiers;
    hotkeys[free_slot].vk = vk;
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    int i;

    for (i = 0; i < MAX_HOTKEYS; i++) {
        if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            hotkeys[i].used = 0;
            return 1;
        }
    }
    return 0;
}

/* ---- Plain stand-ins ---- */

int ClipCursor(const void *rect)
{
    (void)rect;
    return 1;
}

unsigned int GetCaretBlinkTime(void)
{
    return 530; /* the Windows default, in milliseconds */
}

int SendMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0; /* a Mono control's handle is no Win32 window */
}

int PostMessage(void *hwnd, unsigned int msg, void *wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 1;
}

/* ---- X display ---- */

static Display *display;
static XErrorHandler previous_handler;

/* Windows may vanish between calls: errors on our own connection are
   ignored (each call checks its Xlib result); others go to the handler
   that was installed before, such as Mono's. */
static int on_x_error(Display *d, XErrorEvent *e)
{
    if (d == display || !previous_handler)
        return 0;
    return previous_handler(d, e);
}

/* One connection for the whole process, opened on first use. */
static Display *get_display(void)
{
    if (!display) {
        display = XOpenDisplay(NULL);
        if (display)
            previous_handler = XSetErrorHandler(on_x_error);
    }
    return display;
}

static Window to_window(void *hwnd)
{
    return (Window)(uintptr_t)hwnd;
}

/* ---- Screen and windows ---- */

void *MonitorFromPoint(POINT pt, unsigned int flags)
{
    (void)pt; (void)flags;
    return (void *)1; /* the one X screen is the nearest monitor to every point */
}

int EnumWindows(WNDENUMPROC callback, void *lparam)
{
    Display *d = get_display();
    Window root, parent, *children = NULL;
    unsigned int count, i;

    if (!d)
        return 0;
    if (XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count)) {
        /* XQueryTree lists bottom to top; Windows enumerates topmost first */
        for (i = count; i > 0; i--)
            if (!callback((void *)(uintptr_t)children[i - 1], lparam))
                break;
    }
    if (children)
        XFree(children);
    return 1;
}

int IsWindowVisible(void *hwnd)
{
    Display *d = get_display();
    XWindowAttributes attr;

    if (!d || !XGetWindowAttributes(d, to_window(hwnd), &attr))
        return 0;
    return attr.map_state == IsViewable;
}

int GetWindowRect(void *hwnd, RECT *rect)
{
    Display *d = get_display();
    XWindowAttributes attr;
    Window child;
    int x, y, border;

    if (!d || !rect || !XGetWindowAttributes(d, to_window(hwnd), &attr))
        return 0;
    /* the outer rectangle includes the border, which lies outside (0, 0) */
    border = attr.border_width;
    if (!XTranslateCoordinates(d, to_window(hwnd), attr.root, -border, -border, &x, &y, &child))
        return 0;
    rect->left = x;
    rect->top = y;
    rect->right = x + attr.width + 2 * border;
    rect->bottom = y + attr.height + 2 * border;
    return 1;
}

/* ---- Pointer input ---- */

#define WHEEL_DELTA 120

int SetCursorPos(int x, int y)
{
    Display *d = get_display();

    if (!d)
        return 0;
    XTestFakeMotionEvent(d, DefaultScreen(d), x, y, CurrentTime);
    XSync(d, False);
    return 1;
}

void mouse_event(unsigned int flags, unsigned int dx, unsigned int dy, int data, uintptr_t extra)
{
    Display *d = get_display();
    /* X has wheel buttons: 4 scrolls up (data > 0), 5 scrolls down */
    unsigned int button = data > 0 ? 4 : 5;
    int turns;

    (void)flags; (void)dx; (void)dy; (void)extra;
    if (!d)
        return;
    for (turns = (data > 0 ? data : -data) / WHEEL_DELTA; turns > 0; turns--) {
        XTestFakeButtonEvent(d, button, True, CurrentTime);
        XTestFakeButtonEvent(d, button, False, CurrentTime);
    }
    XSync(d, False);
}
