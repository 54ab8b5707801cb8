/*
 * Stand-in for the native logging library PrxLog.dll: only the four functions that
 * DebugLogLogger imports. Built by stubs.targets as PrxLog.dll beside Proxy.Log.dll.
 * Strings arrive as UTF-16 and are written as UTF-8. Settings, read at each call:
 *   PRXLOG_FILE   the file that each line is appended to; standard error when unset.
 *   PRXLOG_FLAGS  the filter flags of each component, e.g. "Name=0x300;NameEx=0x1;AlwaysOn=0x100".
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;

static const WCHAR empty[1] = { 0 };

/* Returns a new UTF-8 copy of a UTF-16 string; the caller frees it. */
static char *to_utf8(const WCHAR *text)
{
	size_t length = 0, i = 0;
	char *utf8, *out;

	if (text == NULL)
		text = empty;
	while (text[length])
		length++;
	out = utf8 = malloc(length * 3 + 1);
	if (utf8 == NULL)
		return NULL;
	while (i < length)
	{
		uint32_t c = text[i++];

		if (c >= 0xD800 && c < 0xDC00 && i < length && text[i] >= 0xDC00 && text[i] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (text[i++] - 0xDC00);
		if (c < 0x80)
			*out++ = (char)c;
		else if (c < 0x800)
		{
			*out++ = (char)(0xC0 | (c >> 6));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
		else if (c < 0x10000)
		{
			*out++ = (char)(0xE0 | (c >> 12));
			*out++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
		else
		{
			*out++ = (char)(0xF0 | (c >> 18));
			*out++ = (char)(0x80 | ((c >> 12) & 0x3F));
			*out++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*out++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*out = '\0';
	return utf8;
}

/* Appends one line, "<first> <second> <third>", to the log. */
static void write_line(const char *first, const char *second, const char *third)
{
	const char *path = getenv("PRXLOG_FILE");
	FILE *log = path && *path ? fopen(path, "a") : NULL;

	fprintf(log ? log : stderr, "%s %s %s\n", first, second ? second : "", third ? third : "");
	if (log)
		fclose(log);
	else
		fflush(stderr);
}

static void write_registration(const char *kind, const WCHAR *name, const uint16_t *version)
{
	char *utf8 = to_utf8(name);
	char numbers[32];

	snprintf(numbers, sizeof numbers, "%u.%u.%u.%u", version[0], version[1], version[2], version[3]);
	write_line(kind, utf8, numbers);
	free(utf8);
}

void PrxLogInitializeApplicationW(const WCHAR *szApplicationName, const uint16_t *wVersion)
{
	write_registration("Application", szApplicationName, wVersion);
}

void PrxLogInitializeComponentW(const WCHAR *szComponentName, const uint16_t *wVersion, void *hInstance)
{
	(void)hInstance;
	write_registration("Component", szComponentName, wVersion);
}

void PrxLogWritePreformattedW(const WCHAR *szComponentPrefix, uint32_t dwCode, const WCHAR *szMessage)
{
	char *prefix = to_utf8(szComponentPrefix);
	char *message = to_utf8(szMessage);
	char code[16];

	snprintf(code, sizeof code, "[%02X]", dwCode);
	write_line(prefix, code, message);
	free(prefix);
	free(message);
}

/* The number set for the component in PRXLOG_FLAGS; 0 when the name isn't there. */
uint32_t PrxLogGetLogFilterFlagsW(const WCHAR *szComponent)
{
	const char *settings = getenv("PRXLOG_FLAGS");
	char *name = to_utf8(szComponent);
	size_t nameLength = name ? strlen(name) : 0;
	uint32_t flags = 0;

	while (name && settings && *settings)
	{
		const char *end = strchr(settings, ';');

		if (end == NULL)
			end = settings + strlen(settings);
		if ((size_t)(end - settings) > nameLength && strncmp(settings, name, nameLength) == 0 && settings[nameLength] == '=')
		{
			flags = (uint32_t)strtoul(settings + nameLength + 1, NULL, 0);
			break;
		}
		settings = *end ? end + 1 : end;
	}
	free(name);
	return flags;
}
