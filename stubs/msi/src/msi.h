/*
 * Stand-in for Windows Installer (msi.dll / msi.h): the types, constants and functions that
 * TORBEDOR.Launcher.Util imports and that msiexec.exe (the stand-in command) uses.
 */
#ifndef MSI_STUB_H
#define MSI_STUB_H

#define EXPORT __attribute__((visibility("default")))

typedef unsigned int UINT;
typedef unsigned int DWORD;
typedef unsigned int MSIHANDLE;
typedef int INSTALLUILEVEL;
typedef int INSTALLSTATE;
typedef int (*INSTALLUI_HANDLERA)(void *context, UINT messageType, const char *message);

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INSTALL_FAILURE 1603
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619

#define INSTALLUILEVEL_DEFAULT 1
#define INSTALLUILEVEL_NONE 2
#define INSTALLSTATE_ABSENT 2

#define INSTALLMESSAGE_ERROR 0x01000000u
#define INSTALLMESSAGE_PROGRESS 0x0A000000u

EXPORT INSTALLUILEVEL MsiSetInternalUI(INSTALLUILEVEL uiLevel, void **window);
EXPORT INSTALLUI_HANDLERA MsiSetExternalUIA(INSTALLUI_HANDLERA handler, UINT messageFilter, void *context);
EXPORT UINT MsiInstallProductA(const char *packagePath, const char *commandLine);
EXPORT UINT MsiConfigureProductA(const char *productCode, int installLevel, INSTALLSTATE installState);
EXPORT UINT MsiOpenPackageExA(const char *packagePath, DWORD options, MSIHANDLE *handle);
EXPORT UINT MsiGetPropertyA(MSIHANDLE handle, const char *name, char *buffer, DWORD *length);
EXPORT UINT MsiCloseHandle(MSIHANDLE handle);
EXPORT UINT MsiEnumProductsA(DWORD index, char *productCode);
EXPORT UINT MsiEnumRelatedProductsA(const char *upgradeCode, DWORD reserved, DWORD index, char *productCode);
EXPORT UINT MsiGetProductInfoA(const char *productCode, const char *property, char *buffer, DWORD *length);

#endif
