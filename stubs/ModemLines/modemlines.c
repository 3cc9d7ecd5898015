/*
 * Stand-in for the modem-control lines (DTR, RTS, CTS, DSR, CD) of the board's USB serial adapter.
 * The board stand-in sits behind a pseudo-terminal, which has none, and Mono's SerialPort.Open fails
 * on it with IOException "Inappropriate ioctl for device" when it sets DTR and RTS. Preloaded into
 * the program (LD_PRELOAD), this answers the modem-control ioctls with success, and no line
 * asserted, where the real call fails with ENOTTY; every other call is the real one.
 * It also stands in for the adapter's transmit buffer: on Windows a write returns once the driver has
 * taken the bytes, so SerialPort.DiscardOutBuffer has nothing left to drop, where tcflush on the
 * pseudo-terminal drops what the board has not yet read. An output flush (TCOFLUSH) therefore does
 * nothing and TCIOFLUSH flushes input only; input flushes stay real. glibc's tcflush does not go
 * through the interposed ioctl, so tcflush itself is interposed.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*realIoctl)(int, unsigned long, ...);
    va_list arguments;
    void *argument;
    int result;

    va_start(arguments, request);
    argument = va_arg(arguments, void *);
    va_end(arguments);

    if (realIoctl == NULL)
    {
        realIoctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    result = realIoctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
        {
            *(int *)argument = 0;
        }
        result = 0;
    }
    return result;
}

int tcflush(int fd, int queueSelector)
{
    static int (*realTcflush)(int, int);

    if (realTcflush == NULL)
    {
        realTcflush = (int (*)(int, int))dlsym(RTLD_NEXT, "tcflush");
    }
    if (queueSelector == TCOFLUSH)
    {
        return 0;
    }
    if (queueSelector == TCIOFLUSH)
    {
        queueSelector = TCIFLUSH;
    }
    return realTcflush(fd, queueSelector);
}
