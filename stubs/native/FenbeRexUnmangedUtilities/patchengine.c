/* Stand-in for the patch-management engine part of FenbeRexUnmangedUtilities.dll: the 16 exports that
 * PatchManagementInterface binds. A plain engine working on files: the installation check reads the record the
 * msiexec.exe stand-in keeps in the folder named by MSIEXEC_STATE_DIR; an instance works in the installation
 * folder given at install (GFI_INSTALLDIR); definitions are the files of its Signatures folder (file name = patch
 * digest, a line "reboot=1" = needs a reboot); installed patches are marked in its Installed folder. Relay client
 * and relay server settings live in the instance. The engine never accepts a licence. Every export returns 0 on
 * failure; strings are UTF-16 (char16_t) both ways and returned strings are freed by FreeMemoryResourcesPM. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <uchar.h>
#include <unistd.h>
#include "../unicode.h"

#define PM_VERSION "1.0"
#define PM_BUILD "100"
#define PM_SCAN_CHECK_MS 20 /* time the scan spends on each definition */

enum { RELAY_UNKNOWN, RELAY_NOT_INSTALLED, RELAY_STOPPED, RELAY_RUNNING };
enum { PATCH_SUCCESS, PATCH_INVALID_INPUT, PATCH_DIGEST_NOT_FOUND, PATCH_DB_FAILURE, PATCH_EXCEPTION,
       PATCH_DEPLOYMENT_ERROR, PATCH_SUCCESS_REBOOT_REQUIRED };

typedef struct pm_instance {
    pthread_mutex_t lock;
    pthread_cond_t stop_cond;
    int stop_scan;
    char *install_dir;
    char **digests; /* definitions loaded by the last update */
    size_t digest_count;
    char *relay_address; /* NULL: the default (cloud) server */
    int relay_port;
    int relay_state;
    char *relay_cache;
    int relay_listen_port;
} pm_instance;

static char *pm_join(const char *dir, const char *name)
{
    char *path = NULL;
    if (asprintf(&path, "%s/%s", dir, name) < 0) return NULL;
    return path;
}

/* Path of the msiexec stand-in's installation record, NULL when no record folder is named. */
static char *pm_record_path(void)
{
    const char *dir = getenv("MSIEXEC_STATE_DIR");
    return dir && *dir ? pm_join(dir, "installed") : NULL;
}

/* The value of a NAME=value line of the installation record, NULL when not installed or not recorded. */
static char *pm_record_value(const char *name)
{
    char *path = pm_record_path(), *line = NULL, *value = NULL;
    size_t size = 0, len = strlen(name);
    FILE *f = path ? fopen(path, "r") : NULL;
    free(path);
    if (!f) return NULL;
    while (!value && getline(&line, &size, f) > 0) {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, name, len) == 0 && line[len] == '=') value = strdup(line + len + 1);
    }
    free(line);
    fclose(f);
    return value;
}

static void pm_free_digests(pm_instance *pm)
{
    for (size_t i = 0; i < pm->digest_count; i++) free(pm->digests[i]);
    free(pm->digests);
    pm->digests = NULL;
    pm->digest_count = 0;
}

static int pm_has_digest(pm_instance *pm, const char *digest)
{
    for (size_t i = 0; i < pm->digest_count; i++)
        if (strcmp(pm->digests[i], digest) == 0) return 1;
    return 0;
}

static char *pm_sub_path(pm_instance *pm, const char *folder, const char *name)
{
    char *dir = pm_join(pm->install_dir, folder), *path = name ? pm_join(dir, name) : NULL;
    if (!name) return dir;
    free(dir);
    return path;
}

static int pm_patch_installed(pm_instance *pm, const char *digest)
{
    char *path = pm_sub_path(pm, "Installed", digest);
    int installed = access(path, F_OK) == 0;
    free(path);
    return installed;
}

/* Whether the definition of a patch asks for a reboot; -1 when the definition file is gone. */
static int pm_patch_needs_reboot(pm_instance *pm, const char *digest)
{
    char *path = pm_sub_path(pm, "Signatures", digest), *line = NULL;
    size_t size = 0;
    int reboot = 0;
    FILE *f = fopen(path, "r");
    free(path);
    if (!f) return -1;
    while (getline(&line, &size, f) > 0)
        if (strncmp(line, "reboot=1", 8) == 0) reboot = 1;
    free(line);
    fclose(f);
    return reboot;
}

