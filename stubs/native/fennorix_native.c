/*
 * STAND-IN, not the real libraries. Native entries that FennoRix imports from Windows DLLs
 * these machines lack; FennoRix.dll.config maps them here under Mono.
 *   GetTickCount (kernel32.dll): milliseconds from a monotonic clock, wrapping like Windows'.
 *   Windows_run (WindowsAccessBridge.DLL, WindowsAccessBridge-64.DLL): the Java Access
 *   Bridge's start call; there is no Java bridge here, so it starts nothing.
 */
#include <stdint.h>
#include <time.h>

uint32_t GetTickCount(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (uint32_t)((uint64_t)now.tv_sec * 1000u + (uint64_t)now.tv_nsec / 1000000u);
}

void Windows_run(void)
{
}
