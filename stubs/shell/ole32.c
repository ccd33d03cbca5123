/*
 * Stand-in for the Windows shell's ShellLink COM class (ole32 CoCreateInstance with
 * CLSID_ShellLink), built as libole32.so so that Mono resolves "ole32.dll" to it.
 *
 * The object answers IUnknown, IShellLinkW, IPersist, IPersistFile and IPersistStream.
 * A shortcut is kept as an executable "#!/bin/sh" script, so starting the shortcut runs its
 * target:
 *
 *     #!/bin/sh
 *     # Description: <description>
 *     # WorkingDirectory: <directory>
 *     # IconLocation: <icon path>,<icon index>
 *     # Hotkey: <hotkey word>
 *     # ShowCommand: <show command>
 *     cd '<directory>' || exit 1            (only when a working directory is set)
 *     exec '<target>' <arguments> "$@"
 *
 * The arguments are written as they are, so they are split and unquoted by sh. Line breaks in
 * any field are written as spaces. Strings cross the interface as UTF-16 (Windows WCHAR) and
 * are stored as UTF-8.
 */

#include <errno.h>
#include <fcntl.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef uint32_t ULONG;
typedef int32_t BOOL;

typedef struct {
    uint32_t Data1;
    uint16_t Data2;
    uint16_t Data3;
    uint8_t Data4[8];
} GUID;

#define S_OK ((HRESULT)0)
#define S_FALSE ((HRESULT)1)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define STG_E_READFAULT ((HRESULT)0x8003001E)
#define HRESULT_FROM_WIN32(x) ((HRESULT)(0x80070000u | (uint32_t)(x)))

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5

#define SW_SHOWNORMAL 1

