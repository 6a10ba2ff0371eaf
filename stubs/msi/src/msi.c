/*
 * Stand-in for Windows Installer (msi.dll), built as libmsi.so; Mono maps DllImport("msi.dll") to it.
 * Only the functions that TORBEDOR.Launcher.Util (MsiUtil, InstallStatusService) imports, in their ANSI
 * (UTF-8 here) forms, with Windows' return codes and buffer rules.
 *
 * A package (.msi) is a text file of "Name=Value" property lines (ProductName, ProductCode, UpgradeCode,
 * ProductVersion, optional Manufacturer); lines "File:<relative path>=<base64 content>" are files laid
 * into INSTALLDIR on install.
 * Installed products are recorded in a state folder: $MSI_STUB_STATE_DIR, else $HOME/.msi-stub.
 * <state>/<ProductCode>.txt holds the package's properties plus InstallLocation and LocalPackage;
 * <state>/<ProductCode>.msi is the cached copy of the package.
 */
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#include "msi.h"

#define MAX_PROPS 256
#define MAX_HANDLES 64
#define PATH_LEN 4096

typedef struct
{
    char *name;
    char *value;
} prop_t;

typedef struct
{
    int count;
    prop_t items[MAX_PROPS];
} package_t;

static INSTALLUI_HANDLERA g_ui_handler;
static UINT g_ui_filter;
static void *g_ui_context;
static INSTALLUILEVEL g_ui_level = INSTALLUILEVEL_DEFAULT;
static package_t *g_handles[MAX_HANDLES];

/* ---------- small helpers ---------- */

static char *dup_range(const char *start, size_t length)
{
    char *result = malloc(length + 1);
    memcpy(result, start, length);
    result[length] = '\0';
    return result;
}

static void package_free(package_t *package)
{
    int i;
    if (package == NULL)
    {
        return;
    }
    for (i = 0; i < package->count; i++)
    {
        free(package->items[i].name);
        free(package->items[i].value);
    }
    free(package);
}

static const char *package_get(const package_t *package, const char *name)
{
    int i;
    for (i = 0; i < package->count; i++)
    {
        if (strcmp(package->items[i].name, name) == 0)
        {
            return package->items[i].value;
        }
    }
    return NULL;
}

/* Reads a Name=Value file; NULL when the file is missing or has no ProductCode. */
static package_t *package_load(const char *path)
{
    FILE *file;
    char *line = NULL;
    size_t capacity = 0;
    ssize_t length;
    package_t *package;

    if (path == NULL || (file = fopen(path, "r")) == NULL)
    {
        return NULL;
    }

    package = calloc(1, sizeof(package_t));
    while ((length = getline(&line, &capacity, file)) >= 0)
    {
        char *equals;
        while (length > 0 && (line[length - 1] == '\n' || line[length - 1] == '\r'))
        {
            line[--length] = '\0';
        }
        equals = strchr(line, '=');
        if (equals == NULL || equals == line || package->count >= MAX_PROPS)
        {
            continue;
        }
        package->items[package->count].name = dup_range(line, (size_t)(equals - line));
        package->items[package->count].value = strdup(equals + 1);
        package->count++;
    }
    free(line);
    fclose(file);

    if (package_get(package, "ProductCode") == NULL)
    {
        package_free(package);
        return NULL;
    }
    return package;
}

static void state_dir(char *buffer)
{
    const char *dir = getenv("MSI_STUB_STATE_DIR");
    char *p;
    if (dir != NULL && *dir != '\0')
    {
        snprintf(buffer, PATH_LEN, "%s", dir);
    }
    else
    {
        const char *home = getenv("HOME");
        snprintf(buffer, PATH_LEN, "%s/.msi-stub", home != NULL ? home : ".");
    }
    for (p = buffer + 1; *p != '\0'; p++)
    {
        if (*p == '/')
        {
            *p = '\0';
            mkdir(buffer, 0755);
            *p = '/';
        }
    }
    mkdir(buffer, 0755);
}

