/*
 * Stand-in for User32.dll on Linux, built to libUser32.so beside the assembly so that Mono finds it
 * for DllImport("User32.dll"). BarCode asks for the screen's device context only as the reference
 * DC of a Metafile, and libgdiplus needs nothing from it but a non-null handle, so GetDC hands out
 * the address of one static object and ReleaseDC takes it back.
 */
static char screen_dc;

void *GetDC(void *hwnd)
{
    (void)hwnd;
    return &screen_dc;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    (void)hwnd;
    return hdc == &screen_dc ? 1 : 0;
}
