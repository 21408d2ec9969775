/* Stand-in for kernel32's GetPrivateProfileString and WritePrivateProfileString (Windows INI
 * files), which the Samsung steps of BriveDor call on the *_final_param.txt files and which the
 * SMTM_API stand-in reads too. Not here on Linux: this keeps the INI format ([section], key=value,
 * section and key names matched without case) in plain files. Backslashes in a path are taken as
 * folder separators. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *profile_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Reads the whole file into an array of lines (without line ends). */
static char **read_lines(const char *path, int *count)
{
    char *p = profile_path(path), buf[4096], **lines = NULL;
    FILE *f = fopen(p, "r");
    *count = 0;
    free(p);
    if (!f) return NULL;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        lines = realloc(lines, sizeof(char *) * (*count + 1));
        lines[(*count)++] = strdup(buf);
    }
    fclose(f);
    return lines;
}

/* Is this line the header of the section? */
static int is_section(const char *line, const char *section)
{
    char tmp[4096], *t, *end;
    snprintf(tmp, sizeof tmp, "%s", line);
    t = trim(tmp);
    if (*t != '[' || !(end = strchr(t, ']'))) return 0;
    *end = 0;
    return section == NULL || strcasecmp(trim(t + 1), section) == 0;
}

/* Does this line set the key? Gives the value's start. */
static const char *key_value(const char *line, const char *key)
{
    const char *eq = strchr(line, '=');
    char name[4096];
    size_t n;
    if (!eq) return NULL;
    n = (size_t)(eq - line) < sizeof name - 1 ? (size_t)(eq - line) : sizeof name - 1;
    memcpy(name, line, n);
    name[n] = 0;
    return strcasecmp(trim(name), key) == 0 ? eq + 1 : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    int count, i, in = 0, n;
    char **lines = read_lines(path, &count);
    const char *found = NULL;
    char value[4096];
    for (i = 0; i < count && !found; i++) {
        if (is_section(lines[i], NULL)) { in = is_section(lines[i], section); continue; }
        if (in) found = key_value(lines[i], key);
    }
    snprintf(value, sizeof value, "%s", found ? found : (def ? def : ""));
    for (i = 0; i < count; i++) free(lines[i]);
    free(lines);
    if (size <= 0) return 0;
    n = (int)strlen(trim(value));
    if (n > size - 1) n = size - 1;
    memcpy(ret, trim(value), n);
    ret[n] = 0;
    return n;
}

/* Sets key=val in the section (adding the section or key where missing); a NULL val deletes the
 * key and a NULL key the whole section. Returns nonzero on success, as the Windows call does. */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    int count, i, in = 0, done = 0;
    char **lines = read_lines(path, &count), *p = profile_path(path);
    FILE *f = fopen(p, "w");
    free(p);
    if (!f) return 0;
    for (i = 0; i < count; i++) {
        if (is_section(lines[i], NULL)) {
            if (in && !done && val && key) { fprintf(f, "%s=%s\n", key, val); done = 1; }
            in = is_section(lines[i], section);
            if (in && !key) continue;
        } else if (in && !key) {
            continue;
        } else if (in && key && key_value(lines[i], key)) {
            if (val && !done) fprintf(f, "%s=%s\n", key, val);
            done = 1;
            continue;
        }
        fprintf(f, "%s\n", lines[i]);
    }
    if (!done && key && val) {
        if (!in) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, val);
    }
    fclose(f);
    for (i = 0; i < count; i++) free(lines[i]);
    free(lines);
    return 1;
}
