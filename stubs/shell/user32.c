/*
 * Stand-in for the Windows user interface library's DestroyIcon (user32), built as libuser32.so
 * so that Mono resolves "user32.dll" to it.
 *
 * An HICON here is a GDI+ bitmap made by libgdiplus (Mono's System.Drawing back end), as the
 * shell32 stand-in hands them out, so destroying it disposes of that bitmap.
 */

#include <dlfcn.h>
#include <stddef.h>

#define GDIPLUS_OK 0

typedef int (*GdipDisposeImageFn)(void *image);

/* Destroys the icon; returns nonzero on success. */
int DestroyIcon(void *hIcon)
{
    static GdipDisposeImageFn dispose;

    if (dispose == NULL) {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW);
        if (gdiplus == NULL) {
            return 0;
        }
        dispose = (GdipDisposeImageFn)dlsym(gdiplus, "GdipDisposeImage");
        if (dispose == NULL) {
            return 0;
        }
    }
    return hIcon != NULL && dispose(hIcon) == GDIPLUS_OK;
}
