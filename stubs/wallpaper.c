/* Stand-in for WallpaperUnmanaged.dll, the native library that BRITETIX/Wallpaper.cs calls
 * to change the Windows desktop. The desktop is not rebuilt: this stand-in desktop keeps the
 * image file, style and position it was given in the text file "wallpaper" in the user's
 * config folder (XDG_CONFIG_HOME, else ~/.config), one "name=value" line each, so a caller can
 * read back what was set. An image file that does not exist is refused (false). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char image[4096];
static int style, x, y;

static int state_path(char *path, size_t size)
{
	const char *config = getenv("XDG_CONFIG_HOME");
	const char *home = getenv("HOME");
	if (config != NULL && *config != 0)
		return snprintf(path, size, "%s/wallpaper", config) < (int)size;
	return home != NULL && snprintf(path, size, "%s/.config/wallpaper", home) < (int)size;
}

static void load(void)
{
	char path[4096], line[4200];
	FILE *f;
	if (!state_path(path, sizeof path) || (f = fopen(path, "r")) == NULL)
		return;
	while (fgets(line, sizeof line, f) != NULL) {
		line[strcspn(line, "\n")] = 0;
		if (strncmp(line, "image=", 6) == 0)
			snprintf(image, sizeof image, "%s", line + 6);
		sscanf(line, "style=%d", &style);
		sscanf(line, "position=%d,%d", &x, &y);
	}
	fclose(f);
}

static int save(void)
{
	char path[4096];
	FILE *f;
	if (!state_path(path, sizeof path) || (f = fopen(path, "w")) == NULL)
		return 0;
	fprintf(f, "image=%s\nstyle=%d\nposition=%d,%d\n", image, style, x, y);
	return fclose(f) == 0;
}

int SetWallpaper(const char *Filename, int Style)
{
	if (Filename == NULL || access(Filename, R_OK) != 0)
		return 0;
	load();
	snprintf(image, sizeof image, "%s", Filename);
	if (Style >= 0)
		style = Style;
	return save();
}

/* A negative style keeps the style already set. */
int SetWallpaperImageFile(const char *Filename) { return SetWallpaper(Filename, -1); }

int SetWallpaperStyle(int Style)
{
	load();
	style = Style;
	return save();
}

int SetWallpaperPosition(int X, int Y)
{
	load();
	x = X;
	y = Y;
	return save();
}

/* The Active Desktop forms set the same stand-in desktop. */
int SetActiveDesktopWallpaperImageFile(const char *Filename) { return SetWallpaperImageFile(Filename); }
int SetActiveDesktopWallpaperStyle(int Style) { return SetWallpaperStyle(Style); }
int SetActiveDesktopWallpaper(const char *Filename, int Style) { return SetWallpaper(Filename, Style); }
