/* Stand-in for UnmanagedUtilitiesManager.dll (the exports UnmanagedUtilityResources binds): hosts one utility
 * library. CreateInstance loads the library by its path; the library exports
 *     char16_t *RunUtility(const char *xmlArgs)
 * which does the work on the XML arguments given to Init and returns the result XML (UTF-16, malloc'ed).
 * Run does the work on the caller's thread, Start on a thread of its own, and Stop waits for that thread.
 * When the work is done the finish callback gets the result and its length in characters; GetResult hands
 * out a copy that FreeMemory frees, and ReleaseResources frees the rest and unloads the library. */
#include <dlfcn.h>
#include <pthread.h>
#include "../unicode.h"

typedef void (*finish_callback)(void *buffer, uint32_t size);
typedef char16_t *(*run_utility)(const char *xml_args);

typedef struct {
    run_utility run;
    finish_callback on_finish;
    char *args;
    char16_t *result;
    pthread_mutex_t lock;
    pthread_t worker;
    int started;
} utility_host;

void *CreateInstance(const char16_t *library_path, finish_callback on_finish, void **library)
{
    char *path = u16_to_path(library_path);
    void *handle = path ? dlopen(path, RTLD_NOW) : NULL;
    utility_host *host = NULL;
    run_utility run = handle ? (run_utility)dlsym(handle, "RunUtility") : NULL;
    free(path);
    if (run) {
        host = calloc(1, sizeof *host);
        host->run = run;
        host->on_finish = on_finish;
        pthread_mutex_init(&host->lock, NULL);
    } else if (handle) {
        dlclose(handle);
        handle = NULL;
    }
    if (library) *library = handle;
    return host;
}

void Init(utility_host *host, const char *xml_args)
{
    if (!host) return;
    pthread_mutex_lock(&host->lock);
    free(host->args);
    host->args = strdup(xml_args ? xml_args : "");
    pthread_mutex_unlock(&host->lock);
}

static void *do_work(void *arg)
{
    utility_host *host = arg;
    char16_t *result;
    pthread_mutex_lock(&host->lock);
    result = host->run(host->args ? host->args : "");
    free(host->result);
    host->result = result;
    pthread_mutex_unlock(&host->lock);
    if (host->on_finish) host->on_finish(result, result ? (uint32_t)u16_length(result) : 0);
    return NULL;
}

void Stop(utility_host *host)
{
    if (!host || !host->started) return;
    pthread_join(host->worker, NULL);
    host->started = 0;
}

void Start(utility_host *host)
{
    if (!host) return;
    Stop(host);
    host->started = pthread_create(&host->worker, NULL, do_work, host) == 0;
}

void Run(utility_host *host)
{
    if (!host) return;
    Stop(host);
    do_work(host);
}

void GetResult(utility_host *host, char16_t **buffer, uint32_t *size)
{
    static const char16_t empty[1] = { 0 };
    if (!host || !buffer || !size) return;
    pthread_mutex_lock(&host->lock);
    *buffer = u16_copy(host->result ? host->result : empty);
    *size = (uint32_t)u16_length(*buffer);
    pthread_mutex_unlock(&host->lock);
}

void FreeMemory(utility_host *host, void *buffer)
{
    free(buffer);
}

void ReleaseResources(utility_host *host, void *library)
{
    if (host) {
        Stop(host);
        pthread_mutex_destroy(&host->lock);
        free(host->args);
        free(host->result);
        free(host);
    }
    if (library) dlclose(library);
}
