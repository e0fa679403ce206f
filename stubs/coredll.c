/*
 * Stand-in for coredll.dll, the handheld's (Windows CE) system library, holding only the five
 * functions that src/CpuMonitor.cs and src/CpuClocker.cs import. Built as libcoredll.so; both
 * spellings of the name are mapped onto it by stubs/OmapScaler.exe.config.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

extern char **environ;

static int64_t monotonicNs(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t) ts.tv_sec * 1000000000 + ts.tv_nsec;
}

/* The counter ticks in nanoseconds. */
int QueryPerformanceFrequency(int64_t *lpFrequency)
{
	*lpFrequency = 1000000000;
	return 1;
}

int QueryPerformanceCounter(int64_t *lpPerformanceCount)
{
	*lpPerformanceCount = monotonicNs();
	return 1;
}

/* Idle milliseconds summed over all processors, from the cpu line of /proc/stat. */
static int64_t machineIdleMs(void)
{
	unsigned long long user, nice, system, idle = 0;
	FILE *f = fopen("/proc/stat", "r");
	if (f != NULL)
	{
		if (fscanf(f, "cpu %llu %llu %llu %llu", &user, &nice, &system, &idle) != 4)
			idle = 0;
		fclose(f);
	}
	return (int64_t) idle * 1000 / sysconf(_SC_CLK_TCK);
}

static int64_t lastMachineIdle = -1, lastNowMs, idleMs;

/*
 * Milliseconds idle as one processor sees it: the machine's idle time shared out over its
 * processors. Between two calls it never grows by more than the wall-clock time that passed.
 */
int GetIdleTime(void)
{
	int64_t machineIdle = machineIdleMs() / sysconf(_SC_NPROCESSORS_ONLN);
	int64_t now = monotonicNs() / 1000000;
	if (lastMachineIdle < 0)
		idleMs = machineIdle;
	else
	{
		int64_t diff = machineIdle - lastMachineIdle;
		if (diff > now - lastNowMs)
			diff = now - lastNowMs;
		if (diff > 0)
			idleMs += diff;
	}
	lastMachineIdle = machineIdle;
	lastNowMs = now;
	return (int) idleMs;
}

struct ProcessInfo
{
	int Process;
	int Thread;
	int ProcessID;
	int ThreadID;
};

static void *reap(void *pid)
{
	waitpid((pid_t) (intptr_t) pid, NULL, 0);
	return NULL;
}

/*
 * Starts strImageName, looked up on PATH, with strCmdLine split at spaces as its arguments, and
 * returns at once; a thread collects the process when it ends. The other arguments are ignored.
 */
int CreateProcess(const char *strImageName, const char *strCmdLine, void *pProcessAttributes,
	void *pThreadAttributes, int bInheritsHandle, int wCreationFlags, void *pEnvironment,
	void *pCurrentDir, unsigned char *bArray, struct ProcessInfo *oProc)
{
	char *line = strdup(strCmdLine);
	char *argv[64];
	int argc = 0;
	argv[argc++] = (char *) strImageName;
	for (char *arg = strtok(line, " "); arg != NULL && argc < 63; arg = strtok(NULL, " "))
		argv[argc++] = arg;
	argv[argc] = NULL;

	pid_t pid;
	int failed = posix_spawnp(&pid, strImageName, NULL, NULL, argv, environ);
	free(line);
	if (failed)
		return 0;

	pthread_t reaper;
	if (pthread_create(&reaper, NULL, reap, (void *) (intptr_t) pid) == 0)
		pthread_detach(reaper);
	oProc->Process = pid;
	oProc->ProcessID = pid;
	return 1;
}

/* The handles CreateProcess hands out are process ids that hold nothing open. */
int CloseHandle(int hObject)
{
	return 1;
}
