/*
 * Serial stand-in for the tests: no robot or USB serial adapter is here, so a pseudo-terminal
 * made by socat plays the robot's port. Mono's SerialPort.Open sets the DTR and RTS lines, which a
 * pseudo-terminal refuses ("Inappropriate ioctl for device"). Preloaded (LD_PRELOAD), this library
 * lets TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC succeed on such a terminal, with no line set, and
 * passes every other call through.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return result;
}
