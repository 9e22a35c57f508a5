/* Stand-in for user32.dll (the window manager and a touch screen this host lacks), with only
   the functions DoubleBufferedListBox declares. BeginPaint gives no device context, so the list
   box takes its own fallback, normal ListBox painting; there is no touch digitizer, so the touch
   and gesture calls report failure. */
#include <stddef.h>

void *BeginPaint(void *hwnd, void *paint)
{
    return NULL;
}

int EndPaint(void *hwnd, void *paint)
{
    return 1;
}

int SetGestureConfig(void *hwnd, int reserved, int count, void *config, int size)
{
    return 0;
}

int RegisterTouchWindow(void *hwnd, int flags)
{
    return 0;
}

int UnregisterTouchWindow(void *hwnd)
{
    return 0;
}

int GetTouchInputInfo(void *input, int count, void *inputs, int size)
{
    return 0;
}

void CloseTouchInputHandle(void *input)
{
}
