/* Stand-in for Windows' user32.dll under Mono, where a window handle is an X11 window id.
 * It exports only the entry points the project calls and acts on the windows through Xlib.
 * An X error for a stale or zero handle fails the call instead of ending the process. */
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define WM_ACTIVATE 0x0006
#define GWL_HWNDPARENT (-8)

typedef struct { int left, top, right, bottom; } RECT;

static Display *dpy;
static XErrorHandler previous;
static int failed;

static int on_error(Display *d, XErrorEvent *e)
{
  if (d != dpy) return previous ? previous(d, e) : 0;
  failed = 1;
  return 0;
}

/* Opens the connection once and clears the error flag of the call. */
static Display *display(void)
{
  if (!dpy && (dpy = XOpenDisplay(NULL))) previous = XSetErrorHandler(on_error);
  failed = 0;
  return dpy;
}

/* The window's ancestor that is a child of the root, or 0. */
static Window toplevel(Window w)
{
  Window root, parent, *children;
  unsigned int n;
  while (w && XQueryTree(dpy, w, &root, &parent, &children, &n)) {
    if (children) XFree(children);
    if (parent == root) return w;
    w = parent;
  }
  return 0;
}

int GetWindowRect(Window w, RECT *rect)
{
  XWindowAttributes a;
  Window child;
  int x, y;
  if (!display() || !w || !XGetWindowAttributes(dpy, w, &a) || failed) return 0;
  XTranslateCoordinates(dpy, w, a.root, 0, 0, &x, &y, &child);
  rect->left = x; rect->top = y; rect->right = x + a.width; rect->bottom = y + a.height;
  return !failed;
}

int SetWindowPos(Window w, Window after, int x, int y, int cx, int cy, unsigned int flags)
{
  Window top;
  if (!display() || !(top = toplevel(w))) return 0;
  XRaiseWindow(dpy, top);
  XSync(dpy, False);
  return !failed;
}

int SetWindowLong(Window w, int index, Window owner)
{
  Window top, old = 0;
  if (!display() || index != GWL_HWNDPARENT || !(top = toplevel(w))) return 0;
  XGetTransientForHint(dpy, top, &old);
  if (owner) XSetTransientForHint(dpy, top, toplevel(owner));
  else XDeleteProperty(dpy, top, XA_WM_TRANSIENT_FOR);
  XSync(dpy, False);
  return failed ? 0 : (int)old;
}

int PostMessage(Window w, int msg, void *wparam, void *lparam)
{
  Window top;
  if (!display() || !(top = toplevel(w))) return 0;
  if (msg == WM_ACTIVATE) XRaiseWindow(dpy, top);
  XSync(dpy, False);
  return !failed;
}