static const GUID CLSID_ShellLink = { 0x00021401, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IUnknown = { 0x00000000, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IShellLinkW = { 0x000214F9, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IPersist = { 0x0000010C, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IPersistFile = { 0x0000010B, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IPersistStream = { 0x00000109, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* The caller's IStream; only Read and Write are used. */
typedef struct IStream IStream;
typedef struct {
    HRESULT (*QueryInterface)(IStream *self, const GUID *riid, void **ppv);
    ULONG (*AddRef)(IStream *self);
    ULONG (*Release)(IStream *self);
    HRESULT (*Read)(IStream *self, void *pv, ULONG cb, ULONG *pcbRead);
    HRESULT (*Write)(IStream *self, const void *pv, ULONG cb, ULONG *pcbWritten);
} IStreamVtbl;
struct IStream {
    const IStreamVtbl *lpVtbl;
};

typedef struct ShellLink ShellLink;

typedef struct {
    HRESULT (*QueryInterface)(void *self, const GUID *riid, void **ppv);
    ULONG (*AddRef)(void *self);
    ULONG (*Release)(void *self);
    HRESULT (*GetPath)(void *self, WCHAR *pszFile, int cch, void *pfd, uint32_t fFlags);
    HRESULT (*GetIDList)(void *self, void **ppidl);
    HRESULT (*SetIDList)(void *self, const void *pidl);
    HRESULT (*GetDescription)(void *self, WCHAR *pszName, int cch);
    HRESULT (*SetDescription)(void *self, const WCHAR *pszName);
    HRESULT (*GetWorkingDirectory)(void *self, WCHAR *pszDir, int cch);
    HRESULT (*SetWorkingDirectory)(void *self, const WCHAR *pszDir);
    HRESULT (*GetArguments)(void *self, WCHAR *pszArgs, int cch);
    HRESULT (*SetArguments)(void *self, const WCHAR *pszArgs);
    HRESULT (*GetHotkey)(void *self, uint16_t *pwHotkey);
    HRESULT (*SetHotkey)(void *self, uint16_t wHotkey);
    HRESULT (*GetShowCmd)(void *self, int *piShowCmd);
    HRESULT (*SetShowCmd)(void *self, int iShowCmd);
    HRESULT (*GetIconLocation)(void *self, WCHAR *pszIconPath, int cch, int *piIcon);
    HRESULT (*SetIconLocation)(void *self, const WCHAR *pszIconPath, int iIcon);
    HRESULT (*SetRelativePath)(void *self, const WCHAR *pszPathRel, uint32_t dwReserved);
    HRESULT (*Resolve)(void *self, void *hwnd, uint32_t fFlags);
    HRESULT (*SetPath)(void *self, const WCHAR *pszFile);
} IShellLinkWVtbl;

typedef struct {
    HRESULT (*QueryInterface)(void *self, const GUID *riid, void **ppv);
    ULONG (*AddRef)(void *self);
    ULONG (*Release)(void *self);
    HRESULT (*GetClassID)(void *self, GUID *pClassID);
    HRESULT (*IsDirty)(void *self);
    HRESULT (*Load)(void *self, const WCHAR *pszFileName, uint32_t dwMode);
    HRESULT (*Save)(void *self, const WCHAR *pszFileName, BOOL fRemember);
    HRESULT (*SaveCompleted)(void *self, const WCHAR *pszFileName);
    HRESULT (*GetCurFile)(void *self, WCHAR **ppszFileName);
} IPersistFileVtbl;

typedef struct {
    HRESULT (*QueryInterface)(void *self, const GUID *riid, void **ppv);
    ULONG (*AddRef)(void *self);
    ULONG (*Release)(void *self);
    HRESULT (*GetClassID)(void *self, GUID *pClassID);
    HRESULT (*IsDirty)(void *self);
    HRESULT (*Load)(void *self, IStream *pStm);
    HRESULT (*Save)(void *self, IStream *pStm, BOOL fClearDirty);
    HRESULT (*GetSizeMax)(void *self, uint64_t *pcbSize);
} IPersistStreamVtbl;

struct ShellLink {
    const IShellLinkWVtbl *shellLinkVtbl;       /* IUnknown and IShellLinkW */
    const IPersistFileVtbl *persistFileVtbl;    /* IPersist and IPersistFile */
    const IPersistStreamVtbl *persistStreamVtbl;
    ULONG refs;
    /* The link fields, UTF-8, never NULL. */
    char *path;
    char *arguments;
    char *description;
    char *workingDirectory;
    char *iconPath;
    int iconIndex;
    uint16_t hotkey;
    int showCmd;
    int dirty;
    char *currentFile;                          /* IPersistFile's current file, or NULL */
};

#define FROM_SHELLLINK(p) ((ShellLink *)(p))
#define FROM_PERSISTFILE(p) ((ShellLink *)((char *)(p) - offsetof(ShellLink, persistFileVtbl)))
#define FROM_PERSISTSTREAM(p) ((ShellLink *)((char *)(p) - offsetof(ShellLink, persistStreamVtbl)))

/* ---- Strings ---------------------------------------------------------------------------- */

/* Converts a null-terminated UTF-16 string to a newly allocated UTF-8 string. */
static char *utf16_to_utf8(const WCHAR *s)
{
    size_t n = 0, i, o = 0;
    char *r;

    if (s == NULL) {
        return strdup("");
    }
    while (s[n] != 0) {
        n++;
    }
    r = malloc(n * 3 + 1);
    if (r == NULL) {
        return NULL;
    }
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        } else if (c >= 0xD800 && c <= 0xDFFF) {
            c = 0xFFFD;
        }
        if (c < 0x80) {
            r[o++] = (char)c;
        } else if (c < 0x800) {
            r[o++] = (char)(0xC0 | (c >> 6));
            r[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            r[o++] = (char)(0xE0 | (c >> 12));
            r[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            r[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            r[o++] = (char)(0xF0 | (c >> 18));
            r[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            r[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            r[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    r[o] = 0;
    return r;
}

/*
 * Converts a UTF-8 string to UTF-16 into buf, which holds cch characters with the terminating
 * null; a longer string is cut. Returns the number of characters written before the null.
 */
static size_t utf8_to_utf16(const char *s, WCHAR *buf, size_t cch)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t o = 0;

    if (buf == NULL || cch == 0) {
        return 0;
    }
    while (*p != 0) {
        uint32_t c = *p++;
        int more = 0;
        if (c >= 0xF0 && c < 0xF8) {
            c &= 0x07;
            more = 3;
        } else if (c >= 0xE0) {
            c &= 0x0F;
            more = 2;
        } else if (c >= 0xC0) {
            c &= 0x1F;
            more = 1;
        } else if (c >= 0x80) {
            c = 0xFFFD;
        }
        while (more > 0 && (*p & 0xC0) == 0x80) {
            c = (c << 6) | (*p++ & 0x3F);
            more--;
        }
        if (more > 0 || c > 0x10FFFF) {
            c = 0xFFFD;
        }
        if (c >= 0x10000) {
            if (o + 2 > cch - 1) {
                break;
            }
            c -= 0x10000;
            buf[o++] = (WCHAR)(0xD800 + (c >> 10));
            buf[o++] = (WCHAR)(0xDC00 + (c & 0x3FF));
        } else {
            if (o + 1 > cch - 1) {
                break;
            }
            buf[o++] = (WCHAR)c;
        }
    }
    buf[o] = 0;
    return o;
}

/* Replaces a field with the UTF-16 value. */
static HRESULT set_field(ShellLink *link, char **field, const WCHAR *value)
{
    char *s = utf16_to_utf8(value);
    if (s == NULL) {
        return E_OUTOFMEMORY;
    }
    free(*field);
    *field = s;
    link->dirty = 1;
    return S_OK;
}

static HRESULT get_field(const char *field, WCHAR *buf, int cch)
{
    if (buf == NULL || cch <= 0) {
        return E_INVALIDARG;
    }
    utf8_to_utf16(field, buf, (size_t)cch);
    return S_OK;
}

/* ---- Script format ---------------------------------------------------------------------- */

typedef struct {
    char *data;
    size_t length;
    size_t capacity;
    int failed;
} Buffer;

static void buffer_append(Buffer *b, const char *s, size_t n)
{
    if (b->failed) {
        return;
    }
    if (b->length + n + 1 > b->capacity) {
        size_t capacity = (b->length + n + 1) * 2;
        char *data = realloc(b->data, capacity);
        if (data == NULL) {
            b->failed = 1;
            return;
        }
        b->data = data;
        b->capacity = capacity;
    }
    memcpy(b->data + b->length, s, n);
    b->length += n;
    b->data[b->length] = 0;
}

static void buffer_puts(Buffer *b, const char *s)
{
    buffer_append(b, s, strlen(s));
}

/* Appends a field value with its line breaks written as spaces. */
static void buffer_put_line_text(Buffer *b, const char *s)
{
    for (; *s != 0; s++) {
        buffer_append(b, (*s == '\n' || *s == '\r') ? " " : s, 1);
    }
}

/* Appends a value as one single-quoted sh word. */
static void buffer_put_quoted(Buffer *b, const char *s)
{
    buffer_puts(b, "'");
    for (; *s != 0; s++) {
        if (*s == '\'') {
            buffer_puts(b, "'\\''");
        } else {
            buffer_append(b, (*s == '\n' || *s == '\r') ? " " : s, 1);
        }
    }
    buffer_puts(b, "'");
}

/* Writes the link as the shortcut script. */
static int serialize(const ShellLink *link, Buffer *b)
{
    char number[32];

    memset(b, 0, sizeof(*b));
    buffer_puts(b, "#!/bin/sh\n# Description: ");
    buffer_put_line_text(b, link->description);
    buffer_puts(b, "\n# WorkingDirectory: ");
    buffer_put_line_text(b, link->workingDirectory);
    buffer_puts(b, "\n# IconLocation: ");
    buffer_put_line_text(b, link->iconPath);
    snprintf(number, sizeof(number), ",%d", link->iconIndex);
    buffer_puts(b, number);
    snprintf(number, sizeof(number), "\n# Hotkey: %u", (unsigned)link->hotkey);
    buffer_puts(b, number);
    snprintf(number, sizeof(number), "\n# ShowCommand: %d\n", link->showCmd);
    buffer_puts(b, number);
    if (link->workingDirectory[0] != 0) {
        buffer_puts(b, "cd ");
        buffer_put_quoted(b, link->workingDirectory);
        buffer_puts(b, " || exit 1\n");
    }
    buffer_puts(b, "exec ");
    buffer_put_quoted(b, link->path);
    buffer_puts(b, " ");
    if (link->arguments[0] != 0) {
        buffer_put_line_text(b, link->arguments);
        buffer_puts(b, " ");
    }
    buffer_puts(b, "\"$@\"\n");
    if (b->failed) {
        free(b->data);
        b->data = NULL;
        return 0;
    }
    return 1;
}

static char *copy_range(const char *s, size_t n)
{
    char *r = malloc(n + 1);
    if (r != NULL) {
        memcpy(r, s, n);
        r[n] = 0;
    }
    return r;
}

/* Returns the value of a "# Name: value" line, or NULL when the line is another one. */
static const char *comment_value(const char *line, const char *name)
{
    size_t n = strlen(name);
    if (strncmp(line, "# ", 2) == 0 && strncmp(line + 2, name, n) == 0
        && strncmp(line + 2 + n, ": ", 2) == 0) {
        return line + 4 + n;
    }
    return NULL;
}

/*
 * Reads the exec line: one quoted sh word (the target), then the arguments up to the
 * trailing "$@".
 */
static int parse_exec(const char *line, size_t length, char **path, char **arguments)
{
    const char *p = line + 5, *end = line + length;
    Buffer target;
    size_t n;

    memset(&target, 0, sizeof(target));
    buffer_puts(&target, "");
    while (p < end && *p != ' ') {
        if (*p == '\'') {
            const char *q = memchr(p + 1, '\'', (size_t)(end - p - 1));
            if (q == NULL) {
                free(target.data);
                return 0;
            }
            buffer_append(&target, p + 1, (size_t)(q - p - 1));
            p = q + 1;
        } else if (*p == '\\' && p + 1 < end) {
            buffer_append(&target, p + 1, 1);
            p += 2;
        } else {
            buffer_append(&target, p, 1);
            p++;
        }
    }
    if (target.failed) {
        free(target.data);
        return 0;
    }
    if (p < end) {
        p++;
    }
    n = (size_t)(end - p);
    if (n >= 4 && memcmp(end - 4, "\"$@\"", 4) == 0) {
        n -= 4;
        while (n > 0 && p[n - 1] == ' ') {
            n--;
        }
    }
    *path = target.data;
    *arguments = copy_range(p, n);
    return *arguments != NULL;
}

/* Replaces the link fields with those of a shortcut script. */
static HRESULT deserialize(ShellLink *link, const char *data, size_t size)
{
    const char *line = data, *end = data + size;
    char *description = NULL, *workingDirectory = NULL, *iconPath = NULL;
    char *path = NULL, *arguments = NULL;
    int iconIndex = 0, showCmd = SW_SHOWNORMAL, found = 0;
    unsigned long hotkey = 0;

    if (size < 10 || memcmp(data, "#!/bin/sh\n", 10) != 0) {
        return E_FAIL;
    }
    while (line < end) {
        const char *eol = memchr(line, '\n', (size_t)(end - line));
        size_t length = (eol != NULL ? eol : end) - line;
        char *text = copy_range(line, length);
        const char *value;

        if (text == NULL) {
            found = -1;
            break;
        }
        if ((value = comment_value(text, "Description")) != NULL) {
            free(description);
            description = strdup(value);
        } else if ((value = comment_value(text, "WorkingDirectory")) != NULL) {
            free(workingDirectory);
            workingDirectory = strdup(value);
        } else if ((value = comment_value(text, "IconLocation")) != NULL) {
            const char *comma = strrchr(value, ',');
            free(iconPath);
            if (comma != NULL) {
                iconPath = copy_range(value, (size_t)(comma - value));
                iconIndex = atoi(comma + 1);
            } else {
                iconPath = strdup(value);
            }
        } else if ((value = comment_value(text, "Hotkey")) != NULL) {
            hotkey = strtoul(value, NULL, 0);
        } else if ((value = comment_value(text, "ShowCommand")) != NULL) {
            showCmd = atoi(value);
        } else if (strncmp(text, "exec ", 5) == 0 && !found) {
            found = parse_exec(text, length, &path, &arguments) ? 1 : -1;
        }
        free(text);
        line = (eol != NULL) ? eol + 1 : end;
    }
    if (found != 1) {
        free(description);
        free(workingDirectory);
        free(iconPath);
        free(path);
        free(arguments);
        return E_FAIL;
    }
    free(link->description);
    free(link->workingDirectory);
    free(link->iconPath);
    free(link->path);
    free(link->arguments);
    link->description = description != NULL ? description : strdup("");
    link->workingDirectory = workingDirectory != NULL ? workingDirectory : strdup("");
    link->iconPath = iconPath != NULL ? iconPath : strdup("");
    link->path = path;
    link->arguments = arguments;
    link->iconIndex = iconIndex;
    link->hotkey = (uint16_t)hotkey;
    link->showCmd = showCmd;
    link->dirty = 0;
    if (link->description == NULL || link->workingDirectory == NULL || link->iconPath == NULL) {
        return E_OUTOFMEMORY;
    }
    return S_OK;
}

static HRESULT hresult_from_errno(int error)
{
    switch (error) {
    case ENOENT:
        return HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND);
    case ENOTDIR:
        return HRESULT_FROM_WIN32(ERROR_PATH_NOT_FOUND);
    case EACCES:
    case EPERM:
        return HRESULT_FROM_WIN32(ERROR_ACCESS_DENIED);
    case ENOMEM:
        return E_OUTOFMEMORY;
    default:
        return E_FAIL;
    }
}

/* ---- IUnknown --------------------------------------------------------------------------- */

static int guid_equal(const GUID *a, const GUID *b)
{
    return memcmp(a, b, sizeof(GUID)) == 0;
}

static HRESULT link_query_interface(ShellLink *link, const GUID *riid, void **ppv)
{
    if (ppv == NULL) {
        return E_POINTER;
    }
    if (riid == NULL) {
        *ppv = NULL;
        return E_INVALIDARG;
    }
    if (guid_equal(riid, &IID_IUnknown) || guid_equal(riid, &IID_IShellLinkW)) {
        *ppv = &link->shellLinkVtbl;
    } else if (guid_equal(riid, &IID_IPersist) || guid_equal(riid, &IID_IPersistFile)) {
        *ppv = &link->persistFileVtbl;
    } else if (guid_equal(riid, &IID_IPersistStream)) {
        *ppv = &link->persistStreamVtbl;
    } else {
        *ppv = NULL;
        return E_NOINTERFACE;
    }
    __atomic_add_fetch(&link->refs, 1, __ATOMIC_SEQ_CST);
    return S_OK;
}

static ULONG link_add_ref(ShellLink *link)
{
    return __atomic_add_fetch(&link->refs, 1, __ATOMIC_SEQ_CST);
}

static ULONG link_release(ShellLink *link)
{
    ULONG refs = __atomic_sub_fetch(&link->refs, 1, __ATOMIC_SEQ_CST);
    if (refs == 0) {
        free(link->path);
        free(link->arguments);
        free(link->description);
        free(link->workingDirectory);
        free(link->iconPath);
        free(link->currentFile);
        free(link);
    }
    return refs;
}

/* ---- IShellLinkW ------------------------------------------------------------------------ */

static HRESULT sl_QueryInterface(void *self, const GUID *riid, void **ppv)
{
    return link_query_interface(FROM_SHELLLINK(self), riid, ppv);
}

static ULONG sl_AddRef(void *self)
{
    return link_add_ref(FROM_SHELLLINK(self));
}

static ULONG sl_Release(void *self)
{
    return link_release(FROM_SHELLLINK(self));
}

/* WIN32_FIND_DATAW is 592 bytes; the stand-in leaves it zeroed. */
#define WIN32_FIND_DATAW_SIZE 592

static HRESULT sl_GetPath(void *self, WCHAR *pszFile, int cch, void *pfd, uint32_t fFlags)
{
    (void)fFlags;
    if (pfd != NULL) {
        memset(pfd, 0, WIN32_FIND_DATAW_SIZE);
    }
    return get_field(FROM_SHELLLINK(self)->path, pszFile, cch);
}

static HRESULT sl_GetIDList(void *self, void **ppidl)
{
    (void)self;
    if (ppidl != NULL) {
        *ppidl = NULL;
    }
    return E_NOTIMPL;
}

static HRESULT sl_SetIDList(void *self, const void *pidl)
{
    (void)self;
    (void)pidl;
    return E_NOTIMPL;
}

static HRESULT sl_GetDescription(void *self, WCHAR *pszName, int cch)
{
    return get_field(FROM_SHELLLINK(self)->description, pszName, cch);
}

static HRESULT sl_SetDescription(void *self, const WCHAR *pszName)
{
    ShellLink *link = FROM_SHELLLINK(self);
    return set_field(link, &link->description, pszName);
}

static HRESULT sl_GetWorkingDirectory(void *self, WCHAR *pszDir, int cch)
{
    return get_field(FROM_SHELLLINK(self)->workingDirectory, pszDir, cch);
}

static HRESULT sl_SetWorkingDirectory(void *self, const WCHAR *pszDir)
{
    ShellLink *link = FROM_SHELLLINK(self);
    return set_field(link, &link->workingDirectory, pszDir);
}

static HRESULT sl_GetArguments(void *self, WCHAR *pszArgs, int cch)
{
    return get_field(FROM_SHELLLINK(self)->arguments, pszArgs, cch);
}

static HRESULT sl_SetArguments(void *self, const WCHAR *pszArgs)
{
    ShellLink *link = FROM_SHELLLINK(self);
    return set_field(link, &link->arguments, pszArgs);
}

static HRESULT sl_GetHotkey(void *self, uint16_t *pwHotkey)
{
    if (pwHotkey == NULL) {
        return E_POINTER;
    }
    *pwHotkey = FROM_SHELLLINK(self)->hotkey;
    return S_OK;
}

static HRESULT sl_SetHotkey(void *self, uint16_t wHotkey)
{
    ShellLink *link = FROM_SHELLLINK(self);
    link->hotkey = wHotkey;
    link->dirty = 1;
    return S_OK;
}

static HRESULT sl_GetShowCmd(void *self, int *piShowCmd)
{
    if (piShowCmd == NULL) {
        return E_POINTER;
    }
    *piShowCmd = FROM_SHELLLINK(self)->showCmd;
    return S_OK;
}

static HRESULT sl_SetShowCmd(void *self, int iShowCmd)
{
    ShellLink *link = FROM_SHELLLINK(self);
    link->showCmd = iShowCmd;
    link->dirty = 1;
    return S_OK;
}

static HRESULT sl_GetIconLocation(void *self, WCHAR *pszIconPath, int cch, int *piIcon)
{
    ShellLink *link = FROM_SHELLLINK(self);
    if (piIcon == NULL) {
        return E_POINTER;
    }
    *piIcon = link->iconIndex;
    return get_field(link->iconPath, pszIconPath, cch);
}

static HRESULT sl_SetIconLocation(void *self, const WCHAR *pszIconPath, int iIcon)
{
    ShellLink *link = FROM_SHELLLINK(self);
    link->iconIndex = iIcon;
    return set_field(link, &link->iconPath, pszIconPath);
}

static HRESULT sl_SetRelativePath(void *self, const WCHAR *pszPathRel, uint32_t dwReserved)
{
    (void)self;
    (void)pszPathRel;
    (void)dwReserved;
    return S_OK;
}

static HRESULT sl_Resolve(void *self, void *hwnd, uint32_t fFlags)
{
    (void)self;
    (void)hwnd;
    (void)fFlags;
    return S_OK;
}

static HRESULT sl_SetPath(void *self, const WCHAR *pszFile)
{
    ShellLink *link = FROM_SHELLLINK(self);
    return set_field(link, &link->path, pszFile);
}

static const IShellLinkWVtbl shellLinkVtbl = {
    sl_QueryInterface, sl_AddRef, sl_Release,
    sl_GetPath, sl_GetIDList, sl_SetIDList,
    sl_GetDescription, sl_SetDescription,
    sl_GetWorkingDirectory, sl_SetWorkingDirectory,
    sl_GetArguments, sl_SetArguments,
    sl_GetHotkey, sl_SetHotkey,
    sl_GetShowCmd, sl_SetShowCmd,
    sl_GetIconLocation, sl_SetIconLocation,
    sl_SetRelativePath, sl_Resolve, sl_SetPath
};

/* ---- IPersistFile ----------------------------------------------------------------------- */

static HRESULT pf_QueryInterface(void *self, const GUID *riid, void **ppv)
{
    return link_query_interface(FROM_PERSISTFILE(self), riid, ppv);
}

static ULONG pf_AddRef(void *self)
{
    return link_add_ref(FROM_PERSISTFILE(self));
}

static ULONG pf_Release(void *self)
{
    return link_release(FROM_PERSISTFILE(self));
}

static HRESULT get_class_id(GUID *pClassID)
{
    if (pClassID == NULL) {
        return E_POINTER;
    }
    *pClassID = CLSID_ShellLink;
    return S_OK;
}

static HRESULT pf_GetClassID(void *self, GUID *pClassID)
{
    (void)self;
    return get_class_id(pClassID);
}

static HRESULT pf_IsDirty(void *self)
{
    return FROM_PERSISTFILE(self)->dirty ? S_OK : S_FALSE;
}

static HRESULT pf_Load(void *self, const WCHAR *pszFileName, uint32_t dwMode)
{
    ShellLink *link = FROM_PERSISTFILE(self);
    char *name, *data = NULL;
    size_t size = 0, capacity = 0;
    HRESULT hr;
    FILE *file;

    (void)dwMode;
    if (pszFileName == NULL) {
        return E_INVALIDARG;
    }
    name = utf16_to_utf8(pszFileName);
    if (name == NULL) {
        return E_OUTOFMEMORY;
    }
    file = fopen(name, "rb");
    if (file == NULL) {
        hr = hresult_from_errno(errno);
        free(name);
        return hr;
    }
    for (;;) {
        size_t n;
        if (size == capacity) {
            char *more = realloc(data, capacity + 4096);
            if (more == NULL) {
                break;
            }
            data = more;
            capacity += 4096;
        }
        n = fread(data + size, 1, capacity - size, file);
        if (n == 0) {
            break;
        }
        size += n;
    }
    hr = ferror(file) ? E_FAIL : (data == NULL ? E_OUTOFMEMORY : deserialize(link, data, size));
    fclose(file);
    free(data);
    if (hr == S_OK) {
        free(link->currentFile);
        link->currentFile = name;
    } else {
        free(name);
    }
    return hr;
}

static HRESULT pf_Save(void *self, const WCHAR *pszFileName, BOOL fRemember)
{
    ShellLink *link = FROM_PERSISTFILE(self);
    char *name;
    Buffer script;
    struct stat status;
    size_t written = 0;
    HRESULT hr = S_OK;
    int fd;

    if (pszFileName != NULL) {
        name = utf16_to_utf8(pszFileName);
    } else if (link->currentFile != NULL) {
        name = strdup(link->currentFile);
        fRemember = 1;
    } else {
        return E_INVALIDARG;
    }
    if (name == NULL) {
        return E_OUTOFMEMORY;
    }
    if (!serialize(link, &script)) {
        free(name);
        return E_OUTOFMEMORY;
    }
    fd = open(name, O_WRONLY | O_CREAT | O_TRUNC, 0777);
    if (fd < 0) {
        hr = hresult_from_errno(errno);
    } else {
        while (written < script.length) {
            ssize_t n = write(fd, script.data + written, script.length - written);
            if (n < 0) {
                if (errno == EINTR) {
                    continue;
                }
                hr = hresult_from_errno(errno);
                break;
            }
            written += (size_t)n;
        }
        /* The shortcut is run by the shell, so each read permission gets its run bit. */
        if (hr == S_OK && fstat(fd, &status) == 0) {
            fchmod(fd, (status.st_mode & 07777) | ((status.st_mode & 0444) >> 2));
        }
        if (close(fd) != 0 && hr == S_OK) {
            hr = hresult_from_errno(errno);
        }
    }
    free(script.data);
    if (hr == S_OK && fRemember) {
        free(link->currentFile);
        link->currentFile = name;
        link->dirty = 0;
    } else {
        free(name);
    }
    return hr;
}

static HRESULT pf_SaveCompleted(void *self, const WCHAR *pszFileName)
{
    (void)self;
    (void)pszFileName;
    return S_OK;
}

static HRESULT pf_GetCurFile(void *self, WCHAR **ppszFileName)
{
    ShellLink *link = FROM_PERSISTFILE(self);
    size_t length;

    if (ppszFileName == NULL) {
        return E_POINTER;
    }
    length = link->currentFile != NULL ? strlen(link->currentFile) + 1 : 1;
    *ppszFileName = malloc(length * sizeof(WCHAR));
    if (*ppszFileName == NULL) {
        return E_OUTOFMEMORY;
    }
    utf8_to_utf16(link->currentFile != NULL ? link->currentFile : "", *ppszFileName, length);
    return link->currentFile != NULL ? S_OK : S_FALSE;
}

static const IPersistFileVtbl persistFileVtbl = {
    pf_QueryInterface, pf_AddRef, pf_Release,
    pf_GetClassID, pf_IsDirty, pf_Load, pf_Save, pf_SaveCompleted, pf_GetCurFile
};

/* ---- IPersistStream --------------------------------------------------------------------- */

static HRESULT ps_QueryInterface(void *self, const GUID *riid, void **ppv)
{
    return link_query_interface(FROM_PERSISTSTREAM(self), riid, ppv);
}

static ULONG ps_AddRef(void *self)
{
    return link_add_ref(FROM_PERSISTSTREAM(self));
}

static ULONG ps_Release(void *self)
{
    return link_release(FROM_PERSISTSTREAM(self));
}

static HRESULT ps_GetClassID(void *self, GUID *pClassID)
{
    (void)self;
    return get_class_id(pClassID);
}

static HRESULT ps_IsDirty(void *self)
{
    return FROM_PERSISTSTREAM(self)->dirty ? S_OK : S_FALSE;
}

/* Reads the stream from its current position to its end. */
static HRESULT ps_Load(void *self, IStream *pStm)
{
    ShellLink *link = FROM_PERSISTSTREAM(self);
    char *data = NULL;
    size_t size = 0, capacity = 0;
    HRESULT hr = S_OK;

    if (pStm == NULL) {
        return E_POINTER;
    }
    for (;;) {
        ULONG n = 0;
        if (size == capacity) {
            char *more = realloc(data, capacity + 4096);
            if (more == NULL) {
                hr = E_OUTOFMEMORY;
                break;
            }
            data = more;
            capacity += 4096;
        }
        hr = pStm->lpVtbl->Read(pStm, data + size, (ULONG)(capacity - size), &n);
        if (hr < 0) {
            break;
        }
        hr = S_OK;
        if (n == 0) {
            break;
        }
        size += n;
    }
    if (hr == S_OK) {
        hr = deserialize(link, data, size);
    }
    free(data);
    return hr;
}

static HRESULT ps_Save(void *self, IStream *pStm, BOOL fClearDirty)
{
    ShellLink *link = FROM_PERSISTSTREAM(self);
    Buffer script;
    ULONG written = 0;
    HRESULT hr;

    if (pStm == NULL) {
        return E_POINTER;
    }
    if (!serialize(link, &script)) {
        return E_OUTOFMEMORY;
    }
    hr = pStm->lpVtbl->Write(pStm, script.data, (ULONG)script.length, &written);
    if (hr >= 0 && written != script.length) {
        hr = STG_E_READFAULT;
    }
    free(script.data);
    if (hr >= 0) {
        hr = S_OK;
        if (fClearDirty) {
            link->dirty = 0;
        }
    }
    return hr;
}

static HRESULT ps_GetSizeMax(void *self, uint64_t *pcbSize)
{
    Buffer script;

    if (pcbSize == NULL) {
        return E_POINTER;
    }
    if (!serialize(FROM_PERSISTSTREAM(self), &script)) {
        return E_OUTOFMEMORY;
    }
    *pcbSize = script.length;
    free(script.data);
    return S_OK;
}

static const IPersistStreamVtbl persistStreamVtbl = {
    ps_QueryInterface, ps_AddRef, ps_Release,
    ps_GetClassID, ps_IsDirty, ps_Load, ps_Save, ps_GetSizeMax
};

/* ---- ole32 exports ---------------------------------------------------------------------- */

/* Creates an object of the ShellLink class; any other class is not registered. */
HRESULT CoCreateInstance(const GUID *rclsid, void *pUnkOuter, uint32_t dwClsContext,
                         const GUID *riid, void **ppv)
{
    ShellLink *link;
    HRESULT hr;

    (void)dwClsContext;
    if (ppv == NULL) {
        return E_POINTER;
    }
    *ppv = NULL;
    if (rclsid == NULL || !guid_equal(rclsid, &CLSID_ShellLink)) {
        return REGDB_E_CLASSNOTREG;
    }
    if (pUnkOuter != NULL) {
        return CLASS_E_NOAGGREGATION;
    }
    link = calloc(1, sizeof(*link));
    if (link == NULL) {
        return E_OUTOFMEMORY;
    }
    link->shellLinkVtbl = &shellLinkVtbl;
    link->persistFileVtbl = &persistFileVtbl;
    link->persistStreamVtbl = &persistStreamVtbl;
    link->refs = 1;
    link->path = strdup("");
    link->arguments = strdup("");
    link->description = strdup("");
    link->workingDirectory = strdup("");
    link->iconPath = strdup("");
    link->showCmd = SW_SHOWNORMAL;
    if (link->path == NULL || link->arguments == NULL || link->description == NULL
        || link->workingDirectory == NULL || link->iconPath == NULL) {
        link_release(link);
        return E_OUTOFMEMORY;
    }
    hr = link_query_interface(link, riid, ppv);
    link_release(link);
    return hr;
}
