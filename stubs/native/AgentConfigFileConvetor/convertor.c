/* Stand-in for AgentConfigFileConvetor.dll (the exports SettingsToRegistryWrapper binds): a plain stand-in of the
 * converter between the agent config file and the registry. The registry layout the converter writes is not
 * known, so both directions only check that the path holds an agent config file (an XML document whose root
 * element is AgentConfig) and answer 1 when it does, 0 when it does not. */
#include <ctype.h>
#include <stdio.h>
#include "../unicode.h"

static int32_t holds_agent_config(const char16_t *config_path)
{
    char head[4096], *p = head, *path = u16_to_path(config_path);
    FILE *file = path ? fopen(path, "rb") : NULL;
    size_t n = file ? fread(head, 1, sizeof head - 1, file) : 0;
    free(path);
    if (!file) return 0;
    fclose(file);
    head[n] = 0;
    if (strncmp(p, "\xEF\xBB\xBF", 3) == 0) p += 3;
    for (;;) {
        while (isspace((unsigned char)*p)) p++;
        if (strncmp(p, "<?", 2) == 0 || strncmp(p, "<!--", 4) == 0) {
            p = p[1] == '?' ? strstr(p, "?>") : strstr(p, "-->");
            if (!p) return 0;
            p += p[0] == '?' ? 2 : 3;
        } else {
            return strncmp(p, "<AgentConfig", 12) == 0 && (isspace((unsigned char)p[12]) || p[12] == '>');
        }
    }
}

int32_t AgentConfigFileToRegistry(const char16_t *config_path)
{
    return holds_agent_config(config_path);
}

int32_t RegistryToAgentConfigFile(const char16_t *config_path)
{
    return holds_agent_config(config_path);
}
