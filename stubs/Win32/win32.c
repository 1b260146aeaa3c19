/*
 * Stand-in for the few Windows API calls (user32, kernel32, shell32) that the programs make and
 * Mono on Linux lacks. Loaded in their place through the <dllmap> entries in App.config.
 * Window calls do nothing here; the language ID comes from the locale; the INI calls read and
 * write INI files for real; SHGetFileInfo hands back a blank icon made by libgdiplus, and
 * DestroyIcon frees it.
 */
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

/* ---- user32: no windows to talk to on X11 ---- */
int SetWindowLong(void *hwnd, int index, uint32_t value) { return 0; }
int GetWindowLong(void *hwnd, int index) { return 0; }
intptr_t SendMessage(void *hwnd, unsigned msg, intptr_t wparam, intptr_t lparam) { return 0; }
int PostMessage(intptr_t hwnd, unsigned msg, intptr_t wparam, intptr_t lparam) { return 1; }
int SendNotifyMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 1; }

/* ---- kernel32: language ---- */
int GetSystemDefaultLangID(void)
{
    const char *names[] = { "LC_ALL", "LC_MESSAGES", "LANG" };
    const char *loc = NULL;
    for (int i = 0; i < 3 && (loc == NULL || *loc == 0); i++)
        loc = getenv(names[i]);
    if (loc == NULL)
        return 0x0409;
    if (strncasecmp(loc, "zh_TW", 5) == 0 || strncasecmp(loc, "zh_HK", 5) == 0)
        return 0x0404;          /* Chinese (Traditional) 1028 */
    if (strncasecmp(loc, "zh", 2) == 0)
        return 0x0804;          /* Chinese (Simplified) 2052 */
    if (strncasecmp(loc, "ja", 2) == 0)
        return 0x0411;          /* Japanese 1041 */
    if (strncasecmp(loc, "ru", 2) == 0)
        return 0x0419;          /* Russian 1049 */
    return 0x0409;              /* English 1033 */
}

/* ---- kernel32: INI files ---- */
static char *unix_path(const char *path)
{
    char *p = strdup(path);
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_all(const char *path, long *len)
{
    char *p = unix_path(path);
    FILE *f = fopen(p, "rb");
    free(p);
    *len = 0;
    if (f == NULL)
        return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *buf = malloc(n + 1);
    *len = (long)fread(buf, 1, n, f);
    buf[*len] = 0;
    fclose(f);
    return buf;
}

/* Trims spaces at both ends of [*s, *e). */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s)) (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* One line of the file: its bounds, and for a section or key line the trimmed name. */
typedef struct { const char *start, *end, *name, *name_end, *value, *value_end; int section; } line_t;

static const char *next_line(const char *p, const char *limit, line_t *l)
{
    l->start = p;
    while (p < limit && *p != '\n') p++;
    l->end = p < limit ? p + 1 : p;
    const char *s = l->start, *e = p;
    if (e > s && e[-1] == '\r') e--;
    trim(&s, &e);
    l->section = 0;
    l->name = l->name_end = l->value = l->value_end = NULL;
    if (s < e && *s == '[') {
        const char *c = memchr(s, ']', e - s);
        if (c) { l->section = 1; l->name = s + 1; l->name_end = c; trim(&l->name, &l->name_end); }
    } else if (s < e && *s != ';') {
        const char *eq = memchr(s, '=', e - s);
        if (eq) {
            l->name = s; l->name_end = eq; trim(&l->name, &l->name_end);
            l->value = eq + 1; l->value_end = e; trim(&l->value, &l->value_end);
        }
    }
    return l->end;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    long len;
    char *buf = read_all(path, &len);
    const char *found = NULL, *found_end = NULL;
    if (buf && section && key) {
        int in = 0;
        line_t l;
        for (const char *p = buf; p < buf + len && !found; ) {
            p = next_line(p, buf + len, &l);
            if (l.section)
                in = same(l.name, l.name_end, section);
            else if (in && l.name && same(l.name, l.name_end, key)) {
                found = l.value; found_end = l.value_end;
            }
        }
    }
    if (!found) { found = def ? def : ""; found_end = found + strlen(found); }
    int n = (int)(found_end - found);
    if (size <= 0) { free(buf); return 0; }
    if (n > size - 1) n = size - 1;
    memcpy(ret, found, n);
    ret[n] = 0;
    free(buf);
    return n;
}

/* Writes value under [section] key; a NULL key removes the section, a NULL value the key. */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    if (section == NULL || path == NULL)
        return 0;
    long len;
    char *buf = read_all(path, &len);
    if (buf == NULL) { buf = calloc(1, 1); len = 0; }
    char *out = malloc(len + strlen(section) + (key ? strlen(key) : 0) + (value ? strlen(value) : 0) + 16);
    char *o = out;
    int in = 0, seen = 0, done = 0;
    line_t l;
    for (const char *p = buf; p < buf + len; ) {
        p = next_line(p, buf + len, &l);
        if (l.section) {
            if (in && !done && key && value) {          /* key was not in the section: add it */
                o += sprintf(o, "%s=%s\r\n", key, value);
                done = 1;
            }
            in = same(l.name, l.name_end, section);
            seen |= in;
            if (in && key == NULL) continue;
        } else if (in) {
            if (key == NULL) continue;
            if (l.name && same(l.name, l.name_end, key)) {
                if (value && !done) o += sprintf(o, "%s=%s\r\n", key, value);
                done = 1;
                continue;
            }
        }
        memcpy(o, l.start, l.end - l.start);
        o += l.end - l.start;
        if (l.end[-1] != '\n') { *o++ = '\r'; *o++ = '\n'; }
    }
    if (key && value && !done) {
        if (!seen) o += sprintf(o, "[%s]\r\n", section);
        o += sprintf(o, "%s=%s\r\n", key, value);
    }
    char *p = unix_path(path);
    FILE *f = fopen(p, "wb");
    free(p);
    int ok = f != NULL;
    if (f) { fwrite(out, 1, o - out, f); fclose(f); }
    free(buf);
    free(out);
    return ok;
}

