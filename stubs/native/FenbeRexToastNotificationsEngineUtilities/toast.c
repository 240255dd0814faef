/* Stand-in for FenbeRexToastNotificationsEngineUtilities.dll (the exports ToastNotificationsEngineUtilities
 * binds): a plain stand-in of the Windows toast engine. The start-menu shortcut is written as a small text file
 * at the shortcut path. A shown toast is kept (its id and XML) until the toasts are closed; the user's answer
 * is the first action's arguments, handed at once to the callback in a buffer that FreeBuffer frees. */
#include <pthread.h>
#include <stdio.h>
#include "../unicode.h"

typedef void (*notification_callback)(int32_t id, char16_t *reply);

typedef struct shown_toast {
    int32_t id;
    char16_t *xml;
    struct shown_toast *next;
} shown_toast;

static shown_toast *shown;
static pthread_mutex_t shown_lock = PTHREAD_MUTEX_INITIALIZER;

int32_t InstallShortcutInStartMenu(const char16_t *shortcut_path, const char16_t *icon_file, const char16_t *target_path,
                                   const char16_t *working_path, const char16_t *arguments, int32_t hot_key,
                                   int32_t refresh_icons, const char16_t *app_id)
{
    char *path = u16_to_path(shortcut_path), *target = u16_to_utf8(target_path), *working = u16_to_utf8(working_path);
    char *args = u16_to_utf8(arguments), *icon = u16_to_utf8(icon_file), *id = u16_to_utf8(app_id);
    FILE *file = path && target && id && *id ? fopen(path, "w") : NULL;
    if (file) {
        fprintf(file, "[Shortcut]\nTarget=%s\nWorkingDirectory=%s\nArguments=%s\nIcon=%s\nHotKey=%d\nAppUserModelID=%s\n",
                target, working ? working : "", args ? args : "", icon ? icon : "", hot_key, id);
        fclose(file);
    }
    free(path); free(target); free(working); free(args); free(icon); free(id);
    return file != NULL;
}

/* The text right after the first occurrence of an ASCII word in a UTF-16 string, or NULL. */
static const char16_t *after(const char16_t *s, const char *word)
{
    for (; s && *s; s++) {
        size_t n = 0;
        while (word[n] && s[n] == (char16_t)word[n]) n++;
        if (!word[n]) return s + n;
    }
    return NULL;
}

/* The value of the first action's arguments attribute, or NULL. */
static char16_t *first_action_arguments(const char16_t *xml)
{
    const char16_t *value = after(after(xml, "<action "), " arguments=\""), *end = value;
    if (!value) return NULL;
    while (*end && *end != '"') end++;
    return memcpy(calloc(end - value + 1, sizeof(char16_t)), value, (end - value) * sizeof(char16_t));
}

int32_t ShowToastNotificationsMessageWithUserInteraction(int32_t id, const char16_t *xml, const char16_t *app_id,
                                                         notification_callback callback)
{
    shown_toast *toast;
    char16_t *reply;
    if (!xml || !app_id || !app_id[0]) return 0;
    toast = calloc(1, sizeof *toast);
    toast->id = id;
    toast->xml = u16_copy(xml);
    pthread_mutex_lock(&shown_lock);
    toast->next = shown;
    shown = toast;
    pthread_mutex_unlock(&shown_lock);
    reply = first_action_arguments(xml);
    if (reply && callback) callback(id, reply);
    else free(reply);
    return 1;
}

int32_t CloseToastNotifications(void)
{
    pthread_mutex_lock(&shown_lock);
    while (shown) {
        shown_toast *next = shown->next;
        free(shown->xml);
        free(shown);
        shown = next;
    }
    pthread_mutex_unlock(&shown_lock);
    return 1;
}

void FreeBuffer(void *buffer)
{
    free(buffer);
}
