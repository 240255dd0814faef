/* Stand-in for netapi32's NetStatisticsGet and NetApiBufferFree: the workstation statistics at level 0, whose
 * start time is the boot time Linux gives in /proc/stat (btime), as a FILETIME. The counters stay zero. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "windows.h"

#define NERR_Success 0
#define NERR_ServiceNotInstalled 2184
/* Seconds from 1601-01-01 (FILETIME) to 1970-01-01 (Unix time). */
#define FILETIME_UNIX_EPOCH 11644473600LL

typedef struct {
    int64_t StatisticsStartTime;
    int64_t counters64[12];
    uint32_t counters32[27];
} STAT_WORKSTATION_0;

static int boot_time(long long *btime)
{
    FILE *f = fopen("/proc/stat", "r");
    char *line = NULL;
    size_t n = 0;
    int found = 0;
    if (!f) return 0;
    while (!found && getline(&line, &n, f) >= 0)
        found = sscanf(line, "btime %lld", btime) == 1;
    free(line);
    fclose(f);
    return found;
}

uint32_t NetStatisticsGet(const char16_t *server, const char16_t *service, uint32_t level, uint32_t options, void **buffer)
{
    char *name = u16_to_utf8(service);
    int workstation = name && strcasecmp(name, "LanmanWorkstation") == 0;
    long long btime = 0;
    STAT_WORKSTATION_0 *stat;
    free(name);
    (void)server; (void)options;
    if (!workstation) return NERR_ServiceNotInstalled;
    if (level != 0) return ERROR_INVALID_LEVEL;
    if (!boot_time(&btime)) return ERROR_FILE_NOT_FOUND;
    stat = calloc(1, sizeof *stat);
    if (!stat) return ERROR_NOT_ENOUGH_MEMORY;
    stat->StatisticsStartTime = (btime + FILETIME_UNIX_EPOCH) * 10000000LL;
    *buffer = stat;
    return NERR_Success;
}

uint32_t NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
