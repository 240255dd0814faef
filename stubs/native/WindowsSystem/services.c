/* Stand-in for the advapi32 service control manager calls. The services are a
 * file-backed table: one file of Key=Value lines per service in <root>/Services (root as in windows.h), named by
 * the lower-cased service name, since service names match without regard to case. No process runs: starting a
 * service marks it running; stopping marks it stop-pending, and it reports stopped STOP_DELAY_MS later, as a service
 * that takes a moment to stop does. Errors are the Windows codes the same calls give. */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include "windows.h"

#define ERROR_INVALID_SERVICE_CONTROL 1052
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DISABLED 1058
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_CANNOT_ACCEPT_CTRL 1061
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define ERROR_SERVICE_MARKED_FOR_DELETE 1072
#define ERROR_SERVICE_EXISTS 1073
#define SERVICE_NO_CHANGE 0xFFFFFFFFu
#define SERVICE_DISABLED 4
#define SERVICE_STOPPED 1
#define SERVICE_STOP_PENDING 3
#define STOP_DELAY_MS 300
#define SERVICE_RUNNING 4
#define SERVICE_CONTROL_STOP 1
#define SERVICE_CONTROL_INTERROGATE 4
#define SERVICE_ACCEPT_STOP 1
#define SERVICE_CONFIG_DESCRIPTION 1
#define HANDLE_MAGIC 0x53434D48u
#define FIELD 2048

typedef struct { uint32_t magic; int is_service; char name[FIELD]; } sc_handle;

typedef struct {
    char name[FIELD], display[FIELD], binary[FIELD], group[FIELD], start_name[FIELD], description[FIELD];
    uint32_t type, start, error_control, state;
    unsigned long long stop_due;
} service_t;

typedef struct {
    uint32_t dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode, dwServiceSpecificExitCode,
        dwCheckPoint, dwWaitHint;
} SERVICE_STATUS;

typedef struct {
    uint32_t dwServiceType, dwStartType, dwErrorControl;
    char16_t *lpBinaryPathName, *lpLoadOrderGroup;
    uint32_t dwTagId;
    char16_t *lpDependencies, *lpServiceStartName, *lpDisplayName;
} QUERY_SERVICE_CONFIGW;

typedef struct { char16_t *lpDescription; } SERVICE_DESCRIPTIONW;

static unsigned long long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_REALTIME, &t);
    return (unsigned long long)t.tv_sec * 1000 + (unsigned long long)t.tv_nsec / 1000000;
}

static char *service_file(const char *name)
{
    char *root = standin_root(), *path = NULL;
    if (root && asprintf(&path, "%s/Services", root) >= 0) {
        mkdir(root, 0755);
        mkdir(path, 0755);
        free(path);
        if (asprintf(&path, "%s/Services/%s", root, name) < 0) path = NULL;
        for (char *p = path ? strrchr(path, '/') + 1 : NULL; p && *p; p++) *p = tolower((unsigned char)*p);
    }
    free(root);
    return path;
}

/* Values are kept on one line each: a backslash and a line break are written as \\ and \n. */
static void put_field(FILE *f, const char *key, const char *value)
{
    fprintf(f, "%s=", key);
    for (; *value; value++)
        if (*value == '\\' || *value == '\n') fprintf(f, "\\%c", *value == '\n' ? 'n' : '\\');
        else fputc(*value, f);
    fputc('\n', f);
}

static void get_field(char *out, const char *value)
{
    for (; *value && *value != '\n'; value++) {
        if (*value == '\\' && value[1]) value++, *out++ = *value == 'n' ? '\n' : *value;
        else *out++ = *value;
    }
    *out = 0;
}

