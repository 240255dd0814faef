/* Stand-in for FenbeRexUnmangedUtilities.dll, TeamViewer part (the exports TeamViewerComWrapper binds): a plain
 * stand-in of the wrapper around the remote-support client. An instance is made from a non-empty token; its
 * client id is a nine-digit number derived from that token, as a client keeps one id; a password is taken when
 * it is not empty and kept by the instance until it is freed. */
#include "../unicode.h"

typedef struct {
    int32_t client_id;
    char16_t *password;
} teamviewer_wrapper;

void *CreateTeamViewerComWrapperInterface(const char16_t *token)
{
    uint32_t hash = 2166136261u;
    teamviewer_wrapper *wrapper;
    if (!token || !token[0]) return NULL;
    for (const char16_t *p = token; *p; p++)
        hash = (hash ^ *p) * 16777619u;
    wrapper = calloc(1, sizeof *wrapper);
    wrapper->client_id = 100000000 + (int32_t)(hash % 900000000u);
    return wrapper;
}

void FreeInstanceTeamViewer(teamviewer_wrapper *wrapper)
{
    if (!wrapper) return;
    free(wrapper->password);
    free(wrapper);
}

int32_t GetTeamViewerClientID(teamviewer_wrapper *wrapper, int32_t *client_id)
{
    if (!wrapper || !client_id) return 0;
    *client_id = wrapper->client_id;
    return 1;
}

int32_t SetTeamViewerPassword(teamviewer_wrapper *wrapper, const char16_t *password)
{
    if (!wrapper || !password || !password[0]) return 0;
    free(wrapper->password);
    wrapper->password = u16_copy(password);
    return 1;
}
