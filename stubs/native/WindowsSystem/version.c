/* Stand-in for the kernel32 version checks: VerifyVersionInfoW compares against the Windows version this
 * stand-in plays, Windows 10.0 build 19045 with no service pack. */
#include "windows.h"

#define STANDIN_MAJOR 10
#define STANDIN_MINOR 0
#define STANDIN_BUILD 19045
#define STANDIN_SERVICE_PACK 0

#define VER_MINORVERSION 0x01
#define VER_MAJORVERSION 0x02
#define VER_BUILDNUMBER 0x04
#define VER_SERVICEPACKMAJOR 0x20
#define VER_EQUAL 1
#define VER_GREATER 2
#define VER_GREATER_EQUAL 3
#define VER_LESS 4
#define VER_LESS_EQUAL 5
#define ERROR_OLD_WIN_VERSION 1150

typedef struct {
    uint32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
    char16_t szCSDVersion[128];
    uint16_t wServicePackMajor, wServicePackMinor, wSuiteMask;
    uint8_t wProductType, wReserved;
} OSVERSIONINFOEXW;

static int bit_index(uint32_t bit)
{
    int i = 0;
    while (bit > 1) { bit >>= 1; i++; }
    return i;
}

uint64_t VerSetConditionMask(uint64_t mask, uint32_t type, uint8_t condition)
{
    for (uint32_t bit = 1; bit && bit <= type; bit <<= 1)
        if (type & bit)
            mask |= (uint64_t)(condition & 7) << (bit_index(bit) * 3);
    return mask;
}

static int holds(int cmp, int condition)
{
    switch (condition) {
    case VER_EQUAL: return cmp == 0;
    case VER_GREATER: return cmp > 0;
    case VER_GREATER_EQUAL: return cmp >= 0;
    case VER_LESS: return cmp < 0;
    case VER_LESS_EQUAL: return cmp <= 0;
    default: return 0;
    }
}

static int compare(uint64_t actual, uint64_t wanted)
{
    return actual < wanted ? -1 : actual > wanted;
}

/* Major, minor and service pack are compared as one version, most significant first, as Windows does. */
int32_t VerifyVersionInfoW(OSVERSIONINFOEXW *info, uint32_t type, uint64_t mask)
{
    uint64_t actual = 0, wanted = 0;
    int condition = 0, ok = 1;
    if (type & VER_MAJORVERSION) { actual = STANDIN_MAJOR; wanted = info->dwMajorVersion; condition = (mask >> 3) & 7; }
    if (type & VER_MINORVERSION) { actual = actual << 16 | STANDIN_MINOR; wanted = wanted << 16 | info->dwMinorVersion; if (!condition) condition = mask & 7; }
    if (type & VER_SERVICEPACKMAJOR) { actual = actual << 16 | STANDIN_SERVICE_PACK; wanted = wanted << 16 | info->wServicePackMajor; if (!condition) condition = (mask >> 15) & 7; }
    if (condition) ok = holds(compare(actual, wanted), condition);
    if (ok && (type & VER_BUILDNUMBER)) ok = holds(compare(STANDIN_BUILD, info->dwBuildNumber), (mask >> 6) & 7);
    if (!ok) set_last_error(ERROR_OLD_WIN_VERSION);
    return ok;
}
