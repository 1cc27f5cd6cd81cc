/*
 * Test-only stand-in for a serial port's modem lines. A pseudo-terminal has none, so TIOCMGET on
 * it fails, while the PF300Pro serial layer sends only while CTS is held. Loaded with LD_PRELOAD
 * for the test run, this answers TIOCMGET on a pseudo-terminal with CTS, DSR and CD set and hands
 * every other call to the C library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    struct stat st;
    va_list args;
    void *arg;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    /* Unix98 pseudo-terminal slaves have the majors 136 to 143. */
    if (request == TIOCMGET && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) {
        *(int *)arg = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        return 0;
    }
    return real_ioctl(fd, request, arg);
}
