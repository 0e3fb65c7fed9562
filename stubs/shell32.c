/*
 * Stand-in for Windows' shell32.dll, which this machine lacks: only ShellExecuteA, which the
 * program calls to open its web site. It opens nothing: it prints the operation and the file and
 * answers success (a value above 32).
 * The build compiles it into libshell32.so beside WLCompositor.exe, where Mono finds "shell32.dll".
 */
#include <stdio.h>
#include <stdint.h>

intptr_t ShellExecuteA(void *hwnd, const char *operation, const char *file, const char *parameters,
	const char *directory, int showCmd)
{
	printf("ShellExecuteA: %s %s\n", operation ? operation : "", file ? file : "");
	fflush(stdout);
	return 42;
}
