/* Shared by the stand-ins for the product's own DLLs: the managed side hands them UTF-16 strings (char16_t, as
 * on Windows). These copy such a string, or turn it into UTF-8 for the C library, or into a file path (a backslash is a
 * separator, as on Windows). The caller frees the result. */
#ifndef PRODUCT_STANDIN_UNICODE_H
#define PRODUCT_STANDIN_UNICODE_H
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

static inline size_t u16_length(const char16_t *s)
{
    size_t n = 0;
    while (s[n]) n++;
    return n;
}

static inline char16_t *u16_copy(const char16_t *s)
{
    size_t size = (u16_length(s) + 1) * sizeof(char16_t);
    return memcpy(malloc(size), s, size);
}

static inline char *u16_to_utf8(const char16_t *s)
{
    if (!s) return NULL;
    size_t in_left = u16_length(s) * 2, out_left = in_left * 2 + 1;
    char *in = (char *)s, *out = malloc(out_left), *o = out;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    size_t rc = iconv(cd, &in, &in_left, &o, &out_left);
    iconv_close(cd);
    if (rc == (size_t)-1) { free(out); return NULL; }
    *o = 0;
    return out;
}

static inline char *u16_to_path(const char16_t *s)
{
    char *path = u16_to_utf8(s);
    for (char *p = path; p && *p; p++)
        if (*p == '\\') *p = '/';
    return path;
}

#endif
