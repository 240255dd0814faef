/* Shared by the stand-ins for the product's own DLLs: the managed side hands them UTF-16 strings (char16_t, as
 * on Windows). These copy such a string, or turn it into UTF-8 for the C library, or into a file path (a backslash is a
 * separator, as on Windows), or turn UTF-8 back into UTF-16. The caller frees the result. */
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

static inline char *u16_convert(const char *to, const char *from, const char *in, size_t in_left, size_t out_size)
{
    size_t out_left = out_size;
    char *out = malloc(out_size + 2), *o = out, *i = (char *)in;
    iconv_t cd = iconv_open(to, from);
    size_t rc = iconv(cd, &i, &in_left, &o, &out_left);
    iconv_close(cd);
    if (rc == (size_t)-1) { free(out); return NULL; }
    o[0] = o[1] = 0;
    return out;
}

static inline char *u16_to_utf8(const char16_t *s)
{
    return s ? u16_convert("UTF-8", "UTF-16LE", (const char *)s, u16_length(s) * 2, u16_length(s) * 4) : NULL;
}

static inline char16_t *u16_from_utf8(const char *s)
{
    return (char16_t *)u16_convert("UTF-16LE", "UTF-8", s, strlen(s), strlen(s) * 2);
}

static inline char *u16_to_path(const char16_t *s)
{
    char *path = u16_to_utf8(s);
    for (char *p = path; p && *p; p++)
        if (*p == '\\') *p = '/';
    return path;
}

#endif
