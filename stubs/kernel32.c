/*
 * Stand-in for kernel32.dll under Linux: only the two functions that DebugLogLogger imports,
 * LoadLibrary and GetModuleHandle. Built by stubs.targets as kernel32.dll beside Proxy.Log.dll,
 * with a run path of $ORIGIN so that a bare library name is found in that folder first, as
 * Windows looks in the application's folder first. Proxy.Log.dll.config points Mono at it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <string.h>
#include <strings.h>

/* Loads the library for real; zero when it can't be loaded. */
void *LoadLibrary(const char *dllToLoad)
{
	return dlopen(dllToLoad, RTLD_NOW | RTLD_GLOBAL);
}

struct module_search
{
	const char *name;
	void *handle;
};

static int match_module(struct dl_phdr_info *info, size_t size, void *data)
{
	struct module_search *search = data;
	const char *fileName = strrchr(info->dlpi_name, '/');

	(void)size;
	fileName = fileName ? fileName + 1 : info->dlpi_name;
	if (*fileName == '\0' || strcasecmp(fileName, search->name) != 0)
		return 0;

	/* RTLD_NOLOAD only looks the library up; the extra reference is given back at once, as
	 * GetModuleHandle doesn't count one. */
	search->handle = dlopen(info->dlpi_name, RTLD_NOW | RTLD_NOLOAD);
	if (search->handle)
		dlclose(search->handle);
	return 1;
}

/* The handle of a library already loaded in the process whose file name matches, ignoring
 * case; zero when there is none. */
void *GetModuleHandle(const char *moduleName)
{
	struct module_search search = { moduleName, NULL };

	dl_iterate_phdr(match_module, &search);
	return search.handle;
}