static int make_dirs(const char *path)
{
    char buffer[PATH_LEN];
    char *p;
    snprintf(buffer, sizeof(buffer), "%s", path);
    for (p = buffer + 1; *p != '\0'; p++)
    {
        if (*p == '/')
        {
            *p = '\0';
            if (mkdir(buffer, 0755) != 0 && errno != EEXIST)
            {
                return -1;
            }
            *p = '/';
        }
    }
    if (mkdir(buffer, 0755) != 0 && errno != EEXIST)
    {
        return -1;
    }
    return 0;
}

static void record_path(const char *productCode, const char *extension, char *buffer)
{
    char dir[PATH_LEN];
    state_dir(dir);
    snprintf(buffer, PATH_LEN, "%s/%s%s", dir, productCode, extension);
}

static package_t *record_load(const char *productCode)
{
    char path[PATH_LEN];
    if (productCode == NULL || strchr(productCode, '/') != NULL)
    {
        return NULL;
    }
    record_path(productCode, ".txt", path);
    return package_load(path);
}

static int compare_names(const struct dirent **a, const struct dirent **b)
{
    return strcmp((*a)->d_name, (*b)->d_name);
}

static int is_record(const struct dirent *entry)
{
    size_t length = strlen(entry->d_name);
    return length > 4 && strcmp(entry->d_name + length - 4, ".txt") == 0;
}

/* Product codes of all records, sorted; returns the count, *codes must be freed with free_codes. */
static int list_products(char ***codes)
{
    char dir[PATH_LEN];
    struct dirent **entries;
    int count;
    int i;

    state_dir(dir);
    count = scandir(dir, &entries, is_record, compare_names);
    if (count < 0)
    {
        *codes = NULL;
        return 0;
    }
    *codes = calloc((size_t)count + 1, sizeof(char *));
    for (i = 0; i < count; i++)
    {
        (*codes)[i] = dup_range(entries[i]->d_name, strlen(entries[i]->d_name) - 4);
        free(entries[i]);
    }
    free(entries);
    return count;
}

static void free_codes(char **codes, int count)
{
    int i;
    for (i = 0; i < count; i++)
    {
        free(codes[i]);
    }
    free(codes);
}

/* Copies value into buffer with MsiGetProperty/MsiGetProductInfo rules. */
static UINT copy_out(const char *value, char *buffer, DWORD *length)
{
    size_t needed = strlen(value);
    if (length == NULL)
    {
        return buffer == NULL ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
    }
    if (buffer == NULL)
    {
        *length = (DWORD)needed;
        return ERROR_SUCCESS;
    }
    if (*length <= needed)
    {
        if (*length > 0)
        {
            memcpy(buffer, value, *length - 1);
            buffer[*length - 1] = '\0';
        }
        *length = (DWORD)needed;
        return ERROR_MORE_DATA;
    }
    memcpy(buffer, value, needed + 1);
    *length = (DWORD)needed;
    return ERROR_SUCCESS;
}

static int send_message(UINT type, const char *text)
{
    UINT bit = 1u << (type >> 24);
    if (g_ui_handler != NULL && (g_ui_filter & bit) != 0)
    {
        return g_ui_handler(g_ui_context, type, text);
    }
    return 0;
}

static void send_error(const char *format, const char *argument)
{
    char text[PATH_LEN + 256];
    snprintf(text, sizeof(text), format, argument);
    send_message(INSTALLMESSAGE_ERROR, text);
}

static void send_progress(int field1, int field2)
{
    char text[128];
    snprintf(text, sizeof(text), "1: %d 2: %d 3: 0 4: 0 ", field1, field2);
    send_message(INSTALLMESSAGE_PROGRESS, text);
}

static int base64_value(char c)
{
    if (c >= 'A' && c <= 'Z') return c - 'A';
    if (c >= 'a' && c <= 'z') return c - 'a' + 26;
    if (c >= '0' && c <= '9') return c - '0' + 52;
    if (c == '+') return 62;
    if (c == '/') return 63;
    return -1;
}

