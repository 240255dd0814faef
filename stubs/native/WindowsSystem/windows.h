/* Shared declarations of the Windows system DLL stand-in. */
#ifndef WINDOWS_SYSTEM_STANDIN_H
#define WINDOWS_SYSTEM_STANDIN_H
#include <stdint.h>
#include <uchar.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127

void set_last_error(uint32_t code);
char *utf16_to_utf8(const char16_t *s);

#endif
