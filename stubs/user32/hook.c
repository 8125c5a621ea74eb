/* Stand-in for the keyboard-hook functions of Windows' user32.dll that WordApplicationEvents
   imports (SetWindowsHookExW, UnhookWindowsHookEx, CallNextHookEx, GetKeyState), each doing the
   plain thing on a machine with no keyboard: a hook is recorded and given a handle but is never
   called, there is no next hook, and no key is ever down or toggled. */

#include <stddef.h>

typedef void *HookProc;

#define MAX_HOOKS 64
static HookProc hooks[MAX_HOOKS];

/* Records the callback and returns its handle (slot + 1); NULL when no slot is free. */
void *SetWindowsHookExW(int idHook, HookProc lpfn, void *hMod, unsigned int dwThreadId)
{
    for (size_t i = 0; i < MAX_HOOKS; i++)
        if (hooks[i] == NULL)
        {
            hooks[i] = lpfn;
            return (void *)(i + 1);
        }
    return NULL;
}

/* Forgets the hook; returns TRUE only for a handle SetWindowsHookExW gave out. */
int UnhookWindowsHookEx(void *hhk)
{
    size_t i = (size_t)hhk - 1;
    if (i >= MAX_HOOKS || hooks[i] == NULL)
        return 0;
    hooks[i] = NULL;
    return 1;
}

/* No other hook is installed, so the chain ends here. */
void *CallNextHookEx(void *hhk, int nCode, void *wParam, void *lParam)
{
    return NULL;
}

/* No key is down or toggled. */
short GetKeyState(int nVirtKey)
{
    return 0;
}
