/* Stand-in for the Windows system libraries kernel32.dll, user32.dll and shell32.dll that
 * BRITETIX/WindowsAPI calls through DllImport. Windows is the host these calls reach and is
 * not rebuilt: this gives Mono on Linux the entry points the project calls, mapped to this
 * library by the dllmap entries in BRITETIX.dll.config. Strings arrive as UTF-8 (Mono's
 * marshalling of CharSet.Auto). */
#include <pthread.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERROR_SUCCESS 0u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_INSUFFICIENT_BUFFER 122u
#define ERROR_MR_MID_NOT_FOUND 317u
#define E_INVALIDARG 0x80070057u
#define CSIDL_APPDATA 0x001a

/* The thread's last error is errno: Mono keeps errno after an import marked SetLastError=true,
 * and Marshal.GetLastWin32Error returns it. */
#define last_error errno

/* kernel32 */
uint32_t GetLastError(void) { return (uint32_t)last_error; }

uint32_t GetTickCount(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (uint32_t)((uint64_t)now.tv_sec * 1000u + (uint64_t)now.tv_nsec / 1000000u);
}

/* Writes the text for MessageID into Buffer (at most Size characters with the terminating
 * null) and returns its length; 0 with a last error when there is no text or no room. */
uint32_t FormatMessage(uint32_t Flags, void *Source, uint32_t MessageID, uint32_t LanguageID,
	char *Buffer, uint32_t Size, void *Arguments)
{
	const char *text;
	switch (MessageID) {
	case 0: text = "No error."; break;
	case 2: text = "The file was not found."; break;
	case 5: text = "Access is denied."; break;
	case ERROR_INVALID_PARAMETER: text = "A parameter is not valid."; break;
	case ERROR_INSUFFICIENT_BUFFER: text = "The buffer is too small for the data."; break;
	case ERROR_MR_MID_NOT_FOUND: text = "No message text exists for this message number."; break;
	default: last_error = ERROR_MR_MID_NOT_FOUND; return 0;
	}
	size_t length = strlen(text);
	if (Buffer == NULL || length + 1 > Size) {
		last_error = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	memcpy(Buffer, text, length + 1);
	last_error = ERROR_SUCCESS;
	return (uint32_t)length;
}

/* user32: registered window messages, 0xC000 to 0xFFFF, one per distinct string. */
static pthread_mutex_t messages_lock = PTHREAD_MUTEX_INITIALIZER;
static char *messages[0x4000];
static unsigned message_count;

uint32_t RegisterWindowMessage(const char *Identifier)
{
	uint32_t result = 0;
	if (Identifier == NULL || *Identifier == 0) {
		last_error = ERROR_INVALID_PARAMETER;
		return 0;
	}
	pthread_mutex_lock(&messages_lock);
	for (unsigned i = 0; i < message_count && result == 0; i++)
		if (strcmp(messages[i], Identifier) == 0)
			result = 0xC000u + i;
	if (result == 0 && message_count < 0x4000u) {
		messages[message_count] = strdup(Identifier);
		result = 0xC000u + message_count++;
	}
	pthread_mutex_unlock(&messages_lock);
	last_error = result ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
	return result;
}

/* Mono's WinForms raises Application.Idle by itself, so the queue stand-in holds nothing:
 * posting succeeds, a peek finds no message waiting, and a sent message answers 0. */
int PostMessage(void *Window, uint32_t Msg, void *WParam, void *LParam) { last_error = ERROR_SUCCESS; return 1; }
void *SendMessage(void *Window, uint32_t Msg, void *WParam, void *LParam) { return NULL; }
void PostQuitMessage(int ExitCode) { }
int PeekMessage(void *Msg, void *Window, uint32_t FilterMin, uint32_t FilterMax, uint32_t Remove) { return 0; }
/* A device: no sound. */
int MessageBeep(int Type) { return 1; }

/* shell32: the per-user application data folder is XDG_CONFIG_HOME, else ~/.config. */
int32_t SHGetFolderPath(void *Owner, int Folder, void *Token, uint32_t Flags, char *Path)
{
	const char *config = getenv("XDG_CONFIG_HOME");
	const char *home = getenv("HOME");
	int written;
	if ((Folder & 0xff) != CSIDL_APPDATA || Path == NULL)
		return (int32_t)E_INVALIDARG;
	if (config != NULL && *config != 0)
		written = snprintf(Path, 260, "%s", config);
	else if (home != NULL)
		written = snprintf(Path, 260, "%s/.config", home);
	else
		return (int32_t)E_INVALIDARG;
	return written < 260 ? 0 : (int32_t)E_INVALIDARG;
}
