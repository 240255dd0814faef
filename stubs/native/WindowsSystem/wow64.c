/* Stand-in for the kernel32 WOW64 calls DeleteRegistryUtilities and Wow64Utilities look up with GetProcAddress.
 * A process here never runs under WOW64, so, as Windows answers such a process, there is no redirection to turn
 * off or back on, and IsWow64Process says no. */
#include "windows.h"

int32_t Wow64DisableWow64FsRedirection(void **old_value)
{
    (void)old_value;
    set_last_error(ERROR_INVALID_FUNCTION);
    return 0;
}

int32_t Wow64RevertWow64FsRedirection(void *old_value)
{
    (void)old_value;
    set_last_error(ERROR_INVALID_FUNCTION);
    return 0;
}

int32_t IsWow64Process(void *process, int32_t *wow64)
{
    (void)process;
    *wow64 = 0;
    return 1;
}
