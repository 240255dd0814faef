/* The tests' own utility library for UnmanagedUtilitiesManager.dll: RunUtility answers the XML arguments it is
 * given (ASCII) wrapped in <Result>...</Result>, as UTF-16. */
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

char16_t *RunUtility(const char *xml_args)
{
    static const char open[] = "<Result>", close[] = "</Result>";
    size_t n = strlen(open) + strlen(xml_args) + strlen(close);
    char16_t *result = malloc((n + 1) * sizeof(char16_t)), *o = result;
    for (const char *parts[] = { open, xml_args, close }, **part = parts; part < parts + 3; part++)
        for (const char *c = *part; *c; c++) *o++ = (unsigned char)*c;
    *o = 0;
    return result;
}
