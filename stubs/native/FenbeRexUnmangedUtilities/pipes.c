/* Stand-in for FenbeRexUnmangedUtilities.dll, named-pipe part (the exports UnmanagedNamePipeUtility binds):
 * Windows named pipes as Unix-domain stream sockets, doing real I/O. A pipe name, bare or as \\.\pipe\<name>,
 * becomes the socket <temp folder>/FenbeRexPipes/<name>. The server binds and accepts one client; the client
 * connects with the given number of attempts, a short delay apart. Writes send every byte, reads return exactly
 * the bytes asked for; the length-prefixed framing is the managed side's. */
#define _GNU_SOURCE
#include <errno.h>
#include <stdio.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>
#include "../unicode.h"

#define CONNECT_RETRY_DELAY_MS 100

typedef struct {
    int listen_fd;                    /* server end, until DeletePipe */
    int fd;                           /* the connected end */
    char path[sizeof(((struct sockaddr_un *)0)->sun_path)];
} pipe_object;

/* Shuts the socket down first, so a call blocked on it in another thread returns. */
static void close_fd(int *fd)
{
    if (*fd >= 0) {
        shutdown(*fd, SHUT_RDWR);
        close(*fd);
    }
    *fd = -1;
}

/* Fills addr with the socket path of a pipe name; 0 for an empty or too long name. */
static int pipe_address(const char16_t *name, struct sockaddr_un *addr)
{
    const char *tmp = getenv("TMPDIR");
    char dir[sizeof(addr->sun_path)], *base, *text = u16_to_utf8(name);
    int ok = 0;
    if (!text) return 0;
    base = strncasecmp(text, "\\\\.\\pipe\\", 9) == 0 ? text + 9 : text;
    for (char *p = base; *p; p++)
        if (*p == '/' || *p == '\\') *p = '_';
    snprintf(dir, sizeof dir, "%s/FenbeRexPipes", tmp && *tmp ? tmp : "/tmp");
    mkdir(dir, 0777);
    memset(addr, 0, sizeof *addr);
    addr->sun_family = AF_UNIX;
    if (*base && (size_t)snprintf(addr->sun_path, sizeof addr->sun_path, "%s/%s", dir, base) < sizeof addr->sun_path)
        ok = 1;
    free(text);
    return ok;
}

void *CreatePipeInstance(void)
{
    pipe_object *pipe = calloc(1, sizeof *pipe);
    if (pipe) pipe->listen_fd = pipe->fd = -1;
    return pipe;
}

int32_t CreateServerPipe(pipe_object *pipe, const char16_t *name, int32_t everyone)
{
    struct sockaddr_un addr;
    if (!pipe || pipe->listen_fd >= 0 || !pipe_address(name, &addr)) return 0;
    pipe->listen_fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
    unlink(addr.sun_path);
    if (pipe->listen_fd < 0 || bind(pipe->listen_fd, (struct sockaddr *)&addr, sizeof addr) != 0
        || chmod(addr.sun_path, everyone ? 0666 : 0600) != 0 || listen(pipe->listen_fd, 1) != 0) {
        close_fd(&pipe->listen_fd);
        return 0;
    }
    strcpy(pipe->path, addr.sun_path);
    return 1;
}

int32_t WaitForPipeConnection(pipe_object *pipe)
{
    if (!pipe || pipe->listen_fd < 0) return 0;
    do pipe->fd = accept4(pipe->listen_fd, NULL, NULL, SOCK_CLOEXEC);
    while (pipe->fd < 0 && errno == EINTR);
    return pipe->fd >= 0;
}

int32_t ConnectToPipeServer(pipe_object *pipe, const char16_t *name, uint32_t attempts)
{
    struct sockaddr_un addr;
    struct timespec delay = { 0, CONNECT_RETRY_DELAY_MS * 1000000L };
    if (!pipe || pipe->fd >= 0 || !pipe_address(name, &addr)) return 0;
    for (uint32_t i = 0; i < attempts; i++) {
        if (i > 0) nanosleep(&delay, NULL);
        pipe->fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
        if (pipe->fd >= 0 && connect(pipe->fd, (struct sockaddr *)&addr, sizeof addr) == 0) return 1;
        close_fd(&pipe->fd);
    }
    return 0;
}

int32_t PipeWrite(pipe_object *pipe, const void *buffer, uint32_t size)
{
    const char *p = buffer;
    if (!pipe || pipe->fd < 0 || (size && !buffer)) return 0;
    while (size > 0) {
        ssize_t n = send(pipe->fd, p, size, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) return 0;
        p += n;
        size -= n;
    }
    return 1;
}

int32_t PipeRead(pipe_object *pipe, void *buffer, uint32_t size)
{
    char *p = buffer;
    if (!pipe || pipe->fd < 0 || (size && !buffer)) return 0;
    while (size > 0) {
        ssize_t n = recv(pipe->fd, p, size, 0);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) return 0;
        p += n;
        size -= n;
    }
    return 1;
}

int32_t DeletePipe(pipe_object *pipe)
{
    if (!pipe) return 0;
    close_fd(&pipe->fd);
    close_fd(&pipe->listen_fd);
    if (pipe->path[0]) unlink(pipe->path);
    pipe->path[0] = 0;
    return 1;
}

void GetNamePipeHandle(pipe_object *pipe, intptr_t *handle)
{
    if (pipe && handle) *handle = pipe->fd;
}

void ReleasePipeResources(pipe_object *pipe)
{
    if (!pipe) return;
    DeletePipe(pipe);
    free(pipe);
}
