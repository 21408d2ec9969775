/* Stand-in for a serial port's modem lines (DTR, RTS, CTS, DSR, CD) on the pseudo-terminal that
 * Druck8100StandIn makes. Mono's SerialPort.Open sets DTR and RTS through ioctl(TIOCMGET/TIOCMSET),
 * which a pseudo-terminal refuses (ENOTTY), so the open fails. Loaded into the station with
 * LD_PRELOAD=<program folder>/libPtyModem.so, this ioctl hands every call on to libc's and only when
 * a modem-line call on a pseudo-terminal is refused keeps the lines itself (CTS, DSR and CD up). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int lines = TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    struct stat st;
    if (r == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143)
    {
        int *v = (int *)arg;
        if (request == TIOCMGET) *v = lines;
        else if (request == TIOCMSET) lines = *v;
        else if (request == TIOCMBIS) lines |= *v;
        else lines &= ~*v;
        errno = 0;
        return 0;
    }
    return r;
}
