/* Stand-in for shell32's SHGetFolderPathW: the special folders lie under one root folder that stands in for the
 * system drive, $WINDOWS_STANDIN_ROOT (see standin_root in windows.h). The Windows folder is <root>/Windows, the
 * common desktop <root>/Users/Public/Desktop. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "windows.h"

#define MAX_PATH 260
#define S_OK 0
#define S_FALSE 1
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_FAIL ((int32_t)0x80004005)

static const struct { int csidl; const char *folder; } folders[] = {
    { 0x0019, "Users/Public/Desktop" },           /* CSIDL_COMMON_DESKTOPDIRECTORY */
    { 0x0024, "Windows" },                        /* CSIDL_WINDOWS */
    { 0, NULL }
};

char *standin_root(void)
{
    const char *root = getenv("WINDOWS_STANDIN_ROOT");
    char *path = NULL;
    if (root && *root == '/') return strdup(root);
    if (root && *root) {
        char *cwd = getcwd(NULL, 0);
        if (asprintf(&path, "%s/%s", cwd ? cwd : ".", root) < 0) path = NULL;
        free(cwd);
        return path;
    }
    if (asprintf(&path, "%s/windows-standin", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp") < 0) path = NULL;
    return path;
}

int32_t SHGetFolderPathW(void *hwnd, int32_t csidl, void *token, uint32_t flags, char16_t *path)
{
    const char *folder = NULL;
    char *root, *full = NULL;
    int32_t hr = S_OK;
    struct stat st;
    (void)hwnd; (void)token; (void)flags;
    for (int i = 0; folders[i].folder; i++)
        if (folders[i].csidl == (csidl & 0xFF)) folder = folders[i].folder;
    if (!folder || !path) return E_INVALIDARG;
    root = standin_root();
    if (!root || asprintf(&full, "%s/%s", root, folder) < 0) full = NULL;
    free(root);
    if (!full) return E_FAIL;
    char16_t *wide = u16_from_utf8(full);
    if (!wide || u16_length(wide) >= MAX_PATH) hr = E_FAIL;
    else {
        memcpy(path, wide, (u16_length(wide) + 1) * sizeof(char16_t));
        /* As on Windows, a known folder that does not exist yet still gives its path, with S_FALSE. */
        if (stat(full, &st) != 0) hr = S_FALSE;
    }
    free(wide);
    free(full);
    return hr;
}
