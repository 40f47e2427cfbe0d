/*
 * Stand-in for the account agent's native token library (ula-token), which 016's UlaTokenFactory
 * loads as ula-token.dll from the program's directory. CreateToken gives "ula1.<issuer>.<expiry>",
 * the expiry in Unix seconds: the form the account-agent stand-in (stubs/UlaAgent) accepts until
 * that time.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct
{
    char *token;
    const char *error;
} TokenResponse;

static int initialized;

const char *InitAuth(void)
{
    initialized = 1;
    return NULL;
}

void DestroyAuth(void)
{
    initialized = 0;
}

void FreeString(char *str)
{
    free(str);
}

TokenResponse CreateToken(const char *issuer, unsigned int expiration)
{
    TokenResponse response = { NULL, NULL };
    size_t size;

    if (!initialized)
    {
        response.error = "InitAuth was not called";
        return response;
    }

    size = strlen(issuer) + 32;
    response.token = malloc(size);
    if (response.token == NULL)
    {
        response.error = "out of memory";
        return response;
    }

    snprintf(response.token, size, "ula1.%s.%lld", issuer, (long long)time(NULL) + expiration);
    return response;
}