static int32_t pm_return_strings(char16_t **first, const char *a, char16_t **second, const char *b)
{
    if (!first || !second) return 0;
    *first = u16_from_utf8(a);
    *second = u16_from_utf8(b);
    return 1;
}

int32_t ValidatePatchManagementInstallationStatePM(int32_t *installed)
{
    char *path = pm_record_path();
    if (!path || !installed) { free(path); return 0; }
    *installed = access(path, F_OK) == 0;
    free(path);
    return 1;
}

int32_t CreateInstancePM(const char16_t *license, void **instance, int32_t set_license)
{
    (void)license;
    /* No licence is ever accepted: a request to apply one fails. */
    if (!instance || set_license) return 0;
    char *install_dir = pm_record_value("GFI_INSTALLDIR");
    if (!install_dir) return 0; /* the component is not installed */
    pm_instance *pm = calloc(1, sizeof(pm_instance));
    pthread_mutex_init(&pm->lock, NULL);
    pthread_cond_init(&pm->stop_cond, NULL);
    pm->install_dir = install_dir;
    pm->relay_state = RELAY_NOT_INSTALLED;
    *instance = pm;
    return 1;
}

int32_t FreeInstancePM(void *instance)
{
    pm_instance *pm = instance;
    if (!pm) return 0;
    pm_free_digests(pm);
    free(pm->install_dir);
    free(pm->relay_address);
    free(pm->relay_cache);
    pthread_cond_destroy(&pm->stop_cond);
    pthread_mutex_destroy(&pm->lock);
    free(pm);
    return 1;
}

int32_t SetNewPatchManagementLicensePM(void *instance, const char16_t *license)
{
    (void)instance;
    (void)license;
    return 0;
}

int32_t UpdateGFIAgentDefinitionsPM(void *instance)
{
    pm_instance *pm = instance;
    if (!pm) return 0;
    char *dir_path = pm_sub_path(pm, "Signatures", NULL);
    DIR *dir = opendir(dir_path);
    free(dir_path);
    if (!dir) return 0;
    pthread_mutex_lock(&pm->lock);
    pm_free_digests(pm);
    for (struct dirent *e; (e = readdir(dir));) {
        if (e->d_name[0] == '.') continue;
        pm->digests = realloc(pm->digests, (pm->digest_count + 1) * sizeof(char *));
        pm->digests[pm->digest_count++] = strdup(e->d_name);
    }
    pthread_mutex_unlock(&pm->lock);
    closedir(dir);
    return 1;
}

/* Checks each loaded definition against the installed patches, PM_SCAN_CHECK_MS each; a stop request ends the
 * scan at once. The result file exists from the start of the scan and is removed when the scan is stopped. */
