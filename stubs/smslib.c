/*
 * Stand-in for smslib.dll, the phone's native SMS library, which is not here. It holds only the
 * functions that InTextMan calls. KillWindow closes an X window by its title; the message store
 * is read from the UTF-8 text file that SMSLIB_STORE names, one message a line, tab-separated:
 * folder id, sender name, sender e-mail, text, delivery time (FILETIME), and recipients as
 * type:address:email joined by ';'. Strings cross as UTF-16; a bool result is a 4-byte int.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef struct { uint32_t dwLowDateTime, dwHighDateTime; } FILETIME;
typedef struct { int type; char *address, *email; } RECIPIENT;
typedef struct {
    int folder; char *line, *name, *email, *text; unsigned long long time;
    int numRecipients; RECIPIENT *recipients;
} MESSAGE;
typedef struct { int count; MESSAGE *messages; } SESSION;
typedef struct { int count; MESSAGE **messages; } ENUMMSGS;

static char *Utf16ToUtf8(const uint16_t *s)
{
    size_t n = 0, i = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* Copies a UTF-8 text to the caller's UTF-16 buffer of *size characters; when it doesn't fit,
 * *size is set to the size needed and the result is false. */
static int CopyOut(const char *s, uint16_t *buffer, int *size)
{
    const unsigned char *u = (const unsigned char *)s;
    uint16_t tmp[strlen((const char *)u) * 2 + 1];
    int n = 0;
    while (*u) {
        uint32_t c = *u++;
        if (c >= 0xF0) { c = (c & 0x07) << 18 | (u[0] & 0x3F) << 12 | (u[1] & 0x3F) << 6 | (u[2] & 0x3F); u += 3; }
        else if (c >= 0xE0) { c = (c & 0x0F) << 12 | (u[0] & 0x3F) << 6 | (u[1] & 0x3F); u += 2; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6 | (u[0] & 0x3F); u += 1; }
        if (c >= 0x10000) { tmp[n++] = 0xD800 + ((c - 0x10000) >> 10); c = 0xDC00 + ((c - 0x10000) & 0x3FF); }
        tmp[n++] = c;
    }
    tmp[n++] = 0;
    if (n > *size) { *size = n; return 0; }
    memcpy(buffer, tmp, n * sizeof(uint16_t));
    return 1;
}

static int TitleIs(Display *display, Window window, const char *title)
{
    Atom utf8 = XInternAtom(display, "UTF8_STRING", False), type;
    int format, match = 0;
    unsigned long count, after;
    unsigned char *name = NULL;
    char *plain = NULL;
    if (XGetWindowProperty(display, window, XInternAtom(display, "_NET_WM_NAME", False), 0, 1024,
                           False, utf8, &type, &format, &count, &after, &name) == Success && name) {
        match = strcmp((char *)name, title) == 0;
        XFree(name);
    } else if (XFetchName(display, window, &plain) && plain) {
        match = strcmp(plain, title) == 0;
        XFree(plain);
    }
    return match;
}

static int ClassIs(Display *display, Window window, const char *className)
{
    XClassHint hint = { NULL, NULL };
    int match = 0;
    if (XGetClassHint(display, window, &hint)) {
        match = strcmp(hint.res_class, className) == 0 || strcmp(hint.res_name, className) == 0;
        XFree(hint.res_name);
        XFree(hint.res_class);
    }
    return match;
}

static Window FindWindow(Display *display, Window parent, const char *className, const char *title)
{
    Window root, up, *children = NULL, found = 0;
    unsigned int count, i;
    if (!XQueryTree(display, parent, &root, &up, &children, &count)) return 0;
    for (i = 0; i < count && !found; i++) {
        if (TitleIs(display, children[i], title) && (!className || ClassIs(display, children[i], className)))
            found = children[i];
        else
            found = FindWindow(display, children[i], className, title);
    }
    if (children) XFree(children);
    return found;
}

int KillWindow(const uint16_t *className, const uint16_t *windowName)
{
    Display *display = XOpenDisplay(NULL);
    if (!display) return 0;
    char *title = Utf16ToUtf8(windowName), *klass = className ? Utf16ToUtf8(className) : NULL;
    Window window = FindWindow(display, DefaultRootWindow(display), klass, title);
    if (window) {
        XEvent event;
        memset(&event, 0, sizeof(event));
        event.xclient.type = ClientMessage;
        event.xclient.window = window;
        event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
        event.xclient.format = 32;
        event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
        event.xclient.data.l[1] = CurrentTime;
        XSendEvent(display, window, False, NoEventMask, &event);
        XFlush(display);
    }
    free(title);
    free(klass);
    XCloseDisplay(display);
    return window != 0;
}

