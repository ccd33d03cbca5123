/*
 * Stand-in for the Windows shell's SHGetFileInfo (shell32), built as libshell32.so so that
 * Mono resolves "shell32.dll" to it.
 *
 * Only SHGFI_ICON is served: every existing file gets the same blank placeholder icon,
 * placeholder.ico beside this library, loaded by libgdiplus (Mono's System.Drawing back end).
 * Like a Windows HICON from libgdiplus, the handle is a GDI+ bitmap, so Icon.FromHandle takes
 * it. SHGFI_SMALLICON gives a 16x16 copy, otherwise the icon is the placeholder's 32x32.
 * Strings arrive as UTF-8, the form Mono marshals them in.
 */

#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define SHGFI_SMALLICON 0x1u
#define SHGFI_ICON 0x100u

#define GDIPLUS_OK 0
#define GDIPLUS_NOT_INITIALIZED 18

/* The leading fields of SHFILEINFO; the rest is left untouched. */
typedef struct {
    void *hIcon;
    int iIcon;
} SHFILEINFO_HEAD;

typedef struct {
    uint32_t GdiplusVersion;
    void *DebugEventCallback;
    int32_t SuppressBackgroundThread;
    int32_t SuppressExternalCodecs;
} GdiplusStartupInput;

typedef struct {
    void *NotificationHook;
    void *NotificationUnhook;
} GdiplusStartupOutput;

typedef int (*GdiplusStartupFn)(uintptr_t *token, const GdiplusStartupInput *input,
                                GdiplusStartupOutput *output);
typedef int (*GdipCreateBitmapFromFileFn)(const uint16_t *filename, void **bitmap);
typedef int (*GdipGetImageThumbnailFn)(void *image, unsigned width, unsigned height,
                                       void **thumbnail, void *callback, void *callbackData);
typedef int (*GdipCreateHICONFromBitmapFn)(void *bitmap, void **hicon);
typedef int (*GdipDisposeImageFn)(void *image);

static void *gdiplus;
/* The placeholder icon's absolute path as UTF-16, found when the library is loaded. */
static uint16_t *placeholder;

static void *gdiplus_function(const char *name)
{
    if (gdiplus == NULL) {
        gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW);
        if (gdiplus == NULL) {
            return NULL;
        }
    }
    return dlsym(gdiplus, name);
}

/*
 * Finds the placeholder icon beside this library. It runs at load time, so a library found
 * through a relative LD_LIBRARY_PATH entry is resolved against the directory it was found from.
 */
__attribute__((constructor)) static void find_placeholder(void)
{
    static const char fileName[] = "placeholder.ico";
    Dl_info info;
    const unsigned char *p, *end;
    const char *slash;
    char *library;
    size_t directoryLength, o = 0;
    uint16_t *path;

    if (dladdr((void *)find_placeholder, &info) == 0 || info.dli_fname == NULL
        || (library = realpath(info.dli_fname, NULL)) == NULL) {
        return;
    }
    slash = strrchr(library, '/');
    directoryLength = slash != NULL ? (size_t)(slash - library) + 1 : 0;
    path = malloc((directoryLength + sizeof(fileName)) * sizeof(uint16_t));
    if (path == NULL) {
        free(library);
        return;
    }
    /* The library's directory is UTF-8; each character takes at most as many units. */
    p = (const unsigned char *)library;
    for (end = p + directoryLength; p < end;) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        for (; more > 0 && (*p & 0xC0) == 0x80; more--) {
            c = (c << 6) | (*p++ & 0x3F);
        }
        if (c >= 0x10000) {
            c -= 0x10000;
            path[o++] = (uint16_t)(0xD800 + (c >> 10));
            path[o++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else {
            path[o++] = (uint16_t)c;
        }
    }
    for (p = (const unsigned char *)fileName; *p != 0; p++) {
        path[o++] = *p;
    }
    path[o] = 0;
    free(library);
    placeholder = path;
}

/* Loads the placeholder and turns it into an HICON of the given size. */
static void *create_placeholder_icon(unsigned size)
{
    GdiplusStartupFn startup = (GdiplusStartupFn)gdiplus_function("GdiplusStartup");
    GdipCreateBitmapFromFileFn fromFile =
        (GdipCreateBitmapFromFileFn)gdiplus_function("GdipCreateBitmapFromFile");
    GdipGetImageThumbnailFn thumbnail =
        (GdipGetImageThumbnailFn)gdiplus_function("GdipGetImageThumbnail");
    GdipCreateHICONFromBitmapFn toIcon =
        (GdipCreateHICONFromBitmapFn)gdiplus_function("GdipCreateHICONFromBitmap");
    GdipDisposeImageFn dispose = (GdipDisposeImageFn)gdiplus_function("GdipDisposeImage");
    void *bitmap = NULL, *sized = NULL, *icon = NULL;
    int status;

    if (placeholder == NULL || startup == NULL || fromFile == NULL || thumbnail == NULL
        || toIcon == NULL || dispose == NULL) {
        return NULL;
    }
    status = fromFile(placeholder, &bitmap);
    if (status == GDIPLUS_NOT_INITIALIZED) {
        /* System.Drawing has not started GDI+ yet in this process. */
        GdiplusStartupInput input = { 1, NULL, 0, 0 };
        GdiplusStartupOutput output = { NULL, NULL };
        uintptr_t token = 0;
        if (startup(&token, &input, &output) == GDIPLUS_OK) {
            status = fromFile(placeholder, &bitmap);
        }
    }
    if (status != GDIPLUS_OK) {
        return NULL;
    }
    if (thumbnail(bitmap, size, size, &sized, NULL, NULL) == GDIPLUS_OK) {
        if (toIcon(sized, &icon) != GDIPLUS_OK) {
            icon = NULL;
        }
        dispose(sized);
    }
    dispose(bitmap);
    return icon;
}

/*
 * Gives the file's icon when uFlags holds SHGFI_ICON. Returns nonzero on success and 0 when
 * the file does not exist or no icon can be made.
 */
uintptr_t SHGetFileInfo(const char *pszPath, uint32_t dwFileAttributes, void *psfi,
                        uint32_t cbFileInfo, uint32_t uFlags)
{
    SHFILEINFO_HEAD *info = psfi;
    struct stat status;

    (void)dwFileAttributes;
    if (pszPath == NULL || stat(pszPath, &status) != 0) {
        return 0;
    }
    if ((uFlags & SHGFI_ICON) != 0) {
        if (info == NULL || cbFileInfo < sizeof(SHFILEINFO_HEAD)) {
            return 0;
        }
        info->hIcon = create_placeholder_icon((uFlags & SHGFI_SMALLICON) != 0 ? 16 : 32);
        info->iIcon = 0;
        if (info->hIcon == NULL) {
            return 0;
        }
    }
    return 1;
}