static int load_service(const char *name, service_t *s)
{
    char *path = service_file(name), *line = NULL;
    size_t n = 0;
    FILE *f = path ? fopen(path, "r") : NULL;
    free(path);
    if (!f) return 0;
    memset(s, 0, sizeof *s);
    while (getline(&line, &n, f) >= 0) {
        char *value = strchr(line, '=');
        if (!value || strlen(value) >= FIELD) continue;
        *value++ = 0;
        if (!strcmp(line, "Name")) get_field(s->name, value);
        else if (!strcmp(line, "DisplayName")) get_field(s->display, value);
        else if (!strcmp(line, "BinaryPathName")) get_field(s->binary, value);
        else if (!strcmp(line, "LoadOrderGroup")) get_field(s->group, value);
        else if (!strcmp(line, "ServiceStartName")) get_field(s->start_name, value);
        else if (!strcmp(line, "Description")) get_field(s->description, value);
        else if (!strcmp(line, "Type")) s->type = strtoul(value, NULL, 10);
        else if (!strcmp(line, "Start")) s->start = strtoul(value, NULL, 10);
        else if (!strcmp(line, "ErrorControl")) s->error_control = strtoul(value, NULL, 10);
        else if (!strcmp(line, "State")) s->state = strtoul(value, NULL, 10);
        else if (!strcmp(line, "StopDue")) s->stop_due = strtoull(value, NULL, 10);
    }
    free(line);
    fclose(f);
    if (s->state == SERVICE_STOP_PENDING && now_ms() >= s->stop_due) s->state = SERVICE_STOPPED;
    return 1;
}

static int save_service(const service_t *s)
{
    char *path = service_file(s->name);
    FILE *f = path ? fopen(path, "w") : NULL;
    free(path);
    if (!f) return 0;
    put_field(f, "Name", s->name);
    put_field(f, "DisplayName", s->display);
    put_field(f, "BinaryPathName", s->binary);
    put_field(f, "LoadOrderGroup", s->group);
    put_field(f, "ServiceStartName", s->start_name);
    put_field(f, "Description", s->description);
    fprintf(f, "Type=%u\nStart=%u\nErrorControl=%u\nState=%u\nStopDue=%llu\n", s->type, s->start, s->error_control,
            s->state, s->stop_due);
    return fclose(f) == 0;
}

static void copy_utf16(char *out, const char16_t *in)
{
    char *text = u16_to_utf8(in);
    snprintf(out, FIELD, "%s", text ? text : "");
    free(text);
}

static sc_handle *new_handle(int is_service, const char *name)
{
    sc_handle *h = calloc(1, sizeof *h);
    if (!h) { set_last_error(ERROR_NOT_ENOUGH_MEMORY); return NULL; }
    h->magic = HANDLE_MAGIC;
    h->is_service = is_service;
    snprintf(h->name, FIELD, "%s", name);
    return h;
}

/* The service a handle was opened on; fails with the Windows code when the handle is not a service handle or the
 * service has been deleted since. */
static int service_of(void *handle, service_t *s)
{
    sc_handle *h = handle;
    if (!h || h->magic != HANDLE_MAGIC || !h->is_service) { set_last_error(ERROR_INVALID_HANDLE); return 0; }
    if (!load_service(h->name, s)) { set_last_error(ERROR_SERVICE_MARKED_FOR_DELETE); return 0; }
    return 1;
}

static int save_or_fail(const service_t *s)
{
    if (save_service(s)) return 1;
    set_last_error(ERROR_ACCESS_DENIED);
    return 0;
}

static void fill_status(const service_t *s, SERVICE_STATUS *status)
{
    memset(status, 0, sizeof *status);
    status->dwServiceType = s->type;
    status->dwCurrentState = s->state;
    status->dwControlsAccepted = s->state == SERVICE_RUNNING ? SERVICE_ACCEPT_STOP : 0;
}

void *OpenSCManagerW(const char16_t *machine, const char16_t *database, uint32_t access)
{
    (void)machine; (void)database; (void)access;
    return new_handle(0, "");
}

void *OpenServiceW(void *manager, const char16_t *name, uint32_t access)
{
    sc_handle *m = manager;
    char *text = u16_to_utf8(name);
    service_t s;
    uint32_t error = 0;
    (void)access;
    if (!m || m->magic != HANDLE_MAGIC || m->is_service) error = ERROR_INVALID_HANDLE;
    else if (!text || !*text) error = ERROR_INVALID_NAME;
    else if (!load_service(text, &s)) error = ERROR_SERVICE_DOES_NOT_EXIST;
    free(text);
    if (!error) return new_handle(1, s.name);
    set_last_error(error);
    return NULL;
}

