/* Stand-in for the Windows user32.dll functions that Screenshots calls (SetClipboardViewer,
 * ChangeClipboardChain, SendMessage, GetWindowRect, keybd_event), on the X server. Window handles
 * are X window ids: that is what a form's Handle is under Mono's X11 driver.
 * Screenshots.dll.config maps user32.dll to it. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;

static Display *open_display(void)
{
	if (!display)
		display = XOpenDisplay(NULL);
	return display;
}

/* There is no other clipboard viewer here, so the one before this window is none. */
int SetClipboardViewer(int window)
{
	return 0;
}

int ChangeClipboardChain(void *remove, void *next)
{
	return 1;
}

/* Only the viewer after this one is ever sent to, and that is window 0: nothing happens. */
int SendMessage(void *window, int message, void *wparam, void *lparam)
{
	return 0;
}

static int ignore_error(Display *d, XErrorEvent *error)
{
	return 0;
}

/* The rectangle on the screen of the top-level window holding this one (frame included, as on
 * Windows), asked of the X server; 0 for a window that is not there (any more). */
int GetWindowRect(Window window, RECT *rect)
{
	Display *d = open_display();
	int (*handler)(Display *, XErrorEvent *);
	Window root, parent, *children;
	unsigned int count;
	XWindowAttributes attributes;
	int x, y, found;

	if (!d)
		return 0;
	handler = XSetErrorHandler(ignore_error);
	while ((found = XQueryTree(d, window, &root, &parent, &children, &count))) {
		if (children)
			XFree(children);
		if (parent == root)
			break;
		window = parent;
	}
	found = found && XGetWindowAttributes(d, window, &attributes)
		&& XTranslateCoordinates(d, window, root, 0, 0, &x, &y, &parent);
	XSetErrorHandler(handler);
	if (!found)
		return 0;
	rect->left = x - attributes.border_width;
	rect->top = y - attributes.border_width;
	rect->right = x + attributes.width + attributes.border_width;
	rect->bottom = y + attributes.height + attributes.border_width;
	return 1;
}

/* Presses (or with KEYEVENTF_KEYUP, 2, releases) the key through XTest: Print Screen and Alt. */
void keybd_event(unsigned char key, unsigned char scan, unsigned int flags, void *extra)
{
	Display *d = open_display();
	KeySym symbol = key == 0x2C ? XK_Print : key == 0x12 ? XK_Alt_L : NoSymbol;

	if (!d || symbol == NoSymbol)
		return;
	XTestFakeKeyEvent(d, XKeysymToKeycode(d, symbol), !(flags & 2), CurrentTime);
	XFlush(d);
}
