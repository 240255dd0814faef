/* Stand-in for the Windows system DLLs (kernel32, shell32, netapi32, advapi32) that the library imports:
 * module loading. LoadLibrary opens a file with dlopen and answers a Windows system DLL name with this library
 * itself; GetProcAddress is dlsym. Strings from the managed side are UTF-16 (char16_t), as on Windows. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "windows.h"

static __thread uint32_t last_error;

/* Mono reads errno for Marshal.GetLastWin32Error on Linux, so the code goes there too. */
void set_last_error(uint32_t code) { last_error = code; errno = (int)code; }

uint32_t GetLastError(void) { return last_error; }

char *utf16_to_utf8(const char16_t *s)
{
    size_t n = 0, i = 0, o = 0;
    if (!s) return NULL;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    while (i < n) {
        uint32_t c = s[i++];
        if (c >= 0xD800 && c < 0xDC00 && i < n && s[i] >= 0xDC00 && s[i] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i++] - 0xDC00);
        if (c < 0x80) out[o++] = c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return out;
}

size_t utf8_to_utf16(const char *s, char16_t *out, size_t cap)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (out && n + 2 < cap) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
            n += 2;
        } else {
            if (out && n + 1 < cap) out[n] = c;
            n++;
        }
    }
    if (out && cap) out[n < cap ? n : cap - 1] = 0;
    return n;
}

static int is_system_dll(const char *name)
{
    static const char *system_dlls[] = { "kernel32.dll", "shell32.dll", "netapi32.dll", "advapi32.dll", "kernel32", NULL };
    for (int i = 0; system_dlls[i]; i++)
        if (strcasecmp(name, system_dlls[i]) == 0) return 1;
    return 0;
}

static void *self_handle(void)
{
    Dl_info info;
    if (!dladdr((void *)self_handle, &info)) return NULL;
    return dlopen(info.dli_fname, RTLD_NOW);
}

void *LoadLibraryW(const char16_t *file)
{
    char *name = utf16_to_utf8(file);
    void *h = NULL;
    if (!name) { set_last_error(ERROR_INVALID_PARAMETER); return NULL; }
    h = is_system_dll(name) ? self_handle() : dlopen(name, RTLD_NOW);
    if (!h) set_last_error(ERROR_MOD_NOT_FOUND);
    free(name);
    return h;
}

void *GetProcAddress(void *module, const char *name)
{
    void *p = (module && name) ? dlsym(module, name) : NULL;
    if (!p) set_last_error(ERROR_PROC_NOT_FOUND);
    return p;
}

int32_t FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
