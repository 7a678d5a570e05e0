/* Stand-in part: lets Mono's System.IO.Ports.SerialPort open a pseudo-terminal, such as the
 * device stand-ins of pva_devices.py. SerialPort sets the modem lines (DTR, RTS) on open, and
 * a pseudo-terminal refuses those ioctls; preloaded (LD_PRELOAD), this ioctl lets them succeed
 * with no lines set when the real call fails, and passes every other call through unchanged.
 * Build: gcc -shared -fPIC -o libptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...)) dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET)
            *(int *) arg = 0;
        return 0;
    }
    return result;
}
