/*
 * LD_PRELOAD shim (not part of the program) that lets Mono's SerialPort open a pseudo-terminal,
 * such as the one the reader stand-in rs485_reader.py links to /dev/ttyUSB0. SerialPort.Open
 * reads and sets the modem lines with TIOCMGET/TIOCMSET (TIOCMBIS/TIOCMBIC for single lines),
 * which a pty refuses with ENOTTY, and Open then fails with "Inappropriate ioctl for device".
 * This wraps ioctl and reports success for those four requests when they fail that way; every
 * other call goes to the real ioctl unchanged.
 *
 * Build: gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list args;
	void *arg;
	int result;

	va_start(args, request);
	arg = va_arg(args, void *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == -1 && errno == ENOTTY &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET)
			*(int *)arg = 0;
		result = 0;
	}
	return result;
}
