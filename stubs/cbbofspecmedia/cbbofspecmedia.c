/*
 * Stand-in for cbbofspecmedia, the native media-spec library that 024_BrireriaBaseOverspec/CbbWrapper calls.
 * Media info comes from the file itself (ffprobe, where installed); the ruling answers from the limits it is
 * given at init ({"targetSpecInfo":[{"platform","maxWidth","maxHeight","maxFPS","maxByteRate","maxWindowCount"}]},
 * the media-metadata setting); transcoding runs ffmpeg; a cancel stops it. Each call answers through its
 * callback before it returns.
 * Built on Linux by 024's Base.Overspec.csproj (gcc) into cbbofspecmedia.dll.so, the first name that .NET
 * probes for DllImport("cbbofspecmedia.dll"); on Windows: gcc -shared -o cbbofspecmedia.dll cbbofspecmedia.c
 */
#include <ctype.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#define popen _popen
#define pclose _pclose
#define QUOTE "\""
#else
#define EXPORT __attribute__((visibility("default")))
#define QUOTE "'"
#endif

typedef void (*cbb_callback)(int code, const char *message);

enum { CANCELLED = 772 };

/* ---- a small JSON reader: values keep the span of text they were read from ---- */
typedef struct json {
    char type; /* '{' '[' '"' or 'v' for numbers and literals */
    const char *text;
    int len;
    struct json **items; /* members (objects: key at 2*i, value at 2*i+1) */
    int count;
} json;

static void skip(const char **p) { while (isspace((unsigned char)**p)) (*p)++; }

static json *parse(const char **p)
{
    json *v = calloc(1, sizeof(json));
    skip(p);
    v->text = *p;
    v->type = (**p == '{' || **p == '[' || **p == '"') ? **p : 'v';
    if (v->type == '"') {
        for ((*p)++; **p && **p != '"'; (*p)++)
            if (**p == '\\' && (*p)[1]) (*p)++;
        if (**p) (*p)++;
    } else if (v->type == 'v') {
        while (**p && !strchr(",]} \t\r\n", **p)) (*p)++;
    } else {
        char close = v->type == '{' ? '}' : ']';
        (*p)++;
        skip(p);
        while (**p && **p != close) {
            int pairs = v->type == '{' ? 2 : 1;
            v->items = realloc(v->items, sizeof(json *) * (v->count + pairs));
            v->items[v->count++] = parse(p);
            if (pairs == 2) {
                skip(p);
                if (**p == ':') (*p)++;
                v->items[v->count++] = parse(p);
            }
            skip(p);
            if (**p == ',') (*p)++;
            skip(p);
        }
        if (**p) (*p)++;
    }
    v->len = (int)(*p - v->text);
    return v;
}

static void release(json *v)
{
    for (int i = 0; v && i < v->count; i++) release(v->items[i]);
    if (v) free(v->items);
    free(v);
}

static json *get(const json *obj, const char *key)
{
    size_t n = strlen(key);
    for (int i = 0; obj && obj->type == '{' && i + 1 < obj->count; i += 2)
        if (obj->items[i]->len == (int)n + 2 && strncmp(obj->items[i]->text + 1, key, n) == 0)
            return obj->items[i + 1];
    return NULL;
}

/* Number held in a JSON string or number; 0 when absent. */
static double num(const json *obj, const char *key)
{
    const json *v = get(obj, key);
    if (v == NULL) return 0;
    return atof(v->type == '"' ? v->text + 1 : v->text);
}

/* ---- a growing output buffer ---- */
typedef struct { char *s; size_t len, cap; } out;

static void put(out *o, const char *fmt, ...)
{
    va_list ap;
    for (;;) {
        va_start(ap, fmt);
        int n = vsnprintf(o->s ? o->s + o->len : NULL, o->s ? o->cap - o->len : 0, fmt, ap);
        va_end(ap);
        if (o->s && o->len + n < o->cap) { o->len += n; return; }
        o->cap = (o->cap + n + 1) * 2;
        o->s = realloc(o->s, o->cap);
    }
}

