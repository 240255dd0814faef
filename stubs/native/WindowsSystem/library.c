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
    char *name = u16_to_utf8(file);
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