static int write_base64_file(const char *path, const char *encoded)
{
    FILE *file = fopen(path, "wb");
    unsigned int accumulator = 0;
    int bits = 0;
    if (file == NULL)
    {
        return -1;
    }
    for (; *encoded != '\0' && *encoded != '='; encoded++)
    {
        int value = base64_value(*encoded);
        if (value < 0)
        {
            continue;
        }
        accumulator = (accumulator << 6) | (unsigned int)value;
        bits += 6;
        if (bits >= 8)
        {
            bits -= 8;
            fputc((int)((accumulator >> bits) & 0xFF), file);
        }
    }
    return fclose(file);
}

static int copy_file(const char *source, const char *target)
{
    FILE *in = fopen(source, "rb");
    FILE *out;
    char buffer[8192];
    size_t count;
    if (in == NULL)
    {
        return -1;
    }
    if (strcmp(source, target) == 0)
    {
        fclose(in);
        return 0;
    }
    out = fopen(target, "wb");
    if (out == NULL)
    {
        fclose(in);
        return -1;
    }
    while ((count = fread(buffer, 1, sizeof(buffer), in)) > 0)
    {
        fwrite(buffer, 1, count, out);
    }
    fclose(in);
    return fclose(out);
}

/* Removes the files a product laid (as listed in its cached package) and its record. */
static UINT remove_product(const char *productCode)
{
    package_t *record = record_load(productCode);
    package_t *cached;
    const char *location;
    const char *localPackage;
    char path[PATH_LEN];
    int total;
    int step = 0;
    int i;

    if (record == NULL)
    {
        return ERROR_UNKNOWN_PRODUCT;
    }

    location = package_get(record, "InstallLocation");
    localPackage = package_get(record, "LocalPackage");
    cached = package_load(localPackage);
    total = (cached != NULL ? cached->count : 0) + 1;
    send_progress(0, total);

    if (cached != NULL && location != NULL)
    {
        for (i = 0; i < cached->count; i++)
        {
            if (strncmp(cached->items[i].name, "File:", 5) == 0)
            {
                char *slash;
                snprintf(path, sizeof(path), "%s/%s", location, cached->items[i].name + 5);
                unlink(path);
                /* drop the directories the file lived in, as far as they are empty */
                while ((slash = strrchr(path, '/')) != NULL && (size_t)(slash - path) > strlen(location))
                {
                    *slash = '\0';
                    if (rmdir(path) != 0)
                    {
                        break;
                    }
                }
            }
            send_progress(2, ++step);
        }
        rmdir(location);
    }
    package_free(cached);

    record_path(productCode, ".txt", path);
    unlink(path);
    record_path(productCode, ".msi", path);
    unlink(path);
    send_progress(2, ++step);

    package_free(record);
    return ERROR_SUCCESS;
}

/* Finds PROPERTY=value (value may be "quoted") in an msiexec-style command line. */
static char *command_line_get(const char *commandLine, const char *property)
{
    const char *p = commandLine;
    size_t nameLength = strlen(property);
    while (p != NULL && *p != '\0')
    {
        while (*p == ' ' || *p == '\t')
        {
            p++;
        }
        if (strncasecmp(p, property, nameLength) == 0 && p[nameLength] == '=')
        {
            const char *value = p + nameLength + 1;
            const char *end;
            if (*value == '"')
            {
                value++;
                end = strchr(value, '"');
            }
            else
            {
                end = strpbrk(value, " \t");
            }
            return dup_range(value, end != NULL ? (size_t)(end - value) : strlen(value));
        }
        /* skip this token, honouring quotes */
        while (*p != '\0' && *p != ' ' && *p != '\t')
        {
            if (*p == '"')
            {
                p = strchr(p + 1, '"');
                if (p == NULL)
                {
                    return NULL;
                }
            }
            p++;
        }
    }
    return NULL;
}

/* ---------- exported functions ---------- */

EXPORT INSTALLUILEVEL MsiSetInternalUI(INSTALLUILEVEL uiLevel, void **window)
{
    INSTALLUILEVEL previous = g_ui_level;
    (void)window;
    g_ui_level = uiLevel;
    return previous;
}

