/* Stand-in for Windows' user32.dll on Linux/Mono: only the functions the add-in imports,
   each doing the plain thing. There is one window on this machine, Word's, with handle 1. */

int GetForegroundWindow(void)
{
    return 1;
}
