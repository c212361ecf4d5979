/*
 * Stand-in for Windows' kernel32 private-profile functions, for running
 * BRATEVEL.Common.IniFile where kernel32 is not present (Mono on Linux).
 * Only the three entry points that IniFile imports are here. Mono loads this
 * as libkernel32.so from beside the calling assembly; it passes ANSI strings
 * as UTF-8 and the W form's as UTF-16. Nothing is cached: every call reads
 * the file anew and every write rewrites it.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>

typedef struct {
    char *text;     /* whole file, lines cut at their ends */
    size_t size;    /* its length before the cutting */
    char **lines;
    size_t count;
    const char *eol;
} Profile;

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t')) e--;
    *e = 0;
    return s;
}

static void load(Profile *p, const char *file)
{
    FILE *f = fopen(file, "rb");
    long len = 0;
    char *s;

    p->text = NULL; p->size = 0; p->lines = NULL; p->count = 0; p->eol = "\n";
    if (!f) return;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    fseek(f, 0, SEEK_SET);
    p->text = malloc(len + 1);
    len = (long)fread(p->text, 1, len, f);
    fclose(f);
    p->text[len] = 0;
    p->size = (size_t)len;
    p->lines = malloc((len + 1) * sizeof(char *));
    if (strstr(p->text, "\r\n")) p->eol = "\r\n";
    for (s = p->text; *s; ) {
        char *nl = strchr(s, '\n');
        p->lines[p->count++] = s;
        if (!nl) break;
        *nl = 0;
        if (nl > s && nl[-1] == '\r') nl[-1] = 0;
        s = nl + 1;
    }
}

static int blank(const char *line)
{
    return line[strspn(line, " \t")] == 0;
}

static void unload(Profile *p)
{
    free(p->text);
    free(p->lines);
}

/* Copies a line's section name to buf when the line is a section header. */
static int section_name(const char *line, char *buf, size_t size)
{
    char *name, *end;
    while (*line == ' ' || *line == '\t') line++;
    if (*line != '[') return 0;
    snprintf(buf, size, "%s", line + 1);
    end = strchr(buf, ']');
    if (end) *end = 0;
    name = trim(buf);
    memmove(buf, name, strlen(name) + 1);
    return 1;
}

/* Splits a copy of a key line into key and value; 0 for blank, comment or other lines. */
static int key_value(const char *line, char *buf, size_t size, char **key, char **value)
{
    char *eq;
    snprintf(buf, size, "%s", line);
    eq = strchr(buf, '=');
    *key = trim(buf);
    if (!eq || **key == ';' || **key == '[') return 0;
    *eq = 0;
    *key = trim(buf);
    *value = trim(eq + 1);
    return 1;
}

/* Finds a section: *first is its header line, *end the line after its last line. */
static int find_section(Profile *p, const char *section, size_t *first, size_t *end)
{
    char name[4096];
    size_t i;
    int found = 0;
    for (i = 0; i < p->count; i++) {
        if (!section_name(p->lines[i], name, sizeof name)) continue;
        if (found) break;
        if (strcasecmp(name, section) == 0) { found = 1; *first = i; }
    }
    *end = i;
    return found;
}

/* Line index of a key within the section's lines, or -1. */
static long find_key(Profile *p, size_t first, size_t end, const char *key)
{
    char buf[65536], *k, *v;
    size_t i;
    for (i = first + 1; i < end; i++)
        if (key_value(p->lines[i], buf, sizeof buf, &k, &v) && strcasecmp(k, key) == 0)
            return (long)i;
    return -1;
}

/* The whole answer, UTF-8: a list of names each ended by a NUL, or a value. */
static char *profile_get(const char *section, const char *key, const char *def,
                         const char *file, size_t *len, int *list)
{
    Profile p;
    char buf[65536], *k, *v, *out;
    size_t i, first, end, used = 0;

    load(&p, file);
    out = malloc(p.size + 2);
    *list = section == NULL || key == NULL;
    if (section == NULL) {
        for (i = 0; i < p.count; i++)
            if (section_name(p.lines[i], buf, sizeof buf)) {
                strcpy(out + used, buf);
                used += strlen(buf) + 1;
            }
    } else if (find_section(&p, section, &first, &end)) {
        if (key != NULL) {
            long at = find_key(&p, first, end, key);
            if (at >= 0 && key_value(p.lines[at], buf, sizeof buf, &k, &v)) def = v;
        } else for (i = first + 1; i < end; i++)
            if (key_value(p.lines[i], buf, sizeof buf, &k, &v)) {
                strcpy(out + used, k);
                used += strlen(k) + 1;
            }
    }
    if (!*list) {
        free(out);
        out = strdup(def ? def : "");
        used = strlen(out);
    }
    unload(&p);
    *len = used;
    return out;
}