EXPORT INSTALLUI_HANDLERA MsiSetExternalUIA(INSTALLUI_HANDLERA handler, UINT messageFilter, void *context)
{
    INSTALLUI_HANDLERA previous = g_ui_handler;
    g_ui_handler = handler;
    g_ui_filter = messageFilter;
    g_ui_context = context;
    return previous;
}

EXPORT UINT MsiInstallProductA(const char *packagePath, const char *commandLine)
{
    package_t *package = package_load(packagePath);
    const char *productCode;
    const char *upgradeCode;
    char *installDir;
    char recordFile[PATH_LEN];
    char localPackage[PATH_LEN];
    char path[PATH_LEN];
    char **codes;
    FILE *record;
    int count;
    int total;
    int step = 0;
    int i;

    if (package == NULL)
    {
        send_error("This installation package could not be opened: %s", packagePath != NULL ? packagePath : "");
        return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    }

    productCode = package_get(package, "ProductCode");
    upgradeCode = package_get(package, "UpgradeCode");
    installDir = commandLine != NULL ? command_line_get(commandLine, "INSTALLDIR") : NULL;
    if (installDir == NULL && package_get(package, "INSTALLDIR") != NULL)
    {
        installDir = strdup(package_get(package, "INSTALLDIR"));
    }
    if (installDir == NULL || *installDir == '\0' || strchr(productCode, '/') != NULL)
    {
        send_error("No installation folder given for %s", packagePath);
        free(installDir);
        package_free(package);
        return ERROR_INSTALL_FAILURE;
    }

    total = package->count + 2;
    send_progress(0, total);

    /* major upgrade: a product of the same family with another product code goes first */
    if (upgradeCode != NULL)
    {
        count = list_products(&codes);
        for (i = 0; i < count; i++)
        {
            package_t *other;
            if (strcasecmp(codes[i], productCode) == 0 || (other = record_load(codes[i])) == NULL)
            {
                continue;
            }
            if (package_get(other, "UpgradeCode") != NULL && strcasecmp(package_get(other, "UpgradeCode"), upgradeCode) == 0)
            {
                remove_product(codes[i]);
            }
            package_free(other);
        }
        free_codes(codes, count);
    }
    send_progress(2, ++step);

    if (make_dirs(installDir) != 0)
    {
        send_error("Could not create the folder %s", installDir);
        free(installDir);
        package_free(package);
        return ERROR_INSTALL_FAILURE;
    }

    for (i = 0; i < package->count; i++)
    {
        const char *name = package->items[i].name;
        if (strncmp(name, "File:", 5) == 0)
        {
            char *slash;
            snprintf(path, sizeof(path), "%s/%s", installDir, name + 5);
            slash = strrchr(path, '/');
            *slash = '\0';
            if (strstr(name, "..") == NULL)
            {
                make_dirs(path);
            }
            *slash = '/';
            if (strstr(name, "..") != NULL || write_base64_file(path, package->items[i].value) != 0)
            {
                send_error("Could not write the file %s", path);
                free(installDir);
                package_free(package);
                return ERROR_INSTALL_FAILURE;
            }
        }
        send_progress(2, ++step);
    }

    record_path(productCode, ".msi", localPackage);
    record_path(productCode, ".txt", recordFile);
    if (copy_file(packagePath, localPackage) != 0 || (record = fopen(recordFile, "w")) == NULL)
    {
        send_error("Could not register the product %s", productCode);
        free(installDir);
        package_free(package);
        return ERROR_INSTALL_FAILURE;
    }
    for (i = 0; i < package->count; i++)
    {
        if (strncmp(package->items[i].name, "File:", 5) != 0)
        {
            fprintf(record, "%s=%s\n", package->items[i].name, package->items[i].value);
        }
    }
    fprintf(record, "InstallLocation=%s\nLocalPackage=%s\n", installDir, localPackage);
    fclose(record);
    send_progress(2, ++step);

    free(installDir);
    package_free(package);
    return ERROR_SUCCESS;
}

