/*
 * Stand-in for the platform's shared native library (libvslib.so), which is not part of this
 * project. It holds only the entry points that RalroNix calls. Settings live in the text file
 * named by the environment variable VSLIB_REGISTRY, in "[Section]" and "key=value" lines, and
 * logs are appended to <LogDirectory of Base, else the temp folder>/<application name>.log.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

static __thread char focus[1024];
static char app_name[1024];
static uint64_t job_id;

static int is_section(const char *line, const char *section)
{
    size_t n = strlen(section);
    return line[0] == '[' && strncmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

static int is_key(const char *line, const char *key)
{
    size_t n = strlen(key);
    return strncmp(line, key, n) == 0 && line[n] == '=';
}

/* Copies the value of key in section into value; returns 1 when the key is found. */
static int find_setting(const char *section, const char *key, char *value, size_t size)
{
    const char *path = getenv("VSLIB_REGISTRY");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[4096];
    int in_section = 0, found = 0;

    if (!file)
        return 0;
    while (!found && fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '[')
            in_section = is_section(line, section);
        else if (in_section && is_key(line, key)) {
            snprintf(value, size, "%s", line + strlen(key) + 1);
            found = 1;
        }
    }
    fclose(file);
    return found;
}

int VSPlatformInfoGetString(const char *section, const char *key, char *value, int len)
{
    char found[4096];

    if (!find_setting(section, key, found, sizeof found))
        return 0;
    snprintf(value, len, "%s", found);
    return 1;
}

int VSPlatformInfoGetNumber(const char *section, const char *key, uint32_t *value)
{
    char found[4096];

    if (!find_setting(section, key, found, sizeof found))
        return 0;
    *value = (uint32_t)strtoul(found, NULL, 10);
    return 1;
}

int VSPlatformInfoGetBoolean(const char *section, const char *key, int32_t *value)
{
    char found[4096];

    if (!find_setting(section, key, found, sizeof found))
        return 0;
    if (strcasecmp(found, "true") == 0 || strcmp(found, "1") == 0)
        *value = 1;
    else if (strcasecmp(found, "false") == 0 || strcmp(found, "0") == 0)
        *value = 0;
    else
        return 0;
    return 1;
}

/* Replaces the key in its section, or adds it at the section's end, adding the section if needed. */
int VSPlatformInfoSetString(const char *section, const char *key, const char *value, int len)
{
    const char *path = getenv("VSLIB_REGISTRY");
    FILE *file = path ? fopen(path, "r") : NULL;
    char *text = NULL, *line;
    size_t size = 0, n;
    int in_section = 0, seen = 0, done = 0;

    if (!path)
        return 0;
    if (file) {
        fseek(file, 0, SEEK_END);
        size = (size_t)ftell(file);
        rewind(file);
        text = malloc(size + 1);
        size = fread(text, 1, size, file);
        text[size] = '\0';
        fclose(file);
    }
    if (!(file = fopen(path, "w"))) {
        free(text);
        return 0;
    }
    for (line = text; line && line < text + size; line += n + 1) {
        n = strcspn(line, "\n");
        line[n] = '\0';
        if (line[0] == '[') {
            if (in_section && !done)
                done = fprintf(file, "%s=%.*s\n", key, len, value) > 0;
            in_section = is_section(line, section);
            seen |= in_section;
        } else if (in_section && !done && is_key(line, key)) {
            done = fprintf(file, "%s=%.*s\n", key, len, value) > 0;
            continue;
        }
        fprintf(file, "%s\n", line);
    }
    if (!seen)
        fprintf(file, "[%s]\n", section);
    if (!done)
        fprintf(file, "%s=%.*s\n", key, len, value);
    fclose(file);
    free(text);
    return 1;
}

int VSPlatformInfoGetJobResultsDirectory(char *value, int len)
{
    return VSPlatformInfoGetString("Base", "JobResultsDirectory", value, len);
}

void VSDebugInit(const char *instance, const char *appName, uint64_t jobId)
{
    snprintf(focus, sizeof focus, "%s", instance ? instance : "");
    if (appName && *appName)
        snprintf(app_name, sizeof app_name, "%s", appName);
    job_id = jobId;
}

void VSDebugGetFocus(char *value, int len)
{
    snprintf(value, len, "%s", focus);
}

void VSDebugGetAppName(char *value, int len)
{
    snprintf(value, len, "%s", app_name);
}

void VSDebugGetJobId(uint64_t *jobId)
{
    *jobId = job_id;
}

/* Writes the line only where level is at most DebugLevel of section Base (1 when unset). */
void VSDebugLogLvl(const char *function, int level, const char *message)
{
    char setting[1024], dir[1024], path[2304], stamp[32];
    time_t now = time(NULL);
    FILE *file;

    if (level > (find_setting("Base", "DebugLevel", setting, sizeof setting) ? atoi(setting) : 1))
        return;
    if (!find_setting("Base", "LogDirectory", dir, sizeof dir))
        snprintf(dir, sizeof dir, "%s", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp");
    snprintf(path, sizeof path, "%s/%s.log", dir, *app_name ? app_name : program_invocation_short_name);
    if (!(file = fopen(path, "a")))
        return;
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(file, "%s %d %llu %d %s %s\n", stamp, (int)getpid(), (unsigned long long)job_id, level, function, message);
    fclose(file);
}

void VSDebugLog(const char *function, const char *message)
{
    VSDebugLogLvl(function, 1, message);
}
