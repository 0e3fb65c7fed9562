/*
 * Stand-in for Windows' user32.dll, which this machine lacks: only SystemParametersInfoA, which
 * the program calls to set the desktop wallpaper. It sets nothing: for action 20
 * (SPI_SETDESKWALLPAPER) it prints the path it was given and answers whether that file exists.
 * The build compiles it into libuser32.so beside WLCompositor.exe, where Mono finds "user32.dll".
 */
#include <stdio.h>
#include <unistd.h>

#define SPI_SETDESKWALLPAPER 20

int SystemParametersInfoA(unsigned int action, unsigned int param, const char *value, unsigned int winIni)
{
	if (action != SPI_SETDESKWALLPAPER || value == NULL)
		return 0;
	printf("SystemParametersInfoA: wallpaper %s\n", value);
	fflush(stdout);
	return access(value, F_OK) == 0;
}
