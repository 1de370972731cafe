/*
 * Stand-in for apppreviewcore, the native preview renderer of the program editor's canvas.
 * It draws nothing: it exports one small function per entry point that 020_BrireriaUIProgram/src/qt
 * declares, with the declared signatures. Create functions return a new handle (a pointer to a
 * NUL-terminated random GUID text, as the C# side reads it as an ANSI string and parses it as a
 * Guid, and takes a container's Uuid from it, so it differs from run to run);
 * names set on a widget are kept for the getter; callbacks are kept; an image grab writes a blank
 * PNG at the path it is given and reports the path to the page screenshot callback.
 * Built on Linux by 020's UI.Program.csproj (gcc) into apppreviewcore.dll.so, the first name that
 * .NET probes for DllImport("apppreviewcore.dll"); on Windows: gcc -shared -o apppreviewcore.dll apppreviewcore.c
 */
#include <stdatomic.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

typedef void (*callback_t)(void *);

typedef struct handle {
    char id[40]; /* first member: the handle is read as a C string */
    int type;
    int live;
    const struct handle *container;
    char *name;
} handle;

#define MAX_HANDLES 65536
static handle *handles[MAX_HANDLES];
static int handle_count;
static atomic_flag lock = ATOMIC_FLAG_INIT;
static char *running_path;
static unsigned long long guid_state; /* seeded from the clock at the first handle */

static void acquire(void) { while (atomic_flag_test_and_set(&lock)) { } }
static void release(void) { atomic_flag_clear(&lock); }

/* splitmix64: each call gives the next of a sequence that never repeats within 2^64 calls */
static unsigned long long next_random(void)
{
    unsigned long long z = (guid_state += 0x9e3779b97f4a7c15ULL);
    z = (z ^ (z >> 30)) * 0xbf58476d1ce4e5b9ULL;
    z = (z ^ (z >> 27)) * 0x94d049bb133111ebULL;
    return z ^ (z >> 31);
}

static handle *new_handle(int type, const handle *container)
{
    handle *h = calloc(1, sizeof(handle));
    acquire();
    int n = handle_count < MAX_HANDLES ? handle_count++ : MAX_HANDLES - 1;
    if (guid_state == 0) {
        struct timespec now;
        timespec_get(&now, TIME_UTC);
        guid_state = (unsigned long long)now.tv_sec * 1000000000ULL + (unsigned long long)now.tv_nsec;
    }
    unsigned long long a = next_random(), b = next_random();
    snprintf(h->id, sizeof h->id, "%08x-%04x-4%03x-%04x-%012llx", (unsigned)(a >> 32), (unsigned)(a >> 16) & 0xffffu,
             (unsigned)a & 0xfffu, 0x8000u | ((unsigned)(b >> 48) & 0x3fffu), b & 0xffffffffffffULL);
    h->type = type;
    h->live = 1;
    h->container = container;
    handles[n] = h;
    release();
    return h;
}

/* A handle is given back either as the pointer it was returned as or as a copy of its text. */
static handle *find(const void *id)
{
    handle *found = NULL;
    if (id == NULL)
        return NULL;
    acquire();
    for (int i = 0; i < handle_count && found == NULL; i++)
        if (handles[i]->live && ((const void *)handles[i] == id || strcmp(handles[i]->id, (const char *)id) == 0))
            found = handles[i];
    release();
    return found;
}

static int write_blank_png(const char *path)
{
    static const unsigned char png[] = {
        0x89, 0x50, 0x4e, 0x47, 0x0d, 0x0a, 0x1a, 0x0a, 0x00, 0x00, 0x00, 0x0d, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00,
        0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1f, 0x15, 0xc4, 0x89, 0x00, 0x00, 0x00,
        0x0b, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9c, 0x63, 0x60, 0x00, 0x02, 0x00, 0x00, 0x05, 0x00, 0x01, 0x7a, 0x5e,
        0xab, 0x3f, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4e, 0x44, 0xae, 0x42, 0x60, 0x82};
    FILE *f = path ? fopen(path, "wb") : NULL;
    if (f == NULL)
        return 1;
    size_t written = fwrite(png, 1, sizeof png, f);
    fclose(f);
    return written == sizeof png ? 0 : 1;
}

