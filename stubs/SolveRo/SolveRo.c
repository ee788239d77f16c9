/*
 * Stand-in for the native crash handler SolveRo.so, which can't be had here. It catches no crash:
 * it keeps the context of the next report and writes it to the exit-flag file, which only a clean
 * exit removes, so a file left by the previous run means that run crashed.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct entry {
    const char *kind;
    char *name;
    char *value;
};

static char *exit_flag_path;
static int crashed;
static struct entry *entries;
static size_t entry_count;

static void write_exit_flag(void)
{
    if (!exit_flag_path)
        return;
    FILE *file = fopen(exit_flag_path, "w");
    if (!file)
        return;
    for (size_t i = 0; i < entry_count; i++) {
        struct entry *e = &entries[i];
        if (!strcmp(e->kind, "url"))
            fprintf(file, "url %s\n", e->value);
        else if (!strcmp(e->kind, "attribute"))
            fprintf(file, "attribute %s=%s\n", e->name, e->value);
        else if (!strcmp(e->kind, "file"))
            fprintf(file, "file %s %s\n", e->name, e->value);
        else
            fprintf(file, "buffer %s\n", e->name);
    }
    fclose(file);
}

/* Keeps a value under its kind and name, replacing an earlier one, then rewrites the file. */
static void keep(const char *kind, const char *name, const char *value)
{
    size_t i = 0;
    while (i < entry_count && (strcmp(entries[i].kind, kind) || strcmp(entries[i].name, name)))
        i++;
    if (i == entry_count) {
        entries = realloc(entries, (entry_count + 1) * sizeof(struct entry));
        entries[i].kind = kind;
        entries[i].name = strdup(name);
        entry_count++;
    } else {
        free(entries[i].value);
    }
    entries[i].value = strdup(value);
    write_exit_flag();
}

static void remove_exit_flag(void)
{
    remove(exit_flag_path);
}

void InitializeNative(const char *path)
{
    if (!exit_flag_path)
        atexit(remove_exit_flag);
    free(exit_flag_path);
    exit_flag_path = strdup(path);
    FILE *previous = fopen(path, "r");
    if (previous) {
        crashed = 1;
        fclose(previous);
    }
    write_exit_flag();
}

void EnableReportingNative(const char *url)
{
    keep("url", "", url);
}

void SetAttributeNative(const char *key, const char *value)
{
    keep("attribute", key, value);
}

void SetAttachmentFileNative(const char *file, const char *path)
{
    keep("file", file, path);
}

void SetAttachmentBufferNative(const char *file, void *ptr)
{
    char address[32];
    snprintf(address, sizeof address, "%p", ptr);
    keep("buffer", file, address);
}

void CheckAndResetCrashStateNative(int *didCrash)
{
    *didCrash = crashed;
    crashed = 0;
}