/* The C# side hands over paths and JSON as byte arrays without a terminating NUL: a JSON text ends where
 * its outermost value ends, a path at the first control byte (and, if that names no file, at its longest
 * prefix that does). */
static char *json_arg(const char *bytes)
{
    const char *p = bytes;
    json *v = parse(&p);
    char *s = malloc(v->len + 1);
    memcpy(s, v->text, v->len);
    s[v->len] = 0;
    release(v);
    return s;
}

static char *path_arg(const char *bytes)
{
    size_t n = 0;
    while ((unsigned char)bytes[n] >= 0x20) n++;
    char *s = malloc(n + 1);
    memcpy(s, bytes, n);
    s[n] = 0;
    FILE *f;
    while (n > 0 && (f = fopen(s, "rb")) == NULL) s[--n] = 0;
    if (n > 0) fclose(f);
    return s;
}

static char *json_string(const char *text, int len) /* a JSON string's content, with \\ and \" unescaped */
{
    char *s = malloc(len + 1), *d = s;
    for (int i = 1; i < len - 1; i++) {
        if (text[i] == '\\' && i + 1 < len - 1) i++;
        *d++ = text[i];
    }
    *d = 0;
    return s;
}

static char *limits; /* the metadata given at init */

EXPORT int nInitCBBCtrl(const char *srcMetadata, const char *cbbRootDir)
{
    (void)cbbRootDir;
    free(limits);
    limits = strdup(srcMetadata ? srcMetadata : "");
    return 0;
}

EXPORT int nGetSpecMediaInfoParseExp(const char *filePath, cbb_callback callback)
{
    char *path = path_arg(filePath), cmd[4096], line[512];
    char width[32] = "", height[32] = "", fps[32] = "", rate[32] = "", codec[64] = "";
    snprintf(cmd, sizeof cmd, "ffprobe -v error -select_streams v:0 -show_entries stream=width,height,avg_frame_rate,codec_name "
             "-show_entries format=bit_rate -of default=noprint_wrappers=1 " QUOTE "%s" QUOTE, path);
    FILE *probe = popen(cmd, "r");
    while (probe && fgets(line, sizeof line, probe)) {
        line[strcspn(line, "\r\n")] = 0;
        char *eq = strchr(line, '=');
        if (eq == NULL || strcmp(eq + 1, "N/A") == 0) continue;
        *eq++ = 0;
        if (!strcmp(line, "width")) snprintf(width, sizeof width, "%s", eq);
        else if (!strcmp(line, "height")) snprintf(height, sizeof height, "%s", eq);
        else if (!strcmp(line, "codec_name")) snprintf(codec, sizeof codec, "%s", eq);
        else if (!strcmp(line, "bit_rate")) snprintf(rate, sizeof rate, "%s", eq);
        else if (!strcmp(line, "avg_frame_rate")) {
            double a = atof(eq), b = strchr(eq, '/') ? atof(strchr(eq, '/') + 1) : 1;
            snprintf(fps, sizeof fps, "%g", b > 0 ? a / b : a);
        }
    }
    int failed = probe == NULL || pclose(probe) != 0 || !*width;
    const char *dot = strrchr(path, '.');
    out o = {0};
    if (failed)
        put(&o, "no video stream found in %s (is ffprobe installed?)", path);
    else
        put(&o, "{\"mediaInfo\":{\"width\":\"%s\",\"height\":\"%s\",\"FPS\":\"%s\",\"byteRate\":\"%s\",\"codec\":\"%s\",\"postfix\":\"%s\"}}",
            width, height, fps, rate, codec, dot ? dot + 1 : "");
    callback(failed ? 1 : 0, o.s);
    free(o.s);
    free(path);
    return failed ? 1 : 0;
}

