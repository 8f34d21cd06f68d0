/* Stand-in for the Windows API's kernel32, with only what src/background/Program.cs calls. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <stdlib.h>
#include <sys/resource.h>
#include <sys/syscall.h>
#include <unistd.h>

#define PROCESS_MODE_BACKGROUND_BEGIN 0x00100000u
#define IOPRIO_WHO_PROCESS 1
#define IOPRIO_PRIO_IDLE (3 << 13) /* class IDLE, shifted by IOPRIO_CLASS_SHIFT */

/* The process already writes to its parent's terminal, so there is nothing to attach or free. */
int AttachConsole(int process_id) { (void)process_id; return 1; }

int FreeConsole(void) { return 1; }

/* Lowest CPU priority and idle I/O class for one thread (0 = the calling thread). */
static int background_thread(pid_t tid)
{
	if (setpriority(PRIO_PROCESS, tid, 19) != 0)
		return 0;
	return syscall(SYS_ioprio_set, IOPRIO_WHO_PROCESS, tid, IOPRIO_PRIO_IDLE) == 0;
}

/* Only the background mode is supported, for the calling process (the handle is not needed).
 * On Linux both priorities are per thread, so every thread in /proc/self/task is lowered; the
 * calling thread is the one that then starts the child, which inherits them. */
int SetPriorityClass(void *process, unsigned int mode)
{
	(void)process;
	if (mode != PROCESS_MODE_BACKGROUND_BEGIN) {
		errno = EINVAL;
		return 0;
	}
	if (!background_thread(0))
		return 0;
	DIR *tasks = opendir("/proc/self/task");
	if (tasks == NULL)
		return 1;
	struct dirent *entry;
	while ((entry = readdir(tasks)) != NULL) {
		pid_t tid = (pid_t)atoi(entry->d_name);
		/* A thread may have exited since it was listed (ESRCH). */
		if (tid > 0 && !background_thread(tid) && errno != ESRCH) {
			int error = errno;
			closedir(tasks);
			errno = error;
			return 0;
		}
	}
	closedir(tasks);
	return 1;
}