/* One function per export; the macros only spell out the signature each group shares. */
#define CALLBACK(fn) static callback_t fn##_cb; EXPORT void fn(callback_t cb) { fn##_cb = cb; }
#define CREATE(fn) EXPORT void *fn(void) { return new_handle(0, NULL); }
#define SET_NAME(fn) EXPORT int fn(const void *id, const void *name) \
    { handle *h = find(id); if (h == NULL) return -1; free(h->name); h->name = name ? strdup(name) : NULL; return 0; }
#define SET_P(fn) EXPORT int fn(const void *id, const void *v) { (void)v; return find(id) ? 0 : -1; }
#define SET_I(fn) EXPORT int fn(const void *id, int v) { (void)v; return find(id) ? 0 : -1; }
#define SET_F(fn) EXPORT int fn(const void *id, float v) { (void)v; return find(id) ? 0 : -1; }
#define SET_I_PTR(fn) EXPORT void *fn(const void *id, int v) { (void)id; (void)v; return NULL; }
#define SET_I_TRUE(fn) EXPORT int fn(const void *id, int v) { (void)v; return find(id) != NULL; }
#define SET_F_TRUE(fn) EXPORT int fn(const void *id, float v) { (void)v; return find(id) != NULL; }
#define ON(fn) EXPORT int fn(const void *id) { return find(id) ? 0 : -1; }
#define ON_TRUE(fn) EXPORT int fn(const void *id) { return find(id) != NULL; }

EXPORT int initPreview(const void *parent, const void *hwnd) { (void)parent; return hwnd != NULL; }
EXPORT void *createWindow(void) { return new_handle(-1, NULL); }
EXPORT void *setRunningPath(const void *path)
{
    free(running_path);
    running_path = path ? strdup(path) : NULL;
    return running_path;
}
EXPORT int exec(void) { return 0; }
EXPORT int quit(void) { return 0; }
EXPORT int setContainerMaxWidget(int counts) { return counts > 0 ? 0 : -1; }
EXPORT void *createWidgetContainer(const void *defaultContent) { (void)defaultContent; return new_handle(-2, NULL); }
EXPORT int destroyWidgetContainer(const void *containerId)
{
    handle *h = find(containerId);
    if (h == NULL)
        return -1;
    h->live = 0;
    return 0;
}
EXPORT void *createWidget(int type, const void *containerId, const void *defaultContent)
{
    (void)defaultContent;
    return new_handle(type, find(containerId));
}
EXPORT void *NStreamMedia_createWidget(int type, const void *name)
{
    handle *h = new_handle(type, NULL);
    h->name = name ? strdup(name) : NULL;
    return h;
}
EXPORT void *NTable_getName(const void *id)
{
    handle *h = find(id);
    return h == NULL ? NULL : h->name ? h->name : h->id;
}
EXPORT int addWidget(const void *containerId, const void *widgetId)
{
    handle *c = find(containerId), *w = find(widgetId);
    if (c == NULL || w == NULL)
        return -1;
    w->container = c;
    return 0;
}
EXPORT int deleteWidget(const void *widgetId)
{
    handle *w = find(widgetId);
    if (w == NULL)
        return -1;
    w->live = 0;
    return 0;
}
EXPORT int deleteWidgetFromContainer(const void *containerId, const void *widgetId)
{
    handle *c = find(containerId), *w = find(widgetId);
    if (c == NULL || w == NULL || w->container != c)
        return -1;
    w->live = 0;
    return 0;
}
EXPORT int widgetInsertFromContainer(const void *containerId, const void *widgetId, int index)
{
    handle *c = find(containerId), *w = find(widgetId);
    if (c == NULL || w == NULL || index < 0)
        return -1;
    w->container = c;
    return 0;
}
EXPORT int setWidgetBorderType(const void *containerId, int type, const void *borderPath)
{
    (void)type;
    (void)borderPath;
    return find(containerId) ? 0 : -1;
}
EXPORT int grabWidgetImage(const void *id, const void *path, int autoUpdate)
{
    (void)autoUpdate;
    return find(id) ? write_blank_png(path) : -1;
}

