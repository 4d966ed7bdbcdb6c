/*
 * Stand-in for user32.dll and kernel32.dll under Mono on Linux (not a Win32 implementation).
 *
 * Built by the README's build command (RALDATIA.WinApi's project) into libuser32.so and
 * libkernel32.so in the output folder, where Mono finds them for the DllImports of
 * RALDATIA.WINAPI.User32 and Kernel32. It holds only the entry points that the code calls, each
 * behaving as Win32 does on a desktop with no native windows: no window is found, IsWindow is
 * false, a message goes nowhere, a hook is installed and removed but never called back.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <unistd.h>
#include <sys/syscall.h>

typedef void *HWND;
typedef void *HHOOK;
typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);
typedef struct { int32_t left, top, right, bottom; } RECT;

/* user32 */

HWND FindWindow(const void *className, const void *windowName) { return 0; }

int32_t IsWindow(HWND window) { return 0; }

HWND GetDesktopWindow(void) { return 0; }

int32_t GetWindowRect(HWND window, RECT *rect) { return 0; }

int32_t MoveWindow(HWND window, int32_t left, int32_t top, int32_t width, int32_t height, int32_t repaint) { return 0; }

int32_t PostMessage(HWND window, int32_t message, intptr_t wParam, intptr_t lParam) { return 0; }

intptr_t SendMessage(HWND window, int32_t message, int32_t wParam, const int32_t *lParam) { return 0; }

static intptr_t lastHook;

HHOOK SetWindowsHookEx(int32_t hookId, HOOKPROC proc, void *module, uint32_t threadId)
{
    /* Installed: a handle is handed out, the procedure is never called. */
    return (HHOOK)__sync_add_and_fetch(&lastHook, 1);
}

int32_t UnhookWindowsHookEx(HHOOK hook) { return hook != 0; }

intptr_t CallNextHookEx(HHOOK hook, int32_t code, intptr_t wParam, intptr_t lParam) { return 0; }

/* kernel32 */

void OutputDebugString(const void *message) { }

uint32_t GetCurrentThreadId(void) { return (uint32_t)syscall(SYS_gettid); }