/* The limits of the program's platform, else the first ones given. */
static const json *limits_for(const json *spec, const json *program)
{
    const json *list = get(spec, "targetSpecInfo"), *platform = get(program, "platform");
    for (int i = 0; list && platform && i < list->count; i++) {
        const json *p = get(list->items[i], "platform");
        if (p && p->len == platform->len && strncmp(p->text, platform->text, p->len) == 0) return list->items[i];
    }
    return list && list->count > 0 ? list->items[0] : NULL;
}

/* Copies a media entry, brought within the limits, with the codes of the limits it passed (1 width,
 * 2 height, 3 frame rate, 4 bit rate); returns how many it passed. */
static int rule_media(out *o, const json *media, const json *limit)
{
    static const char *keys[] = {"width", "height", "FPS", "byteRate"};
    static const char *max[] = {"maxWidth", "maxHeight", "maxFPS", "maxByteRate"};
    int codes[4], n = 0;
    put(o, "{");
    for (int i = 0; i + 1 < media->count; i += 2) {
        const json *k = media->items[i], *v = media->items[i + 1];
        int limited = -1;
        for (int j = 0; j < 4; j++)
            if (k->len == (int)strlen(keys[j]) + 2 && strncmp(k->text + 1, keys[j], k->len - 2) == 0 && num(limit, max[j]) > 0
                && num(media, keys[j]) > num(limit, max[j]))
                limited = j;
        if (k->len == (int)strlen("overSpecErrorCode") + 2 && strncmp(k->text + 1, "overSpecErrorCode", k->len - 2) == 0) continue;
        if (limited >= 0) {
            codes[n++] = limited + 1;
            put(o, "%.*s:\"%g\",", k->len, k->text, num(limit, max[limited]));
        } else {
            put(o, "%.*s:%.*s,", k->len, k->text, v->len, v->text);
        }
    }
    put(o, "\"overSpecErrorCode\":[");
    for (int i = 0; i < n; i++) put(o, "%s%d", i ? "," : "", codes[i]);
    put(o, "]}");
    return n;
}

EXPORT int nOverSpecProgramRulingExp(const char *programInfo, cbb_callback callback)
{
    char *text = json_arg(programInfo);
    const char *p = text, *q = limits ? limits : "";
    json *program = parse(&p), *spec = parse(&q);
    const json *limit = limits_for(spec, program), *pages = get(program, "pageItems");
    int over = 0;
    out o = {0};
    put(&o, "{");
    for (int i = 0; i + 1 < program->count; i += 2) {
        const json *k = program->items[i];
        if (strncmp(k->text, "\"pageItems\"", k->len) && strncmp(k->text, "\"overSpec\"", k->len))
            put(&o, "%.*s:%.*s,", k->len, k->text, program->items[i + 1]->len, program->items[i + 1]->text);
    }
    put(&o, "\"pageItems\":[");
    for (int i = 0; pages && pages->type == '[' && i < pages->count; i++) {
        const json *page = get(pages->items[i], "pageInfo"), *windows = get(page, "windowInfo");
        int count = windows && windows->type == '[' ? windows->count : 0, maxCount = (int)num(limit, "maxWindowCount");
        put(&o, "%s{\"pageInfo\":{\"pageId\":%d,\"pageName\":%.*s,\"overSpecThroughput\":{\"maxWindowCount\":%d,\"actualWindowCount\":%d},\"windowInfo\":[",
            i ? "," : "", (int)num(page, "pageId"), get(page, "pageName") ? get(page, "pageName")->len : 4,
            get(page, "pageName") ? get(page, "pageName")->text : "null", maxCount > 0 ? maxCount : count, count);
        for (int w = 0; w < count; w++) {
            const json *window = windows->items[w], *medias = get(window, "mediaInfos");
            const json *list = medias && medias->type == '[' ? medias : NULL;
            put(&o, "%s{\"windowId\":%d,\"windowPriority\":%d,\"mediaInfos\":%.*s,\"overSpecInfo\":[", w ? "," : "",
                (int)num(window, "windowId"), (int)num(window, "windowPriority"), list ? list->len : 2, list ? list->text : "[]");
            int listed = 0;
            for (int m = 0; list && m < list->count; m++) {
                out one = {0};
                if (rule_media(&one, list->items[m], limit) > 0) {
                    put(&o, "%s%s", listed++ ? "," : "", one.s);
                    over = 1;
                }
                free(one.s);
            }
            put(&o, "]}");
        }
        put(&o, "]}}");
    }
    put(&o, "],\"overSpec\":%s}", over ? "true" : "false");
    callback(0, o.s);
    free(o.s);
    release(program);
    release(spec);
    free(text);
    return 0;
}

