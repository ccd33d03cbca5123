/*
 * Stand-in for the Windows Installer (msi), built as libmsi.so so that Mono resolves "msi.dll"
 * to it.
 *
 * MsiInstallProduct installs nothing: a package it cannot open as a regular file returns
 * ERROR_INSTALL_PACKAGE_OPEN_FAILED (1619). Otherwise it reads the package through twice, as
 * the installer first generates its script and then runs it, and reports each pass as the
 * installer does, to the external UI handler as far as its filter asks: a reset
 * "1: 0 2: <total> 3: 0 4: <1 while generating the script, else 0> " with the package size as
 * total, then, while generating the script, "1: 2 2: <step> 3: 0 4: 0 " steps adding up to it.
 * The run is one action, "Action hh:mm:ss: InstallFiles. Copying new files", that moves the
 * progress with action data: "1: 1 2: <step> 3: 1 " sets the step each action data message
 * adds (sent again when a step differs), then an action data message for each step. A handler
 * answering IDCANCEL or IDABORT stops the install with ERROR_INSTALL_USEREXIT (1602). A package
 * that starts with "REBOOT=Force" asks for a restart: the result is then
 * ERROR_SUCCESS_REBOOT_REQUIRED (3010) with "REBOOT=ReallySuppress" on the command line, else
 * ERROR_SUCCESS_REBOOT_INITIATED (1641); any other package gives ERROR_SUCCESS. Strings arrive
 * as UTF-8, the form Mono marshals them in.
 */

#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define ERROR_SUCCESS 0u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_INSTALL_USEREXIT 1602u
#define ERROR_INSTALL_ALREADY_RUNNING 1618u
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619u
#define ERROR_SUCCESS_REBOOT_INITIATED 1641u
#define ERROR_SUCCESS_REBOOT_REQUIRED 3010u

#define REBOOT_MARK "REBOOT=Force"

#define INSTALLUILEVEL_NOCHANGE 0
#define INSTALLUILEVEL_DEFAULT 1

#define INSTALLMESSAGE_ACTIONSTART 0x08000000u
#define INSTALLMESSAGE_ACTIONDATA 0x09000000u
#define INSTALLMESSAGE_PROGRESS 0x0A000000u
/* A message type's filter and log mode bit is 1 shifted left by the type's top byte. */
#define MESSAGE_BIT(type) (1u << ((type) >> 24))

#define IDCANCEL 2
#define IDABORT 3

/* The number of progress steps reported for a package. */
#define PROGRESS_STEPS 20

typedef int (*INSTALLUI_HANDLER)(void *context, uint32_t messageType, const char *message);

static int uiLevel = INSTALLUILEVEL_DEFAULT;
static INSTALLUI_HANDLER handler;
static uint32_t handlerFilter;
static void *handlerContext;
static int installing;

/* Sets the internal UI level and returns the previous one. */
int MsiSetInternalUI(int dwUILevel, void **phWnd)
{
    int previous = uiLevel;

    (void)phWnd;
    if (dwUILevel != INSTALLUILEVEL_NOCHANGE) {
        uiLevel = dwUILevel;
    }
    return previous;
}

/* Sets the external UI handler with its message filter and returns the previous handler. */
INSTALLUI_HANDLER MsiSetExternalUI(INSTALLUI_HANDLER puiHandler, uint32_t dwMessageFilter,
                                   void *pvContext)
{
    INSTALLUI_HANDLER previous = handler;

    handler = puiHandler;
    handlerFilter = dwMessageFilter;
    handlerContext = pvContext;
    return previous;
}

/* Hands a message to the handler; returns the handler's answer, 0 if none. */
static int send_message(uint32_t messageType, const char *message)
{
    uint32_t bit = MESSAGE_BIT(messageType & 0xFF000000u);

    if (handler != NULL && (handlerFilter & bit) != 0) {
        return handler(handlerContext, messageType, message);
    }
    return 0;
}

/* Sends a message; returns whether the handler's answer stops the install. */
static int stopped(uint32_t messageType, const char *message)
{
    int answer = send_message(messageType, message);
    return answer == IDCANCEL || answer == IDABORT;
}

