/* Shared declarations of the Windows system DLL stand-in. */
#ifndef WINDOWS_SYSTEM_STANDIN_H
#define WINDOWS_SYSTEM_STANDIN_H
#include <stdint.h>
#include <stddef.h>
#include <uchar.h>
#include "../unicode.h"

#define ERROR_INVALID_FUNCTION 1
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_NAME 123
#define ERROR_INVALID_LEVEL 124
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127

void set_last_error(uint32_t code);
/* The folder that stands in for the system drive: $WINDOWS_STANDIN_ROOT (a relative value is taken from the
 * current directory), or windows-standin under the temp folder when it is unset. Returns a malloc'd path. */
char *standin_root(void);

#endif
