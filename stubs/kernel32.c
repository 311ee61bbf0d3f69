/*
 * Stands in for the Windows library kernel32 on Linux. Under Mono a
 * [DllImport("kernel32")] is loaded as libkernel32.so next to the exe.
 *
 * Provides the two profile-string (INI file) calls the program uses:
 * GetPrivateProfileString reads one value and WritePrivateProfileString
 * adds or replaces one key=value line. Section and key names match
 * case-insensitively (ASCII) and spaces around names and values are ignored,
 * as on Windows. Files may use LF or CRLF line ends; lines added here end in
 * LF, all other lines are kept byte for byte. Strings are UTF-8.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

/* Where a section and key were found in the file text (offsets into it). */
typedef struct {
    int has_section;
    size_t insert_at;   /* after the last non-blank line of the section */
    int needs_newline;  /* that line is the last one and has no line end */
    int has_key;
    size_t value_start; /* the value, without surrounding spaces */
    size_t value_end;
} IniPos;

static int is_space(char c)
{
    return c == ' ' || c == '\t';
}

/* Narrows [*b, *e) to drop spaces and tabs at both ends. */
static void trim(const char **b, const char **e)
{
    while (*b < *e && is_space(**b))
        (*b)++;
    while (*e > *b && is_space((*e)[-1]))
        (*e)--;
}

/* Compares the text [b, e) with name, both trimmed, ignoring ASCII case. */
static int name_equals(const char *b, const char *e, const char *name)
{
    const char *nb = name, *ne = name + strlen(name);
    trim(&b, &e);
    trim(&nb, &ne);
    if (e - b != ne - nb)
        return 0;
    for (; b < e; b++, nb++)
        if (tolower((unsigned char)*b) != tolower((unsigned char)*nb))
            return 0;
    return 1;
}

/* Reads a whole file; returns NULL when it cannot be read. */
static char *read_file(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    char *text = NULL;
    long size;

    *len = 0;
    if (!f)
        return NULL;
    if (fseek(f, 0, SEEK_END) == 0 && (size = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0) {
        text = malloc((size_t)size + 1);
        if (text && fread(text, 1, (size_t)size, f) == (size_t)size) {
            text[size] = '\0';
            *len = (size_t)size;
        } else {
            free(text);
            text = NULL;
        }
    }
    fclose(f);
    return text;
}

/* Finds the first [section] and the first key= line in it. */
static IniPos ini_find(const char *text, size_t len, const char *section, const char *key)
{
    IniPos pos = {0};
    int in_section = 0;
    size_t start = 0;

    while (start < len) {
        size_t end = start, next;
        const char *b, *e, *mark;

        while (end < len && text[end] != '\n')
            end++;
        next = end < len ? end + 1 : end;
        b = text + start;
        e = text + end;
        if (e > b && e[-1] == '\r')
            e--;
        trim(&b, &e);

        if (b < e && *b == '[' && (mark = memchr(b, ']', e - b)) != NULL) {
            if (in_section)
                break; /* the next section ends ours */
            if (name_equals(b + 1, mark, section)) {
                in_section = pos.has_section = 1;
                pos.insert_at = next;
                pos.needs_newline = next == end;
            }
        } else if (in_section && b < e) {
            if (*b != ';' && (mark = memchr(b, '=', e - b)) != NULL && name_equals(b, mark, key)) {
                const char *vb = mark + 1, *ve = e;
                trim(&vb, &ve);
                pos.has_key = 1;
                pos.value_start = (size_t)(vb - text);
                pos.value_end = (size_t)(ve - text);
                return pos;
            }
            pos.insert_at = next;
            pos.needs_newline = next == end;
        }
        start = next;
    }
    return pos;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *file)
{
    size_t len = 0, count;
    char *text = read_file(file, &len);
    const char *value = def;
    IniPos pos;

    count = strlen(value);
    if (text) {
        pos = ini_find(text, len, section, key);
        if (pos.has_key) {
            value = text + pos.value_start;
            count = pos.value_end - pos.value_start;
        }
    }
    if (count > (size_t)size - 1) {
        count = (size_t)size - 1;
        while (count > 0 && ((unsigned char)value[count] & 0xC0) == 0x80)
            count--; /* do not split a UTF-8 character */
    }
    memcpy(buffer, value, count);
    buffer[count] = '\0';
    free(text);
    return (int)count;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *file)
{
    enum { REPLACE, ADD_KEY, ADD_SECTION } action;
    size_t len = 0, cut_from, cut_to;
    char *text;
    const char *nl;
    FILE *f;
    IniPos pos;
    int ok;

    text = read_file(file, &len);
    pos = ini_find(text ? text : "", len, section, key);

    if (pos.has_key) {
        /* replace just the value */
        action = REPLACE;
        cut_from = pos.value_start;
        cut_to = pos.value_end;
        nl = "";
    } else if (pos.has_section) {
        action = ADD_KEY;
        cut_from = cut_to = pos.insert_at;
        nl = pos.needs_newline ? "\n" : "";
    } else {
        action = ADD_SECTION;
        cut_from = cut_to = len;
        nl = len > 0 && text[len - 1] != '\n' ? "\n" : "";
    }

    f = fopen(file, "wb");
    if (!f) {
        free(text);
        return 0;
    }
    if (text)
        fwrite(text, 1, cut_from, f);
    if (action == REPLACE)
        fputs(value, f);
    else if (action == ADD_KEY)
        fprintf(f, "%s%s=%s\n", nl, key, value);
    else if (action == ADD_SECTION)
        fprintf(f, "%s[%s]\n%s=%s\n", nl, section, key, value);
    if (text)
        fwrite(text + cut_to, 1, len - cut_to, f);
    ok = !ferror(f);
    ok = fclose(f) == 0 && ok;
    free(text);
    return ok ? 1 : 0;
}
