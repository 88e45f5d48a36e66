/* Stand-in for Windows' service control manager (advapi32) and kernel32's CreateFile, for Mono
   on Linux: only the functions that Seltaro.Drivers declares. Installed kernel-driver services
   live in a table in memory; a running service's device opens as \\.\NAME. Errors go to errno,
   which Mono takes as the last Win32 error. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define ERROR_SERVICE_EXISTS 1073
#define MAX_SERVICES 64

struct service { int installed, running; char name[256], path[4096]; };
static struct service services[MAX_SERVICES];
static int manager;

static struct service *find(const char *name)
{
    for (int i = 0; i < MAX_SERVICES; i++)
        if (services[i].installed && strcasecmp(services[i].name, name) == 0)
            return &services[i];
    errno = ERROR_SERVICE_DOES_NOT_EXIST;
    return NULL;
}

static int fail(int error)
{
    errno = error;
    return 0;
}

void *OpenSCManager(const char *machine, const char *database, unsigned access)
{
    return &manager;
}

void *OpenService(void *manager, const char *name, unsigned access)
{
    return find(name);
}

void *CreateService(void *manager, const char *name, const char *display, unsigned access, unsigned type,
                    unsigned start, unsigned error_control, const char *path)
{
    if (find(name))
        return errno = ERROR_SERVICE_EXISTS, NULL;
    for (int i = 0; i < MAX_SERVICES; i++)
        if (!services[i].installed) {
            struct service *s = &services[i];
            snprintf(s->name, sizeof s->name, "%s", name);
            snprintf(s->path, sizeof s->path, "%s", path);
            s->installed = 1;
            s->running = 0;
            return s;
        }
    return errno = ERROR_NOT_ENOUGH_MEMORY, NULL;
}

int StartService(struct service *s, unsigned argc, const char **argv)
{
    char path[sizeof s->path];
    if (s->running)
        return fail(ERROR_SERVICE_ALREADY_RUNNING);
    strcpy(path, s->path);
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    if (access(path, F_OK) != 0)
        return fail(ERROR_FILE_NOT_FOUND);
    return s->running = 1;
}

/* Stop is the only control the project sends. */
int ControlService(struct service *s, unsigned control, void *status)
{
    if (!s->running)
        return fail(ERROR_SERVICE_NOT_ACTIVE);
    s->running = 0;
    return 1;
}

int DeleteService(struct service *s)
{
    s->installed = 0;
    return 1;
}

int CloseServiceHandle(void *handle)
{
    return 1;
}

/* The handle is no file: Mono's close of it fails quietly. */
void *CreateFile(const char *name, unsigned access, unsigned share, void *security, unsigned disposition,
                 unsigned flags, void *template_file)
{
    struct service *s = strncmp(name, "\\\\.\\", 4) == 0 ? find(name + 4) : NULL;
    if (s && s->running)
        return (void *)(intptr_t)-(2 + (s - services));
    errno = ERROR_FILE_NOT_FOUND;
    return (void *)(intptr_t)-1;
}
