/*
 * Stand-in for the platform's job-info library (libvminfo.so), which is not part of this project.
 * A job counts as cancelled when its handle stands, one a line, in the file named by the
 * environment variable VMINFO_CANCELLED_JOBS.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

int CheckIsJobCancelledByHandle(uint64_t infoHandle)
{
    const char *path = getenv("VMINFO_CANCELLED_JOBS");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[64], *end;
    int cancelled = 0;

    if (!file)
        return 0;
    while (!cancelled && fgets(line, sizeof line, file))
        cancelled = strtoull(line, &end, 10) == infoHandle && end != line;
    fclose(file);
    return cancelled;
}