/* ---- shell32: file icon and type name ---- */
typedef struct {
    void *hIcon;
    intptr_t iIcon;
    uint32_t dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

#define SHGFI_ICON 0x100
#define SHGFI_DISPLAYNAME 0x200
#define SHGFI_TYPENAME 0x400
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define SHGFI_USEFILEATTRIBUTES 0x10

static int (*dispose_image)(void *);

static void *blank_icon(void)
{
    static void *lib;
    static int (*create_bitmap)(int, int, int, int, void *, void **);
    static int (*create_icon)(void *, void **);
    if (lib == NULL) {
        lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
        if (lib == NULL) lib = dlopen("libgdiplus.so", RTLD_LAZY);
        if (lib == NULL) return NULL;
        create_bitmap = (int (*)(int, int, int, int, void *, void **))dlsym(lib, "GdipCreateBitmapFromScan0");
        create_icon = (int (*)(void *, void **))dlsym(lib, "GdipCreateHICONFromBitmap");
        dispose_image = (int (*)(void *))dlsym(lib, "GdipDisposeImage");
    }
    void *bmp = NULL, *icon = NULL;
    if (create_bitmap == NULL || create_icon == NULL || create_bitmap(16, 16, 0, 0x26200A, NULL, &bmp) != 0)
        return NULL;
    create_icon(bmp, &icon);
    if (dispose_image != NULL)
        dispose_image(bmp);
    return icon;
}

/* user32: the icon is a libgdiplus image of its own (GdipCreateHICONFromBitmap copies) */
int DestroyIcon(void *icon)
{
    if (icon == NULL || dispose_image == NULL)
        return 0;
    return dispose_image(icon) == 0;
}

intptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, uint32_t size, uint32_t flags)
{
    if (info == NULL)
        return 0;
    int dir = 0;
    if (flags & SHGFI_USEFILEATTRIBUTES)
        dir = (attributes & FILE_ATTRIBUTE_DIRECTORY) != 0;
    else if (path) {
        struct stat st;
        char *p = unix_path(path);
        if (stat(p, &st) != 0) { free(p); return 0; }
        free(p);
        dir = S_ISDIR(st.st_mode);
    }
    memset(info, 0, sizeof(SHFILEINFO));
    info->dwAttributes = dir ? FILE_ATTRIBUTE_DIRECTORY : 0x80;
    if (flags & SHGFI_ICON)
        info->hIcon = blank_icon();
    const char *name = path ? path : "";
    const char *slash = strrchr(name, '/'), *back = strrchr(name, '\\');
    if (back > slash) slash = back;
    if (slash) name = slash + 1;
    if (flags & SHGFI_DISPLAYNAME)
        snprintf(info->szDisplayName, sizeof info->szDisplayName, "%s", name);
    if (flags & SHGFI_TYPENAME) {
        const char *dot = strrchr(name, '.');
        if (dir)
            snprintf(info->szTypeName, sizeof info->szTypeName, "File folder");
        else if (dot && dot[1]) {
            int n = snprintf(info->szTypeName, sizeof info->szTypeName, "%s File", dot + 1);
            for (int i = 0; i < n && info->szTypeName[i] != ' '; i++)
                info->szTypeName[i] = (char)toupper((unsigned char)info->szTypeName[i]);
        } else
            snprintf(info->szTypeName, sizeof info->szTypeName, "File");
    }
    return 1;
}
