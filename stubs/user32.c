/*
 * Stands in for the Windows library user32 on Linux. Under Mono a
 * [DllImport("user32.dll")] is loaded as libuser32.so next to the exe.
 *
 * Hot keys: this host has no global hot keys, so RegisterHotKey and
 * UnregisterHotKey only keep a table in the process and refuse duplicates
 * the way Windows does. ClipCursor, GetCaretBlinkTime, SendMessage and
 * PostMessage are plain stand-ins that deliver nothing.
 *
 * Screen, windows and input work on the X server named by $DISPLAY:
 * MonitorFromPoint, EnumWindows (top-level windows, topmost first),
 * IsWindowVisible and GetWindowRect use Xlib with window ids as HWNDs;
 * SetCursorPos and mouse_event fake pointer input through XTEST.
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
#define MOD_MASK 0xF /* MOD_ALT | MOD_CONTROL | MOD_SHIFT | MOD_WIN */

static struct {
    int used;
    void *hwnd;
    int id;
    unsigned int modifiers, vk;
} hotkeys[MAX_HOTKEYS];

int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int vk)
{
    int i, free_slot = -1;

    modifiers &= MOD_MASK;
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
    Display *d = get_display();
    int inside = 0;

    if (d) {
        int screen = DefaultScreen(d);
        inside = pt.x >= 0 && pt.y >= 0 &&
                 pt.x < DisplayWidth(d, screen) && pt.y < DisplayHeight(d, screen);
    }
    /* flags 0 is MONITOR_DEFAULTTONULL; 1 and 2 fall back to the one screen */
    return inside || flags != 0 ? (void *)1 : NULL;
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

#define MOUSEEVENTF_MOVE       0x0001
#define MOUSEEVENTF_LEFTDOWN   0x0002
#define MOUSEEVENTF_LEFTUP     0x0004
#define MOUSEEVENTF_RIGHTDOWN  0x0008
#define MOUSEEVENTF_RIGHTUP    0x0010
#define MOUSEEVENTF_MIDDLEDOWN 0x0020
#define MOUSEEVENTF_MIDDLEUP   0x0040
#define MOUSEEVENTF_WHEEL      0x0800
#define MOUSEEVENTF_ABSOLUTE   0x8000
#define WHEEL_DELTA            120

int SetCursorPos(int x, int y)
{
    Display *d = get_display();

    if (!d)
        return 0;
    XTestFakeMotionEvent(d, DefaultScreen(d), x, y, CurrentTime);
    XSync(d, False);
    return 1;
}

/* Button flags in the order Windows handles them, with their X buttons. */
static const struct {
    unsigned int flag, button;
    Bool press;
} buttons[] = {
    { MOUSEEVENTF_LEFTDOWN, 1, True },   { MOUSEEVENTF_LEFTUP, 1, False },
    { MOUSEEVENTF_RIGHTDOWN, 3, True },  { MOUSEEVENTF_RIGHTUP, 3, False },
    { MOUSEEVENTF_MIDDLEDOWN, 2, True }, { MOUSEEVENTF_MIDDLEUP, 2, False },
};

void mouse_event(unsigned int flags, unsigned int dx, unsigned int dy, int data, uintptr_t extra)
{
    Display *d = get_display();
    long turns;
    int screen, i;
    unsigned int button;

    (void)extra;
    if (!d)
        return;
    screen = DefaultScreen(d);
    if (flags & MOUSEEVENTF_MOVE) {
        if (flags & MOUSEEVENTF_ABSOLUTE) /* 0..65535 spans the screen */
            XTestFakeMotionEvent(d, screen, (int)(dx * (long)DisplayWidth(d, screen) / 65536),
                                 (int)(dy * (long)DisplayHeight(d, screen) / 65536), CurrentTime);
        else
            XTestFakeRelativeMotionEvent(d, (int)dx, (int)dy, CurrentTime);
    }
    for (i = 0; i < (int)(sizeof buttons / sizeof buttons[0]); i++)
        if (flags & buttons[i].flag)
            XTestFakeButtonEvent(d, buttons[i].button, buttons[i].press, CurrentTime);
    if ((flags & MOUSEEVENTF_WHEEL) && data != 0) {
        /* X has wheel buttons: 4 scrolls up (data > 0), 5 scrolls down;
           one click per WHEEL_DELTA, a part of a turn counts as one */
        button = data > 0 ? 4 : 5;
        turns = ((data > 0 ? (long)data : -(long)data) + WHEEL_DELTA - 1) / WHEEL_DELTA;
        for (; turns > 0; turns--) {
            XTestFakeButtonEvent(d, button, True, CurrentTime);
            XTestFakeButtonEvent(d, button, False, CurrentTime);
        }
    }
    XSync(d, False);
}
