/* Stand-in for kernel32's WritePrivateProfileStringW: edits a real INI file. Sections and keys match without
 * regard to case; a missing section is added at the end, a missing key at the end of its section; a null key
 * removes the section and a null string removes the key. Lines are written with CRLF, text as UTF-8. A file
 * name without a folder lies in the Windows folder (SHGetFolderPath's), as on Windows. */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "windows.h"

typedef struct { char **line; size_t count, size; } lines_t;

static void add_line(lines_t *l, size_t at, char *text)
{
    if (l->count == l->size) l->line = realloc(l->line, (l->size = l->size * 2 + 16) * sizeof(char *));
    memmove(l->line + at + 1, l->line + at, (l->count - at) * sizeof(char *));
    l->line[at] = text;
    l->count++;
}

static void remove_lines(lines_t *l, size_t from, size_t to)
{
    for (size_t i = from; i < to; i++) free(l->line[i]);
    memmove(l->line + from, l->line + to, (l->count - to) * sizeof(char *));
    l->count -= to - from;
}

static void read_lines(const char *file, lines_t *l)
{
    FILE *f = fopen(file, "r");
    char *text = NULL;
    size_t n = 0;
    if (!f) return;
    while (getline(&text, &n, f) >= 0) {
        text[strcspn(text, "\r\n")] = 0;
        add_line(l, l->count, strdup(text));
    }
    free(text);
    fclose(f);
}

/* The text of a line between its first non-blank character and its end, compared up to stop (']' or '='). */
static int names_match(const char *line, const char *name, char stop)
{
    size_t n = strlen(name), len;
    const char *end;
    while (isspace((unsigned char)*line)) line++;
    end = strchr(line, stop);
    if (!end) return 0;
    len = end - line;
    while (len && isspace((unsigned char)line[len - 1])) len--;
    return len == n && strncasecmp(line, name, n) == 0;
}

static int is_section(const char *line)
{
    while (isspace((unsigned char)*line)) line++;
    return *line == '[';
}

static char *ini_path(const char *name)
{
    char *path = NULL, *root;
    if (strchr(name, '/')) return strdup(name);
    root = standin_root();
    if (!root || asprintf(&path, "%s/Windows/%s", root, name) < 0) path = NULL;
    free(root);
    return path;
}

int32_t WritePrivateProfileStringW(const char16_t *app, const char16_t *key, const char16_t *value, const char16_t *file)
{
    char *section = u16_to_utf8(app), *k = u16_to_utf8(key), *v = u16_to_utf8(value), *name = u16_to_utf8(file);
    char *path = NULL, *text = NULL;
    lines_t l = { 0 };
    size_t start = 0, end = 0, last = 0, i;
    int found = 0, ok = 0;
    uint32_t error = ERROR_INVALID_PARAMETER;
    FILE *f;

    if (!section || !name) goto done;
    for (char *p = name; *p; p++) if (*p == '\\') *p = '/';
    path = ini_path(name);
    read_lines(path, &l);
    for (i = 0; i < l.count && !found; i++)
        if (is_section(l.line[i]) && names_match(strchr(l.line[i], '[') + 1, section, ']')) found = 1, start = i;
    for (end = start + 1, last = start; found && end < l.count && !is_section(l.line[end]); end++)
        if (l.line[end][0]) last = end;

    if (!k) {
        if (found) remove_lines(&l, start, end);
    } else {
        for (i = start + 1; found && i < end && !names_match(l.line[i], k, '='); i++) ;
        if (!v) {
            if (found && i < end) remove_lines(&l, i, i + 1);
        } else {
            if (asprintf(&text, "%s=%s", k, v) < 0) { error = ERROR_NOT_ENOUGH_MEMORY; goto done; }
            if (found && i < end) { free(l.line[i]); l.line[i] = text; }
            else if (found) add_line(&l, last + 1, text);
            else {
                add_line(&l, l.count, text);
                if (asprintf(&text, "[%s]", section) >= 0) add_line(&l, l.count - 1, text);
            }
        }
    }

    f = fopen(path, "w");
    if (!f) { error = errno == ENOENT ? ERROR_PATH_NOT_FOUND : ERROR_ACCESS_DENIED; goto done; }
    for (i = 0; i < l.count; i++) fprintf(f, "%s\r\n", l.line[i]);
    ok = fclose(f) == 0;
    error = ERROR_ACCESS_DENIED;
done:
    remove_lines(&l, 0, l.count);
    free(l.line); free(path); free(section); free(k); free(v); free(name);
    if (!ok) set_last_error(error);
    return ok;
}