void *CreateServiceW(void *manager, const char16_t *name, const char16_t *display, uint32_t access, uint32_t type,
                     uint32_t start, uint32_t error_control, const char16_t *binary, const char16_t *group,
                     uint32_t *tag, const char16_t *dependencies, const char16_t *start_name, const char16_t *password)
{
    sc_handle *m = manager;
    service_t s, existing;
    (void)access; (void)tag; (void)dependencies; (void)password;
    memset(&s, 0, sizeof s);
    copy_utf16(s.name, name);
    copy_utf16(s.display, display && display[0] ? display : name);
    copy_utf16(s.binary, binary);
    copy_utf16(s.group, group);
    copy_utf16(s.start_name, start_name && start_name[0] ? start_name : u"LocalSystem");
    s.type = type;
    s.start = start;
    s.error_control = error_control;
    s.state = SERVICE_STOPPED;
    if (!m || m->magic != HANDLE_MAGIC || m->is_service) { set_last_error(ERROR_INVALID_HANDLE); return NULL; }
    if (!s.name[0] || strpbrk(s.name, "/\\")) { set_last_error(ERROR_INVALID_NAME); return NULL; }
    if (start > SERVICE_DISABLED || !s.binary[0]) { set_last_error(ERROR_INVALID_PARAMETER); return NULL; }
    if (load_service(s.name, &existing)) { set_last_error(ERROR_SERVICE_EXISTS); return NULL; }
    return save_or_fail(&s) ? new_handle(1, s.name) : NULL;
}

int32_t CloseServiceHandle(void *handle)
{
    sc_handle *h = handle;
    if (!h || h->magic != HANDLE_MAGIC) { set_last_error(ERROR_INVALID_HANDLE); return 0; }
    h->magic = 0;
    free(h);
    return 1;
}

int32_t QueryServiceStatus(void *handle, SERVICE_STATUS *status)
{
    service_t s;
    if (!service_of(handle, &s)) return 0;
    fill_status(&s, status);
    return 1;
}

int32_t StartServiceW(void *handle, uint32_t argc, const void *argv)
{
    service_t s;
    (void)argc; (void)argv;
    if (!service_of(handle, &s)) return 0;
    if (s.state == SERVICE_RUNNING) { set_last_error(ERROR_SERVICE_ALREADY_RUNNING); return 0; }
    if (s.start == SERVICE_DISABLED) { set_last_error(ERROR_SERVICE_DISABLED); return 0; }
    s.state = SERVICE_RUNNING;
    return save_or_fail(&s);
}

/* Stop asks a running service to stop (it is stop-pending until STOP_DELAY_MS have passed); on a service that is not
 * running it fails and still reports the status, as Windows does. */
int32_t ControlService(void *handle, uint32_t control, SERVICE_STATUS *status)
{
    service_t s;
    if (!service_of(handle, &s)) return 0;
    if (control != SERVICE_CONTROL_STOP && control != SERVICE_CONTROL_INTERROGATE) {
        set_last_error(ERROR_INVALID_SERVICE_CONTROL);
        return 0;
    }
    fill_status(&s, status);
    if (s.state == SERVICE_STOP_PENDING) { set_last_error(ERROR_SERVICE_CANNOT_ACCEPT_CTRL); return 0; }
    if (s.state != SERVICE_RUNNING) { set_last_error(ERROR_SERVICE_NOT_ACTIVE); return 0; }
    if (control == SERVICE_CONTROL_STOP) {
        s.state = SERVICE_STOP_PENDING;
        s.stop_due = now_ms() + STOP_DELAY_MS;
        if (!save_or_fail(&s)) return 0;
        fill_status(&s, status);
    }
    return 1;
}

int32_t DeleteService(void *handle)
{
    service_t s;
    char *path;
    int ok;
    if (!service_of(handle, &s)) return 0;
    path = service_file(s.name);
    ok = path && unlink(path) == 0;
    free(path);
    if (!ok) set_last_error(ERROR_ACCESS_DENIED);
    return ok;
}

