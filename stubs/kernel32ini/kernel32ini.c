/* Test stand-in for the two kernel32 private-profile calls of WelriLix.Common's IniHelper, so it
   reads and writes INI files under Mono on Linux (mapped by WelriLix.Common.dll.config). */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_LINES 4096
#define LINE_LEN 4096

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Reads the file into lines (without their line ends); returns the count, or -1 if it can't be read. */
static int read_lines(const char *path, char lines[][LINE_LEN])
{
    int n = 0;
    FILE *f = fopen(path, "r");
    if (!f) return -1;
    while (n < MAX_LINES && fgets(lines[n], LINE_LEN, f)) {
        lines[n][strcspn(lines[n], "\r\n")] = '\0';
        n++;
    }
    fclose(f);
    return n;
}

/* 1 if the line is the header of the section (or of any section when section is NULL). */
static int is_section(const char *line, const char *section)
{
    char buf[LINE_LEN], *s;
    strcpy(buf, line);
    s = trim(buf);
    if (*s != '[') return 0;
    if (!section) return 1;
    s[strcspn(s, "]")] = '\0';
    return strcasecmp(trim(s + 1), section) == 0;
}

/* 1 if the line sets the key; value points into the line then. */
static int is_key(char *line, const char *key, char **value)
{
    char buf[LINE_LEN], *eq = strchr(line, '=');
    if (!eq || (size_t)(eq - line) >= LINE_LEN) return 0;
    memcpy(buf, line, eq - line);
    buf[eq - line] = '\0';
    if (strcasecmp(trim(buf), key) != 0) return 0;
    *value = trim(eq + 1);
    return 1;
}

static int blank(const char *line)
{
    while (isspace((unsigned char)*line)) line++;
    return *line == '\0';
}

int GetPrivateProfileString(const char *section, const char *key, const char *defVal, char *retVal, int size, const char *path)
{
    const char *found = defVal ? defVal : "";
    char *value;
    int n, i, in = 0, len;
    char (*lines)[LINE_LEN] = malloc(sizeof(char[LINE_LEN]) * MAX_LINES);
    if (size <= 0 || !lines) { free(lines); return 0; }
    n = section && key ? read_lines(path, lines) : -1;
    for (i = 0; i < n; i++) {
        if (is_section(lines[i], NULL)) in = is_section(lines[i], section);
        else if (in && is_key(lines[i], key, &value)) { found = value; break; }
    }
    len = (int)strlen(found);
    if (len > size - 1) len = size - 1;
    memcpy(retVal, found, len);
    retVal[len] = '\0';
    free(lines);
    return len;
}

long long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *value;
    int n, i, in = 0, at = -1, end = -1;
    FILE *f;
    char (*lines)[LINE_LEN] = malloc(sizeof(char[LINE_LEN]) * MAX_LINES);
    if (!section || !key || !lines) { free(lines); return 0; }
    n = read_lines(path, lines);
    if (n < 0) n = 0;
    for (i = 0; i < n; i++) {
        if (is_section(lines[i], NULL)) {
            if (in) break;
            in = is_section(lines[i], section);
            if (in) end = i + 1;
        } else if (in) {
            if (is_key(lines[i], key, &value)) { at = i; break; }
            if (!blank(lines[i])) end = i + 1;
        }
    }
    if (!(f = fopen(path, "w"))) { free(lines); return 0; }
    for (i = 0; i < n; i++) {
        if (i == at) {
            if (val) fprintf(f, "%s=%s\n", key, val);
            continue;
        }
        if (at < 0 && val && i == end) fprintf(f, "%s=%s\n", key, val);
        fprintf(f, "%s\n", lines[i]);
    }
    if (at < 0 && val && end < 0) fprintf(f, "[%s]\n%s=%s\n", section, key, val);
    else if (at < 0 && val && end == n) fprintf(f, "%s=%s\n", key, val);
    fclose(f);
    free(lines);
    return 1;
}
