/*
 * Stand-in for the late binding of DebugLogLogger's PrxLog.dll imports that the .NET Framework
 * does on Windows, where an import's library is loaded at its first call. Mono loads it as soon as
 * it compiles the calling method, so DebugLogLogger's constructor would find PrxLog.dll already
 * loaded before it looks for it and loads it. Proxy.Log.dll.config maps the imports here instead:
 * each call is passed on to the PrxLog.dll that the process has loaded by then, or, if none is,
 * to the one beside this file (run path $ORIGIN). Built by stubs.targets as PrxLogBinding.dll.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint16_t WCHAR;

static void *bind(const char *name)
{
	static void *module;
	void *function;

	/* PrxLog.dll bears its file name as its soname, so a copy loaded from any folder matches. */
	if (module == NULL)
		module = dlopen("PrxLog.dll", RTLD_NOW);
	function = module ? dlsym(module, name) : NULL;
	if (function == NULL)
	{
		fprintf(stderr, "PrxLogBinding: %s\n", dlerror());
		abort();
	}
	return function;
}

void PrxLogInitializeApplicationW(const WCHAR *szApplicationName, const uint16_t *wVersion)
{
	((void (*)(const WCHAR *, const uint16_t *))bind("PrxLogInitializeApplicationW"))(szApplicationName, wVersion);
}

void PrxLogInitializeComponentW(const WCHAR *szComponentName, const uint16_t *wVersion, void *hInstance)
{
	((void (*)(const WCHAR *, const uint16_t *, void *))bind("PrxLogInitializeComponentW"))(szComponentName, wVersion, hInstance);
}

void PrxLogWritePreformattedW(const WCHAR *szComponentPrefix, uint32_t dwCode, const WCHAR *szMessage)
{
	((void (*)(const WCHAR *, uint32_t, const WCHAR *))bind("PrxLogWritePreformattedW"))(szComponentPrefix, dwCode, szMessage);
}

uint32_t PrxLogGetLogFilterFlagsW(const WCHAR *szComponent)
{
	return ((uint32_t (*)(const WCHAR *))bind("PrxLogGetLogFilterFlagsW"))(szComponent);
}
