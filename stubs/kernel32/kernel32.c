/* Native stand-in for the two Windows kernel32 profile-string calls that Ini.IniFile imports
   (GetPrivateProfileString, WritePrivateProfileString), so the program runs on Linux: Mono loads
   this as libkernel32.so for DllImport("kernel32"). Not the real kernel32; it only reads and
   writes "key=value" lines under [section] lines of a plain text file. Built by kernel32.targets. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* Where a key is in the file text. */
struct spot
{
    int section;            /* the section was found */
    int key;                /* the key was found in it */
    const char *start;      /* key found: start of its line; else: end of the section */
    const char *end;        /* key found: past its line */
    const char *val, *vend; /* key found: its value */
};

/* The whole file, NUL-terminated; empty when the file is missing. */
static char *load(const char *path, long *len)
{
    FILE *f = fopen(path, "rb");
    char *text;
    *len = 0;
    if (!f)
        return calloc(1, 1);
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    rewind(f);
    text = malloc(*len + 1);
    *len = fread(text, 1, *len, f);
    text[*len] = 0;
    fclose(f);
    return text;
}

static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s))
        (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1]))
        (*e)--;
}

/* The text [s, e) is name, ignoring case. */
static int same(const char *s, const char *e, const char *name)
{
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

static void find(const char *text, const char *section, const char *key, struct spot *p)
{
    const char *line, *next, *s, *e, *c;
    int in = 0;

    memset(p, 0, sizeof *p);
    for (line = text; *line; line = next)
    {
        e = strchr(line, '\n');
        next = e ? e + 1 : line + strlen(line);
        s = line;
        if (!e)
            e = next;
        trim(&s, &e);
        if (s < e && *s == '[')
        {
            if (in)
                return;
            c = memchr(s, ']', e - s);
            s++;
            if (c)
                e = c;
            trim(&s, &e);
            in = same(s, e, section);
            if (in)
            {
                p->section = 1;
                p->start = next;
            }
        }
        else if (in && s < e)
        {
            p->start = next;
            c = memchr(s, '=', e - s);
            if (c)
            {
                p->val = c + 1;
                p->vend = e;
                trim(&s, &c);
                if (same(s, c, key))
                {
                    p->key = 1;
                    p->start = line;
                    p->end = next;
                    trim(&p->val, &p->vend);
                    return;
                }
            }
        }
    }
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *path)
{
    long len;
    char *text = load(path, &len);
    const char *v = def, *ve = def + strlen(def);
    struct spot p;
    int n;

    find(text, section, key, &p);
    if (p.key)
    {
        v = p.val;
        ve = p.vend;
    }
    n = ve - v;
    if (n > size - 1)
        n = size - 1;
    memcpy(buf, v, n);
    buf[n] = 0;
    free(text);
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *path)
{
    long len;
    char *text = load(path, &len);
    struct spot p;
    FILE *f;

    find(text, section, key, &p);
    f = fopen(path, "wb");
    if (!f)
    {
        free(text);
        return 0;
    }
    if (!p.section)
    {
        fputs(text, f);
        if (len > 0 && text[len - 1] != '\n')
            fputc('\n', f);
        fprintf(f, "[%s]\n%s=%s\n", section, key, val);
    }
    else
    {
        fwrite(text, 1, p.start - text, f);
        if (p.start[-1] != '\n')
            fputc('\n', f);
        fprintf(f, "%s=%s\n", key, val);
        fputs(p.key ? p.end : p.start, f);
    }
    free(text);
    return fclose(f) == 0;
}