/* Cuts the answer to fit size units and ends it as Windows does; returns the units written. */
static int copy_out(void *buffer, int size, const void *answer, size_t len, int list, size_t unit)
{
    char *b = buffer;
    size_t room;
    if (size <= 0) return 0;
    if (list && size < 2) { memset(b, 0, unit); return 0; }
    room = len + list < (size_t)size ? len : (size_t)size - 1 - list;
    memcpy(b, answer, room * unit);
    memset(b + room * unit, 0, (1 + list) * unit);
    return (int)room;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *file)
{
    size_t len;
    int list, n;
    char *answer = profile_get(section, key, def, file, &len, &list);
    n = copy_out(buffer, size, answer, len, list, 1);
    free(answer);
    return n;
}

static char *to_utf8(const uint16_t *w)
{
    char *s, *o;
    size_t n = 0;
    if (!w) return NULL;
    while (w[n]) n++;
    o = s = malloc(n * 3 + 1);
    for (; *w; w++) {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | (c >> 12 & 0x3F); *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
    return s;
}

/* UTF-8 with embedded NULs to UTF-16; returns the count of units. */
static size_t to_utf16(const unsigned char *s, size_t len, uint16_t *w)
{
    size_t i = 0, n = 0;
    while (i < len) {
        uint32_t c = s[i++];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && i < len) c = c << 6 | (s[i++] & 0x3F);
        if (c >= 0x10000) {
            w[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
            w[n++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
        } else w[n++] = (uint16_t)c;
    }
    return n;
}

int GetPrivateProfileStringW(const uint16_t *section, const uint16_t *key, const uint16_t *def,
                             uint16_t *buffer, int size, const uint16_t *file)
{
    char *s = to_utf8(section), *k = to_utf8(key), *d = to_utf8(def), *f = to_utf8(file);
    size_t len;
    int list, n;
    char *answer = profile_get(s, k, d, f, &len, &list);
    uint16_t *wide = malloc((len + 1) * sizeof(uint16_t));
    n = copy_out(buffer, size, wide, to_utf16((unsigned char *)answer, len, wide), list, 2);
    free(wide); free(answer); free(s); free(k); free(d); free(f);
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    Profile p;
    FILE *f;
    size_t i, first = 0, end = 0, at;
    long found = -1;
    int has = 0;
    char *added = NULL;

    if (section == NULL) return 1;  /* flush: nothing is cached */
    load(&p, file);
    has = find_section(&p, section, &first, &end);
    if (has && key) found = find_key(&p, first, end, key);
    if (key && value) {
        added = malloc(strlen(key) + strlen(value) + 2);
        sprintf(added, "%s=%s", key, value);
    }
    if (!has && !added) { unload(&p); return 1; }

    f = fopen(file, "wb");
    if (!f) { unload(&p); free(added); return 0; }
    /* End of the section for an added key: after its last non-blank line. */
    at = end;
    while (has && at > first + 1 && blank(p.lines[at - 1])) at--;
    for (i = 0; i < p.count; i++) {
        if (has && key == NULL && i >= first && i < end) continue;
        if (has && added && found < 0 && i == at) fprintf(f, "%s%s", added, p.eol);
        if ((long)i == found) {
            if (added) fprintf(f, "%s%s", added, p.eol);
            continue;
        }
        fprintf(f, "%s%s", p.lines[i], p.eol);
    }
    if (has && added && found < 0 && at == p.count) fprintf(f, "%s%s", added, p.eol);
    if (!has) fprintf(f, "[%s]%s%s%s", section, p.eol, added, p.eol);
    fclose(f);
    unload(&p);
    free(added);
    return 1;
}