/* Lays a string out at *next in the buffer (when it fits) and returns where it went. */
static char16_t *place_string(const char *text, char16_t **next, size_t *needed, char *end)
{
    char16_t *wide = u16_from_utf8(text), *at = *next;
    size_t units = u16_length(wide) + 1;
    *needed += units * sizeof(char16_t);
    if (at && (char *)(at + units) <= end) {
        memcpy(at, wide, units * sizeof(char16_t));
        *next = at + units;
    } else at = NULL;
    free(wide);
    return at;
}

int32_t QueryServiceConfigW(void *handle, QUERY_SERVICE_CONFIGW *config, uint32_t size, uint32_t *needed)
{
    service_t s;
    size_t total = sizeof *config;
    char16_t *next = size >= sizeof *config ? (char16_t *)(config + 1) : NULL;
    char *end = (char *)config + size;
    QUERY_SERVICE_CONFIGW out = { 0 };
    if (!service_of(handle, &s)) return 0;
    out.dwServiceType = s.type;
    out.dwStartType = s.start;
    out.dwErrorControl = s.error_control;
    out.lpBinaryPathName = place_string(s.binary, &next, &total, end);
    out.lpLoadOrderGroup = place_string(s.group, &next, &total, end);
    out.lpDependencies = place_string("", &next, &total, end);
    out.lpServiceStartName = place_string(s.start_name, &next, &total, end);
    out.lpDisplayName = place_string(s.display, &next, &total, end);
    *needed = (uint32_t)total;
    if (total > size) { set_last_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
    *config = out;
    return 1;
}

int32_t ChangeServiceConfigW(void *handle, uint32_t type, uint32_t start, uint32_t error_control,
                             const char16_t *binary, const char16_t *group, uint32_t *tag, const char16_t *dependencies,
                             const char16_t *start_name, const char16_t *password, const char16_t *display)
{
    service_t s;
    (void)tag; (void)dependencies; (void)password;
    if (!service_of(handle, &s)) return 0;
    if (start != SERVICE_NO_CHANGE && start > SERVICE_DISABLED) { set_last_error(ERROR_INVALID_PARAMETER); return 0; }
    if (type != SERVICE_NO_CHANGE) s.type = type;
    if (start != SERVICE_NO_CHANGE) s.start = start;
    if (error_control != SERVICE_NO_CHANGE) s.error_control = error_control;
    if (binary) copy_utf16(s.binary, binary);
    if (group) copy_utf16(s.group, group);
    if (start_name) copy_utf16(s.start_name, start_name);
    if (display) copy_utf16(s.display, display);
    return save_or_fail(&s);
}

int32_t QueryServiceConfig2W(void *handle, uint32_t level, SERVICE_DESCRIPTIONW *info, uint32_t size, uint32_t *needed)
{
    service_t s;
    size_t total = sizeof *info;
    char16_t *next = size >= sizeof *info ? (char16_t *)(info + 1) : NULL;
    char16_t *description = NULL;
    if (!service_of(handle, &s)) return 0;
    if (level != SERVICE_CONFIG_DESCRIPTION) { set_last_error(ERROR_INVALID_LEVEL); return 0; }
    if (s.description[0]) description = place_string(s.description, &next, &total, (char *)info + size);
    *needed = (uint32_t)total;
    if (total > size) { set_last_error(ERROR_INSUFFICIENT_BUFFER); return 0; }
    info->lpDescription = description;
    return 1;
}

int32_t ChangeServiceConfig2W(void *handle, uint32_t level, const SERVICE_DESCRIPTIONW *info)
{
    service_t s;
    if (!service_of(handle, &s)) return 0;
    if (level != SERVICE_CONFIG_DESCRIPTION) { set_last_error(ERROR_INVALID_LEVEL); return 0; }
    if (!info || !info->lpDescription) return 1;
    copy_utf16(s.description, info->lpDescription);
    return save_or_fail(&s);
}