static int progress(int field1, int64_t field2, int field3, int field4)
{
    char message[64];

    snprintf(message, sizeof(message), "1: %d 2: %lld 3: %d 4: %d ", field1, (long long)field2, field3, field4);
    return stopped(INSTALLMESSAGE_PROGRESS, message);
}

/* Reports a step of the run as action data, first setting the step where it differs from the
 * last one in *ticks. */
static int action_data(int64_t step, int64_t *ticks)
{
    if (step != *ticks) {
        if (progress(1, step, 1, 0)) {
            return 1;
        }
        *ticks = step;
    }
    return stopped(INSTALLMESSAGE_ACTIONDATA, "File: package");
}

/* Reads the open package through once, reporting the pass; returns an error code or, at the
 * end, ERROR_SUCCESS with *reboot telling whether the package starts with the restart mark. */
static uint32_t pass(int fd, const struct stat *status, int script, int *reboot)
{
    char buffer[65536];
    int64_t total, sent = 0, consumed = 0, step, ticks = 0;
    char action[64];
    time_t now = time(NULL);
    struct tm *clock = localtime(&now);

    if (lseek(fd, 0, SEEK_SET) != 0) {
        return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    }
    /* The handler parses the fields as int, so a large package counts in kilobytes. */
    total = status->st_size > INT32_MAX ? status->st_size / 1024 : status->st_size;
    step = total / PROGRESS_STEPS + 1;
    if (progress(0, total, 0, script)) {
        return ERROR_INSTALL_USEREXIT;
    }
    if (!script) {
        snprintf(action, sizeof(action), "Action %02d:%02d:%02d: InstallFiles. Copying new files",
                 clock->tm_hour, clock->tm_min, clock->tm_sec);
        if (stopped(INSTALLMESSAGE_ACTIONSTART, action)) {
            return ERROR_INSTALL_USEREXIT;
        }
    }
    for (;;) {
        ssize_t n = read(fd, buffer, sizeof(buffer));
        int64_t done;
        if (n < 0) {
            return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
        }
        if (consumed == 0) {
            *reboot = n >= (ssize_t)strlen(REBOOT_MARK) && memcmp(buffer, REBOOT_MARK, strlen(REBOOT_MARK)) == 0;
        }
        consumed += n;
        done = status->st_size > INT32_MAX ? consumed / 1024 : consumed;
        if (done > total) {
            done = total;
        }
        if (done - sent >= step || (n == 0 && done > sent)) {
            if (script ? progress(2, done - sent, 0, 0) : action_data(done - sent, &ticks)) {
                return ERROR_INSTALL_USEREXIT;
            }
            sent = done;
        }
        if (n == 0) {
            return ERROR_SUCCESS;
        }
    }
}

static uint32_t install(const char *szPackagePath, const char *szCommandLine)
{
    struct stat status;
    uint32_t result;
    int fd, reboot = 0;

    if (szPackagePath == NULL) {
        return ERROR_INVALID_PARAMETER;
    }
    /* Not blocking, so that a special file such as a pipe is refused rather than waited on. */
    fd = open(szPackagePath, O_RDONLY | O_NONBLOCK);
    if (fd < 0) {
        return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    }
    if (fstat(fd, &status) != 0 || !S_ISREG(status.st_mode)) {
        close(fd);
        return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    }
    result = pass(fd, &status, 1, &reboot);
    if (result == ERROR_SUCCESS) {
        result = pass(fd, &status, 0, &reboot);
    }
    close(fd);
    if (result == ERROR_SUCCESS && reboot) {
        result = szCommandLine != NULL && strstr(szCommandLine, "REBOOT=ReallySuppress") != NULL
            ? ERROR_SUCCESS_REBOOT_REQUIRED : ERROR_SUCCESS_REBOOT_INITIATED;
    }
    return result;
}

/* Installs the package; only one install runs at a time. */
uint32_t MsiInstallProduct(const char *szPackagePath, const char *szCommandLine)
{
    uint32_t result;

    if (__atomic_exchange_n(&installing, 1, __ATOMIC_SEQ_CST)) {
        return ERROR_INSTALL_ALREADY_RUNNING;
    }
    result = install(szPackagePath, szCommandLine);
    __atomic_store_n(&installing, 0, __ATOMIC_SEQ_CST);
    return result;
}
