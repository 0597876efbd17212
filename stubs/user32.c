/* Stand-in for the Windows host's user32.dll (built as user32.dll.so beside each game).
   Only the functions the programs call: MessageBox, OemToCharA and the keyboard-layout
   functions that XNAlauf uses. A plain stand-in of the host, not the Windows library. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>
#include <sys/syscall.h>

/* Writes caption and text to standard error; answers IDOK. */
unsigned int MessageBox(void *hWnd, const char *text, const char *caption, unsigned int type)
{
    fprintf(stderr, "%s: %s\n", caption ? caption : "", text ? text : "");
    return 1;
}

/* This host has one code page, so the text is copied unchanged. The source array comes
   without a terminating NUL; the copy stops at the first byte that is not printable text. */
int OemToCharA(const unsigned char *src, char *dst)
{
    int i = 0;
    while (src[i] >= 32 && i < 255) { dst[i] = (char)src[i]; i++; }
    dst[i] = 0;
    return 1;
}

/* The current keyboard layout: a handle whose low and high word are the language id. */
static uintptr_t current_layout = 0x04090409;

void *GetKeyboardLayout(unsigned int thread)
{
    return (void *)current_layout;
}

/* pwszKLID is the eight-digit hex layout id, e.g. "00000407"; its low word is the language. */
void *LoadKeyboardLayout(const char *klid, unsigned int flags)
{
    uintptr_t lang = strtoul(klid, NULL, 16) & 0xFFFF;
    if (lang == 0) return NULL;
    current_layout = (lang << 16) | lang;
    return (void *)current_layout;
}

void *GetForegroundWindow(void)
{
    return (void *)1;
}

unsigned int GetWindowThreadProcessId(void *hWnd, unsigned int *lpdwProcessId)
{
    if (lpdwProcessId) *lpdwProcessId = (unsigned int)getpid();
    return (unsigned int)syscall(SYS_gettid);
}