int32_t ScanForPatchPM(void *instance, const char16_t *result_file, char16_t **result_xml)
{
    pm_instance *pm = instance;
    char *path = u16_to_utf8(result_file), *xml = NULL;
    size_t xml_size = 0;
    int stopped = 0;
    FILE *out = NULL;
    if (pm && path && *path) {
        pthread_mutex_lock(&pm->lock);
        pm->stop_scan = 0; /* a stop request counts from the moment the result file exists */
        out = fopen(path, "w");
        if (!out) pthread_mutex_unlock(&pm->lock);
    }
    if (!out) { free(path); return 0; }
    FILE *mem = open_memstream(&xml, &xml_size);
    fprintf(mem, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ScanResult>\n");
    for (size_t i = 0; i < pm->digest_count && !stopped; i++) {
        struct timespec until;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_nsec += PM_SCAN_CHECK_MS * 1000000L;
        if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
        while (!pm->stop_scan && pthread_cond_timedwait(&pm->stop_cond, &pm->lock, &until) != ETIMEDOUT) {}
        stopped = pm->stop_scan;
        if (!stopped && !pm_patch_installed(pm, pm->digests[i]))
            fprintf(mem, "  <MissingPatch Digest=\"%s\" RebootRequired=\"%d\" />\n", pm->digests[i],
                    pm_patch_needs_reboot(pm, pm->digests[i]) == 1);
    }
    pthread_mutex_unlock(&pm->lock);
    fprintf(mem, "</ScanResult>\n");
    fclose(mem);
    if (!stopped) fputs(xml, out);
    fclose(out);
    if (stopped) unlink(path);
    else if (result_xml) *result_xml = u16_from_utf8(xml);
    free(xml);
    free(path);
    return !stopped;
}

int32_t StopScanPM(void *instance)
{
    pm_instance *pm = instance;
    if (!pm) return 0;
    pthread_mutex_lock(&pm->lock);
    pm->stop_scan = 1;
    pthread_cond_broadcast(&pm->stop_cond);
    pthread_mutex_unlock(&pm->lock);
    return 1;
}

int32_t InstallPatchPM(void *instance, const char16_t *digest_id, int32_t *state)
{
    pm_instance *pm = instance;
    if (!pm || !state) return 0;
    char *digest = u16_to_utf8(digest_id);
    if (!digest || !*digest || strchr(digest, '/')) *state = PATCH_INVALID_INPUT;
    else {
        pthread_mutex_lock(&pm->lock);
        int known = pm_has_digest(pm, digest);
        pthread_mutex_unlock(&pm->lock);
        int reboot = known ? pm_patch_needs_reboot(pm, digest) : -1;
        char *dir = pm_sub_path(pm, "Installed", NULL), *mark = pm_sub_path(pm, "Installed", digest);
        FILE *f = reboot >= 0 && (mkdir(dir, 0755) == 0 || errno == EEXIST) ? fopen(mark, "w") : NULL;
        if (f) fclose(f);
        *state = reboot < 0 ? PATCH_DIGEST_NOT_FOUND : !f ? PATCH_DEPLOYMENT_ERROR
                 : reboot ? PATCH_SUCCESS_REBOOT_REQUIRED : PATCH_SUCCESS;
        free(dir);
        free(mark);
    }
    free(digest);
    return 1;
}

/* Points the relay client at address:port, or at the default (cloud) server when address is NULL. */
static int32_t pm_set_relay(pm_instance *pm, char *address, int32_t port)
{
    pthread_mutex_lock(&pm->lock);
    free(pm->relay_address);
    pm->relay_address = address;
    pm->relay_port = port;
    pthread_mutex_unlock(&pm->lock);
    return 1;
}

int32_t SetRelayServerPM(void *instance, const char16_t *address, int32_t port)
{
    if (!instance || !address || !address[0] || port <= 0 || port > 65535) return 0;
    return pm_set_relay(instance, u16_to_utf8(address), port);
}

int32_t ResetRelayServerToDefaultPM(void *instance)
{
    return instance ? pm_set_relay(instance, NULL, 0) : 0;
}

/* The relay server keeps its downloads in the cache folder, which is created when missing. */
int32_t EnableAgentAsRelayServerPM(void *instance, const char16_t *cache_folder, int32_t port)
{
    pm_instance *pm = instance;
    char *cache = u16_to_utf8(cache_folder);
    if (!pm || !cache || !*cache || port <= 0 || port > 65535 || (mkdir(cache, 0755) != 0 && errno != EEXIST)) {
        free(cache);
        return 0;
    }
    pthread_mutex_lock(&pm->lock);
    free(pm->relay_cache);
    pm->relay_cache = cache;
    pm->relay_listen_port = port;
    pm->relay_state = RELAY_RUNNING;
    pthread_mutex_unlock(&pm->lock);
    return 1;
}

/* Fails when the relay server was never set up on this instance. */
int32_t DisableAgentAsRelayServerPM(void *instance)
{
    pm_instance *pm = instance;
    if (!pm) return 0;
    pthread_mutex_lock(&pm->lock);
    int ok = pm->relay_state != RELAY_NOT_INSTALLED;
    if (ok) pm->relay_state = RELAY_STOPPED;
    pthread_mutex_unlock(&pm->lock);
    return ok;
}

int32_t GetRelayServerStatePM(void *instance, int32_t *state)
{
    pm_instance *pm = instance;
    if (!pm || !state) return 0;
    pthread_mutex_lock(&pm->lock);
    *state = pm->relay_state;
    pthread_mutex_unlock(&pm->lock);
    return 1;
}

int32_t GetAgentVersionAndBuildPM(void *instance, char16_t **version, char16_t **build)
{
    return instance ? pm_return_strings(version, PM_VERSION, build, PM_BUILD) : 0;
}

int32_t GetAgentInstallationPathPM(void *instance, char16_t **install_path, char16_t **signatures_path)
{
    pm_instance *pm = instance;
    if (!pm) return 0;
    char *signatures = pm_sub_path(pm, "Signatures", NULL);
    int32_t ok = pm_return_strings(install_path, pm->install_dir, signatures_path, signatures);
    free(signatures);
    return ok;
}

int32_t FreeMemoryResourcesPM(void *instance, void *buffer)
{
    (void)instance;
    free(buffer);
    return 1;
}