EXPORT UINT MsiConfigureProductA(const char *productCode, int installLevel, INSTALLSTATE installState)
{
    (void)installLevel;
    if (productCode == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (installState != INSTALLSTATE_ABSENT)
    {
        /* only removal is stood in for */
        return ERROR_INVALID_PARAMETER;
    }
    return remove_product(productCode);
}

EXPORT UINT MsiOpenPackageExA(const char *packagePath, DWORD options, MSIHANDLE *handle)
{
    package_t *package;
    int i;
    (void)options;
    if (handle == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    package = package_load(packagePath);
    if (package == NULL)
    {
        return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    }
    for (i = 0; i < MAX_HANDLES; i++)
    {
        if (g_handles[i] == NULL)
        {
            g_handles[i] = package;
            *handle = (MSIHANDLE)(i + 1);
            return ERROR_SUCCESS;
        }
    }
    package_free(package);
    return ERROR_INSTALL_FAILURE;
}

EXPORT UINT MsiGetPropertyA(MSIHANDLE handle, const char *name, char *buffer, DWORD *length)
{
    const char *value;
    if (handle == 0 || handle > MAX_HANDLES || g_handles[handle - 1] == NULL)
    {
        return ERROR_INVALID_HANDLE;
    }
    if (name == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    value = package_get(g_handles[handle - 1], name);
    return copy_out(value != NULL ? value : "", buffer, length);
}

EXPORT UINT MsiCloseHandle(MSIHANDLE handle)
{
    if (handle == 0)
    {
        return ERROR_SUCCESS;
    }
    if (handle > MAX_HANDLES || g_handles[handle - 1] == NULL)
    {
        return ERROR_INVALID_HANDLE;
    }
    package_free(g_handles[handle - 1]);
    g_handles[handle - 1] = NULL;
    return ERROR_SUCCESS;
}

EXPORT UINT MsiEnumProductsA(DWORD index, char *productCode)
{
    char **codes;
    int count = list_products(&codes);
    UINT result = ERROR_NO_MORE_ITEMS;
    if (productCode == NULL)
    {
        result = ERROR_INVALID_PARAMETER;
    }
    else if (index < (DWORD)count)
    {
        snprintf(productCode, 39, "%s", codes[index]);
        result = ERROR_SUCCESS;
    }
    free_codes(codes, count);
    return result;
}

EXPORT UINT MsiEnumRelatedProductsA(const char *upgradeCode, DWORD reserved, DWORD index, char *productCode)
{
    char **codes;
    int count;
    int i;
    DWORD found = 0;
    UINT result = ERROR_NO_MORE_ITEMS;

    if (upgradeCode == NULL || productCode == NULL || reserved != 0)
    {
        return ERROR_INVALID_PARAMETER;
    }

    count = list_products(&codes);
    for (i = 0; i < count && result != ERROR_SUCCESS; i++)
    {
        package_t *record = record_load(codes[i]);
        const char *code = record != NULL ? package_get(record, "UpgradeCode") : NULL;
        if (code != NULL && strcasecmp(code, upgradeCode) == 0 && found++ == index)
        {
            snprintf(productCode, 39, "%s", codes[i]);
            result = ERROR_SUCCESS;
        }
        package_free(record);
    }
    free_codes(codes, count);
    return result;
}

EXPORT UINT MsiGetProductInfoA(const char *productCode, const char *property, char *buffer, DWORD *length)
{
    package_t *record;
    const char *value;
    UINT result;

    if (productCode == NULL || property == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    record = record_load(productCode);
    if (record == NULL)
    {
        return ERROR_UNKNOWN_PRODUCT;
    }

    if (strcmp(property, "VersionString") == 0)
    {
        value = package_get(record, "ProductVersion");
    }
    else if (strcmp(property, "InstalledProductName") == 0)
    {
        value = package_get(record, "ProductName");
    }
    else if (strcmp(property, "Publisher") == 0)
    {
        value = package_get(record, "Manufacturer");
    }
    else if (strcmp(property, "ProductName") == 0 || strcmp(property, "InstallLocation") == 0
             || strcmp(property, "LocalPackage") == 0)
    {
        value = package_get(record, property);
    }
    else
    {
        package_free(record);
        return ERROR_UNKNOWN_PROPERTY;
    }

    result = copy_out(value != NULL ? value : "", buffer, length);
    package_free(record);
    return result;
}
