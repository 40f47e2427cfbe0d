/*
 * Stand-in for the product's native update logic (Eltador.UpdateLogic.Native), which 030's
 * UpdateCheck loads from beside its assembly. UpdateLogic_CheckUpToDate compares the request's
 * EltadorVersion with the latest version named by the environment variable
 * ELTADOR_LATEST_VERSION (dotted numbers): not older answers Success ('R'), older answers
 * Failure ('\''). With no latest version given, every version counts as current.
 */
#include <stdint.h>
#include <stdlib.h>

typedef struct
{
    const uint8_t *Data;
    uint64_t Size;
} Span;

typedef struct
{
    Span Fingerprint;
    Span MachineName;
    Span UserName;
    Span Cad;
    Span CadVersion;
    Span EltadorVersion;
    Span LastOpenedFile;
} Request;

enum { Success = 'R', Failure = '\'' };

/* Reads the next dotted number of s (length n) from *pos; 0 past the end. */
static unsigned long next_part(const uint8_t *s, uint64_t n, uint64_t *pos)
{
    unsigned long value = 0;
    while (*pos < n && s[*pos] != '.')
    {
        if (s[*pos] >= '0' && s[*pos] <= '9')
            value = value * 10 + (s[*pos] - '0');
        (*pos)++;
    }
    if (*pos < n)
        (*pos)++;
    return value;
}

unsigned char UpdateLogic_CheckUpToDate(const Request *request)
{
    const char *latest = getenv("ELTADOR_LATEST_VERSION");
    const uint8_t *have = request->EltadorVersion.Data;
    uint64_t haveSize = request->EltadorVersion.Size, havePos = 0, latestPos = 0, latestSize = 0;

    if (latest == NULL)
        return Success;
    while (latest[latestSize] != '\0')
        latestSize++;
    while (havePos < haveSize || latestPos < latestSize)
    {
        unsigned long a = next_part(have, haveSize, &havePos);
        unsigned long b = next_part((const uint8_t *)latest, latestSize, &latestPos);
        if (a != b)
            return a > b ? Success : Failure;
    }
    return Success;
}

void UpdateLogic_Cleanup(void)
{
}