static volatile int cancel_requested;

EXPORT int nSpecMediaTranscodingExp(const char *transcodeInfo, cbb_callback callback)
{
    char *text = json_arg(transcodeInfo), cmd[8192], line[512], filter[128] = "", rate[64] = "", fps[64] = "";
    const char *p = text;
    json *info = parse(&p);
    const json *in = get(info, "inputFilePath"), *outPath = get(info, "outputFilePath"), *media = get(info, "mediaInfo");
    const json *postfix = get(media, "postfix");
    char *input = in ? json_string(in->text, in->len) : strdup(""), *output = outPath ? json_string(outPath->text, outPath->len) : strdup("");
    char *format = postfix ? json_string(postfix->text, postfix->len) : strdup("mp4");
    double duration = 0, width = num(media, "width"), height = num(media, "height");
    if (width > 0 && height > 0) snprintf(filter, sizeof filter, "-vf scale=%d:%d ", (int)width, (int)height);
    if (num(media, "byteRate") > 0) snprintf(rate, sizeof rate, "-b:v %.0f ", num(media, "byteRate"));
    if (num(media, "FPS") > 0) snprintf(fps, sizeof fps, "-r %g ", num(media, "FPS"));
    snprintf(cmd, sizeof cmd, "ffprobe -v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 " QUOTE "%s" QUOTE, input);
    FILE *pipe = popen(cmd, "r");
    if (pipe && fgets(line, sizeof line, pipe)) duration = atof(line);
    if (pipe) pclose(pipe);
    snprintf(cmd, sizeof cmd, "ffmpeg -nostdin -v error -y -i " QUOTE "%s" QUOTE " %s%s%s-f %s -progress pipe:1 " QUOTE "%s" QUOTE,
             input, filter, rate, fps, strcmp(format, "mkv") == 0 ? "matroska" : format, output);
    cancel_requested = 0;
    pipe = popen(cmd, "r");
    int last = -1;
    while (pipe && !cancel_requested && fgets(line, sizeof line, pipe)) {
        if (strncmp(line, "out_time_us=", 12) == 0 && duration > 0) {
            int percent = (int)(atof(line + 12) / 1e6 / duration * 100);
            if (percent > last && percent < 100) {
                char msg[16];
                snprintf(msg, sizeof msg, "%d", last = percent);
                callback(0, msg);
            }
        }
    }
    int failed = pipe == NULL || pclose(pipe) != 0;
    if (cancel_requested) {
        remove(output);
        callback(CANCELLED, "transcoding cancelled");
    } else {
        callback(failed ? 1 : 0, failed ? "ffmpeg failed (is it installed?)" : "100");
    }
    free(input);
    free(output);
    free(format);
    release(info);
    free(text);
    return cancel_requested ? CANCELLED : failed;
}

EXPORT int nCancelMediaTranscodingExp(const char *cancelMediaTranscodingInfo, cbb_callback callback)
{
    (void)cancelMediaTranscodingInfo;
    cancel_requested = 1;
    callback(0, "{}");
    return 0;
}