static char *Field(char **line, const char *separator)
{
    char *field = strsep(line, separator);
    return field ? field : "";
}

/* Reads the store again at each session; an unset or missing file gives an empty store. */
SESSION *OpenSession(void)
{
    SESSION *session = calloc(1, sizeof(SESSION));
    const char *path = getenv("SMSLIB_STORE");
    FILE *file = path ? fopen(path, "r") : NULL;
    char *line = NULL;
    size_t length = 0;
    while (file && getline(&line, &length, file) > 0) {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line) continue;
        session->messages = realloc(session->messages, (session->count + 1) * sizeof(MESSAGE));
        MESSAGE *message = &session->messages[session->count++];
        char *rest = message->line = strdup(line), *list, *item;
        message->folder = atoi(Field(&rest, "\t"));
        message->name = Field(&rest, "\t");
        message->email = Field(&rest, "\t");
        message->text = Field(&rest, "\t");
        message->time = strtoull(Field(&rest, "\t"), NULL, 10);
        message->numRecipients = 0;
        message->recipients = NULL;
        list = Field(&rest, "\t");
        while (list && *list) {
            item = strsep(&list, ";");
            message->recipients = realloc(message->recipients, (message->numRecipients + 1) * sizeof(RECIPIENT));
            RECIPIENT *recipient = &message->recipients[message->numRecipients++];
            recipient->type = atoi(Field(&item, ":"));
            recipient->address = Field(&item, ":");
            recipient->email = Field(&item, ":");
        }
    }
    free(line);
    if (file) fclose(file);
    return session;
}

int CloseSession(SESSION *session)
{
    for (int i = 0; i < session->count; i++) {
        free(session->messages[i].line);
        free(session->messages[i].recipients);
    }
    free(session->messages);
    free(session);
    return 1;
}

SESSION *CreateMsgStore(SESSION *session) { return session; }

ENUMMSGS *EnumMessageBox(SESSION *store, int folderId)
{
    ENUMMSGS *messages = calloc(1, sizeof(ENUMMSGS));
    messages->messages = calloc(store->count + 1, sizeof(MESSAGE *));
    for (int i = 0; i < store->count; i++)
        if (store->messages[i].folder == folderId)
            messages->messages[messages->count++] = &store->messages[i];
    return messages;
}

int GetEnumMsgsNumMsg(ENUMMSGS *messages) { return messages->count; }

void EnumMessagesClose(ENUMMSGS *messages)
{
    free(messages->messages);
    free(messages);
}

MESSAGE *OpenMessage(ENUMMSGS *messages, int index)
{
    return messages->messages[index];
}

void CloseMessage(MESSAGE *message) { (void)message; }

int GetSenderName(MESSAGE *message, uint16_t *buffer, int *size) { return CopyOut(message->name, buffer, size); }
int GetSenderEmail(MESSAGE *message, uint16_t *buffer, int *size) { return CopyOut(message->email, buffer, size); }
int GetSubject(MESSAGE *message, uint16_t *buffer, int *size) { return CopyOut(message->text, buffer, size); }

int GetDeliveryTime(MESSAGE *message, FILETIME *ft)
{
    ft->dwLowDateTime = (uint32_t)message->time;
    ft->dwHighDateTime = (uint32_t)(message->time >> 32);
    return 1;
}

/* The time in UTC, as yyyy-MM-dd HH:mm. */
int FileTimeToString(FILETIME ft, uint16_t *buffer, int *size)
{
    unsigned long long ticks = (unsigned long long)ft.dwHighDateTime << 32 | ft.dwLowDateTime;
    time_t seconds = (time_t)(ticks / 10000000ULL) - 11644473600LL;
    struct tm utc;
    char text[64];
    if (!gmtime_r(&seconds, &utc)) return 0;
    strftime(text, sizeof(text), "%Y-%m-%d %H:%M", &utc);
    return CopyOut(text, buffer, size);
}

MESSAGE *GetRecipients(MESSAGE *message) { return message->numRecipients > 0 ? message : NULL; }
int GetNumRecipients(MESSAGE *recipients) { return recipients->numRecipients; }
int RecipientType(MESSAGE *recipients, int index) { return recipients->recipients[index].type; }

int RecipientAddress(MESSAGE *recipients, int index, uint16_t *buffer, int *size)
{
    return CopyOut(recipients->recipients[index].address, buffer, size);
}

int RecipientEmail(MESSAGE *recipients, int index, uint16_t *buffer, int *size)
{
    return CopyOut(recipients->recipients[index].email, buffer, size);
}

void CloseRecipients(MESSAGE *recipients) { (void)recipients; }
