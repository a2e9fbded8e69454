/*
 * Stand-in for Windows' mpr.dll (WNetAddConnection2, WNetCancelConnection2), built into libmpr.so.
 * A network name \\computer\share stands for this machine's folder /computer/share (as MONO_IOMAP=all reads
 * such paths): the connection is made (NO_ERROR) where that folder exists, refused otherwise.
 */
#include <string.h>
#include <sys/stat.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67

typedef struct
{
    int scope;
    int type;
    int display_type;
    int usage;
    const char *local_name;
    const char *remote_name;
    const char *comment;
    const char *provider;
} NETRESOURCE;

int WNetAddConnection2(const NETRESOURCE *resource, const char *password, const char *username, int flags)
{
    char path[4096] = "/";
    const char *remote = resource->remote_name;
    size_t length = 1;
    struct stat status;

    while (*remote == '\\' || *remote == '/')
        remote++;
    for (; *remote != '\0' && length < sizeof(path) - 1; remote++)
        path[length++] = *remote == '\\' ? '/' : *remote;
    path[length] = '\0';

    return stat(path, &status) == 0 && S_ISDIR(status.st_mode) ? NO_ERROR : ERROR_BAD_NET_NAME;
}

int WNetCancelConnection2(const char *name, int flags, int force)
{
    return NO_ERROR;
}
