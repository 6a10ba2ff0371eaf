/*
 * Stand-in for the Windows Installer command msiexec.exe, sharing the state of libmsi.so (msi.c):
 *   msiexec.exe /i "<package>" [NAME=value ...] [/qn]   install (INSTALLDIR=... picks the folder)
 *   msiexec.exe /x "<package or ProductCode>" [/qn]      uninstall
 * Other switches (/q..., /passive, /norestart, /l...) are accepted and ignored. The exit status is the
 * Windows Installer result (0 = success); as Linux keeps only 8 bits of it, it is also printed.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "msi.h"

static int print_message(void *context, UINT messageType, const char *message)
{
    (void)context;
    if ((messageType & 0xFF000000u) == INSTALLMESSAGE_ERROR)
    {
        fprintf(stderr, "msiexec: %s\n", message);
    }
    return 0;
}

static int usage(void)
{
    fprintf(stderr, "usage: msiexec.exe /i <package> [NAME=value ...] [/qn] | /x <package|ProductCode> [/qn]\n");
    return ERROR_INVALID_PARAMETER;
}

int main(int argc, char **argv)
{
    const char *action = NULL;
    const char *target = NULL;
    char *commandLine = calloc(1, 1);
    size_t commandLength = 0;
    UINT result;
    int i;

    for (i = 1; i < argc; i++)
    {
        const char *arg = argv[i];
        if ((arg[0] == '/' || arg[0] == '-') && strchr(arg, '=') == NULL)
        {
            char option = (char)(arg[1] | 0x20);
            if ((option == 'i' || option == 'x') && arg[2] == '\0' && i + 1 < argc)
            {
                action = option == 'i' ? "install" : "uninstall";
                target = argv[++i];
            }
            else if (option == 'l' && i + 1 < argc)
            {
                i++;
            }
            continue;
        }
        if (strchr(arg, '=') != NULL)
        {
            /* NAME=value arrives unquoted; quote the value again for the command line */
            const char *equals = strchr(arg, '=');
            size_t length = strlen(arg) + 4;
            commandLine = realloc(commandLine, commandLength + length + 1);
            commandLength += (size_t)sprintf(commandLine + commandLength, "%s%.*s\"%s\"",
                                             commandLength > 0 ? " " : "", (int)(equals - arg + 1), arg, equals + 1);
        }
    }

    if (action == NULL)
    {
        free(commandLine);
        return usage();
    }

    MsiSetInternalUI(INSTALLUILEVEL_NONE, NULL);
    MsiSetExternalUIA(print_message, 1u << (INSTALLMESSAGE_ERROR >> 24), NULL);

    if (strcmp(action, "install") == 0)
    {
        result = MsiInstallProductA(target, commandLine);
    }
    else if (target[0] == '{')
    {
        result = MsiConfigureProductA(target, 0, INSTALLSTATE_ABSENT);
    }
    else
    {
        MSIHANDLE handle;
        char productCode[39];
        DWORD length = sizeof(productCode);
        result = MsiOpenPackageExA(target, 1, &handle);
        if (result == ERROR_SUCCESS)
        {
            result = MsiGetPropertyA(handle, "ProductCode", productCode, &length);
            MsiCloseHandle(handle);
        }
        if (result == ERROR_SUCCESS)
        {
            result = MsiConfigureProductA(productCode, 0, INSTALLSTATE_ABSENT);
        }
    }

    if (result != ERROR_SUCCESS)
    {
        fprintf(stderr, "msiexec: %s of %s ended with %u\n", action, target, result);
    }
    free(commandLine);
    return (int)result;
}
