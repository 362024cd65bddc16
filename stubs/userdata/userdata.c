/*
 * Stands in for the host's native user-data library. The program tells it the product and
 * language it acts on, then asks for the identity file of that product:
 * $HOME/ProductIdentity/<product>-<language>.ini, where an empty product or language is "default".
 * Strings are UTF-8 (how Mono passes CharSet.Auto strings on Linux).
 */
#include <stdio.h>
#include <stdlib.h>

static char s_product[256] = "default";
static char s_language[256] = "default";

/* Copies value (or "default" when it is null or empty) into target; 0 when it fits. */
static unsigned int remember(char *target, size_t size, const char *value)
{
    const char *text = (value != NULL && value[0] != '\0') ? value : "default";
    int written = snprintf(target, size, "%s", text);
    return (written >= 0 && (size_t)written < size) ? 0 : 1;
}

/* Remembers the product and language; returns 0, or 1 when one is too long. */
unsigned int acudInitProductParams(const char *product, const char *language)
{
    unsigned int result = remember(s_product, sizeof s_product, product);
    return result | remember(s_language, sizeof s_language, language);
}

/*
 * Writes the identity file path into buffer (size bytes); returns 0, or 1 with an empty buffer
 * when HOME is not set or the path does not fit.
 */
unsigned int GetCurrentProductIdentityIniPath(char *buffer, unsigned int size)
{
    const char *home = getenv("HOME");
    int written;
    if (buffer == NULL || size == 0)
    {
        return 1;
    }
    if (home == NULL || home[0] == '\0')
    {
        buffer[0] = '\0';
        return 1;
    }
    written = snprintf(buffer, size, "%s/ProductIdentity/%s-%s.ini", home, s_product, s_language);
    if (written < 0 || (unsigned int)written >= size)
    {
        buffer[0] = '\0';
        return 1;
    }
    return 0;
}