CREATE(NAnalogClock_createWidget)
SET_P(NAnalogClock_setBackgroundColor)
SET_P(NAnalogClock_setBackgroundImage)
SET_P(NAnalogClock_setClockHandImage)
SET_P(NAnalogClock_setContent)
SET_P(NAnalogClock_setDateFontStyle)
SET_I(NAnalogClock_setDateVisible)
SET_P(NAnalogClock_setFontStyle)
SET_P(NAnalogClock_setHourMarkerColor)
SET_P(NAnalogClock_setHourMarkerStyle)
SET_P(NAnalogClock_setMinMarkerColor)
SET_P(NAnalogClock_setMinMarkerStyle)
SET_NAME(NAnalogClock_setName)
SET_P(NAnalogClock_setSecMarkerColor)
SET_I(NAnalogClock_setSecondsEnable)
SET_P(NAnalogClock_setTimeZone)
CREATE(NColorfulText_createWidget)
SET_P(NColorfulText_setBackgroundColor)
SET_I(NColorfulText_setColorfulType)
SET_P(NColorfulText_setColors)
SET_I(NColorfulText_setDisplayType)
SET_P(NColorfulText_setFontFamily)
SET_I(NColorfulText_setFontSize)
SET_I(NColorfulText_setHorizontalAlignment)
SET_I(NColorfulText_setLetterSpacing)
SET_I(NColorfulText_setLineSpacing)
SET_I(NColorfulText_setScrollDirection)
SET_I(NColorfulText_setScrollHeadTailSpacing)
SET_I(NColorfulText_setScrollSpeed)
SET_I(NColorfulText_setScrollType)
SET_P(NColorfulText_setStrokeColor)
SET_I(NColorfulText_setStrokeWidth)
SET_P(NColorfulText_setTextColor)
SET_P(NColorfulText_setTexturePath)
SET_P(NColorfulText_setText)
SET_I(NColorfulText_setVerticalAlignment)
SET_I(NColorfulText_setYOffset)
SET_P(NCountDown_setBackgroundColor)
SET_I(NCountDown_setBold)
SET_P(NCountDown_setFontColor)
SET_I(NCountDown_setFontSize)
SET_I(NCountDown_setMaxTwoNumber)
SET_I(NCountDown_setStartNumber)
SET_I(NCountDown_setTwinkBlackTime)
SET_I(NCountDown_setTwinkEnable)
SET_I(NCountDown_setTwinkLightTime)
SET_I(NCountDown_setTwinkStartNumber)
CREATE(NDigitalClock_createWidget)
SET_P(NDigitalClock_setBackgroundColor)
SET_P(NDigitalClock_setDataTimeRegular)
SET_P(NDigitalClock_setFontStyle)
SET_P(NDigitalClock_setGMT)
SET_P(NDigitalClock_setSuffixTemplates)
SET_P(NDigitalClock_setWeekTemplates)
SET_P(NDigitalClock_setZone)
CREATE(NHdmi_createWidget)
SET_NAME(NHdmi_setName)
SET_P(NHdmi_setPic)
CREATE(NHtml_createWidget)
SET_NAME(NHtml_setName)
SET_P(NHtml_setPic)
CREATE(NImageGroup_createWidget)
SET_I(NImageGroup_setDisplayType)
SET_I(NImageGroup_setEffectDuration)
SET_I(NImageGroup_setEffectType)
SET_P(NImageGroup_setHeaderPath)
SET_I(NImageGroup_setLoadingShow)
SET_I(NImageGroup_setPageDuration)
SET_P(NImageGroup_setPictureList)
SET_I(NImageGroup_setScrollSpeed)
SET_I(NImage_setEffectDuration)
SET_I(NImage_setEffectType)
SET_I(NImage_setKeepOriginalScale)
SET_I(NImage_setScrollDirection)
SET_I(NImage_setScrollSpeed)
SET_P(NImage_setSource)
CREATE(NRtMedia_createWidget)
SET_I(NRtMedia_setAlignStyles)
SET_I(NRtMedia_setBold)
SET_I(NRtMedia_setDisplayStyle)
SET_P(NRtMedia_setFontFamily)
SET_I(NRtMedia_setItalic)
SET_I(NRtMedia_setLabelPixelSize)
SET_I(NRtMedia_setPageSwitchAnimationTime)
SET_I(NRtMedia_setPageSwitchAnimation)
SET_I(NRtMedia_setPageSwitchTime)
SET_I(NRtMedia_setPlayTime)
SET_P(NRtMedia_setRegularContents)
SET_P(NRtMedia_setRegular)
SET_I(NRtMedia_setScrollSpeed)
SET_I(NRtMedia_setScrollType)
SET_I(NRtMedia_setTemperatureCompensation)
SET_I(NRtMedia_setTemperatureUnit)
SET_P(NRtMedia_setTextColor)
SET_I(NRtMedia_setUnderLine)
SET_I(NRtMedia_setUnitPixelSize)
SET_I(NRtMedia_setUpdateDuration)
SET_I(NRtMedia_setValuePixelSize)
SET_NAME(NStreamMedia_setName)
SET_P(NStreamMedia_setPic)
CREATE(NTable_createWidget)
SET_P(NTable_setSource)
SET_P(NText_setBackgroundColor)
SET_I(NText_setDisplayType)
SET_I(NText_setPageSwitchAnimationTime)
SET_I(NText_setPageSwitchAnimationType)
SET_I(NText_setPageSwitchTime)
SET_I(NText_setScrollDirection)
SET_I(NText_setScrollIsEndToEnd)
SET_I(NText_setScrollSpeedByPixel)
SET_I(NText_setScrollSpeed)
SET_P(NText_setSource)
SET_I(NText_setTextJagged)
SET_I(NText_setVerticalOffset)
SET_P(NTimer_setBackground)
SET_P(NTimer_setContent)
SET_P(NTimer_setDateTimeStyle)
SET_P(NTimer_setDisplayStyle)
SET_P(NTimer_setFontStyle)
CREATE(NWeather_createWidget)
SET_P(NWeather_setCity)
SET_P(NWeather_setCustomContent)
SET_P(NWeather_setDisplayStyle)
SET_P(NWeather_setDisplay)
SET_P(NWeather_setFontStyle)
SET_P(NWeather_setLanguage)
SET_NAME(NWeather_setName)
SET_I(NWeather_setSharpened)
SET_P(NWeather_setTmpSymbol)
SET_P(NWeather_setTmpUnit)
SET_I(NWeather_setUpdateDuration)
SET_P(addSystemFont)
ON_TRUE(attachWindow)
ON(destroyWindow)
ON(detachWindow)
SET_I(pausePreviewForce)
ON(pausePreview)
ON(resumePreview)
SET_I_PTR(selectWidgetBorder)
SET_F(setCanvasHeight)
SET_F(setCanvasWidth)
CALLBACK(setCurrentWidgetCallback)
ON(setDeleteButtonInvisible)
CALLBACK(setDrapInfoChangedCallback)
CALLBACK(setDropCallback)
SET_I(setEmptyContainerPixelSize)
SET_P(setEmptyContainerText)
CALLBACK(setFpsCallback)
ON(setLogPath)
CALLBACK(setMouseWheelCallback)
CALLBACK(setOnKeyChanged)
CALLBACK(setOnRectChanged)
CALLBACK(setOnWidgetDoubleClicked)
CALLBACK(setOnWidgetSelected)
SET_I(setWidgetBackMusicDuration)
SET_P(setWidgetBackMusic)
SET_P(setWidgetBorderBackColor)
SET_I(setWidgetBorderDirection)
SET_P(setWidgetBorderGraColor)
SET_I(setWidgetBorderScrollSpeed)
SET_I(setWidgetBorderWidth)
SET_I(setWidgetContainerEnable)
SET_I(setWidgetContainerVisible)
SET_I(setWidgetContainerZIndex)
SET_I(setWidgetDragEnable)
CALLBACK(setWidgetFullCallback)
SET_F(setWidgetHeight)
SET_I_PTR(setWidgetInterval)
SET_I(setWidgetVisible)
SET_F(setWidgetWidth)
SET_F(setWidgetX)
SET_F(setWidgetY)
SET_I(setWidgetZ)
SET_P(setWindowBackColor)
SET_F_TRUE(setWindowHeight)
SET_I(setWindowMaxWidgetCount)
SET_I_TRUE(setWindowScale)
SET_F_TRUE(setWindowWidth)
SET_F_TRUE(setWindowX)
SET_F_TRUE(setWindowY)
SET_I(showLogo)
ON(startPreviewFromContainer)
SET_P(switchContainerIndex)
ON(updateErrorString)
SET_P(widgetDownFromContainer)
SET_P(widgetUpFromContainer)

CALLBACK(setPageScreenShotCallback)
EXPORT int grabWindowImage(const void *id, const void *path)
{
    int result = find(id) ? write_blank_png(path) : -1;
    if (result == 0 && setPageScreenShotCallback_cb != NULL)
        setPageScreenShotCallback_cb((void *)path);
    return result;
}
