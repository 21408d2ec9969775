/*
 * Stand-in for FTD2XX.dll, the FTDI D2XX vendor library, together with the devices behind it:
 * each attached "chip" is an FTDI USB serial chip with its EEPROM, and behind it a stand-in
 * V3500A USB power meter that answers the SCPI lines the SoltaRa driver sends.
 * Only the entry points the SoltaRa code calls are here; the names and argument shapes follow
 * its [DllImport] declarations (D2XXAccess.cs, D2xx_Win32.NativeMethods.cs).
 *
 * Settings (environment, read on first use):
 *   FTD2XX_STUB_METERS     serial numbers of the attached meters, comma separated (default 1234567)
 *   FTD2XX_STUB_POWER_DBM  RF power at the meter's sensor in dBm (default -10.0)
 *
 * The meter answers every line with one line ending in \n (the driver waits for one reply per
 * command): *IDN?, *RST, READ? / FETC? (power at the sensor plus the offset, dBm),
 * [SENS:]FREQ <Hz> / FREQ?, [SENS:]CORR:GAIN2 <dB> / CORR:GAIN2? (offset); a setting is
 * answered with OK, anything else with -113,"Undefined header".
 */
#include <ctype.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

typedef uint32_t FT_STATUS;
enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR,
       FT_INSUFFICIENT_RESOURCES, FT_INVALID_PARAMETER };

#define FT_LIST_NUMBER_ONLY 0x80000000u
#define FT_LIST_BY_INDEX 0x40000000u
#define FT_OPEN_BY_SERIAL_NUMBER 1u
#define FT_OPEN_BY_DESCRIPTION 2u
#define FT_OPEN_BY_LOCATION 4u
#define PURGE_TXCLEAR 4u
#define PURGE_RXCLEAR 8u
#define SETBREAK 8u
#define CLRBREAK 9u
#define INVALID_HANDLE ((intptr_t)-1)
#define MAXCHIPS 16

/* Same layout as D2xx_Win32.FT_PROGRAM_DATA */
typedef struct {
    uint32_t Signature1, Signature2, Version;
    uint16_t VendorId, ProductId;
    char *Manufacturer, *ManufacturerId, *Description, *SerialNumber;
    uint16_t MaxPower, PnP, SelfPowered, RemoteWakeup;
    uint8_t Rev4, IsoIn, IsoOut, PullDownEnable, SerNumEnable, USBVersionEnable;
    uint16_t USBVersion;
} FT_PROGRAM_DATA;

typedef struct { int32_t DCBlength, BaudRate; uint32_t Flags; uint8_t rest[16]; } DCB;
typedef struct { uint32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant,
                 WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant; } COMMTIMEOUTS;

typedef struct {
    FT_PROGRAM_DATA ee;                       /* EEPROM; the string pointers point at the arrays below */
    char man[64], manId[64], desc[64], serial[64];
    int open, brk, lastError;
    DCB dcb;
    COMMTIMEOUTS to;
    char line[256]; size_t lineLen;           /* meter: command being received */
    char rx[4096]; size_t rxLen;              /* chip: bytes waiting for the host */
    double freq, offset;                      /* meter settings */
} Chip;

static Chip chips[MAXCHIPS];
static uint32_t chipCount;
static double sensorDbm = -10.0;
static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t rxCond = PTHREAD_COND_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static void meterReset(Chip *c) { c->freq = 50e6; c->offset = 0.0; }

static void setup(void)
{
    const char *m = getenv("FTD2XX_STUB_METERS"), *p = getenv("FTD2XX_STUB_POWER_DBM");
    char list[512];
    snprintf(list, sizeof list, "%s", m ? m : "1234567");
    if (p) sensorDbm = atof(p);
    for (char *sn = strtok(list, ", "); sn && chipCount < MAXCHIPS; sn = strtok(NULL, ", ")) {
        Chip *c = &chips[chipCount++];
        snprintf(c->man, 64, "Agilent");
        snprintf(c->manId, 64, "AG");
        snprintf(c->desc, 64, "V3500A Power Meter");
        snprintf(c->serial, 64, "%s", sn);
        c->ee = (FT_PROGRAM_DATA){ .VendorId = 0x0403, .ProductId = 0x6010, .MaxPower = 100, .PnP = 1,
                                   .SerNumEnable = 1, .USBVersionEnable = 1, .USBVersion = 0x200 };
        meterReset(c);
    }
}

static Chip *chip(intptr_t h)
{
    pthread_once(&once, setup);
    uint32_t i = (uint32_t)h;                 /* handles are small numbers; D2XXAccess keeps them as uint */
    return (i >= 1 && i <= chipCount && chips[i - 1].open) ? &chips[i - 1] : NULL;
}

static void reply(Chip *c, const char *s)
{
    size_t n = strlen(s);
    if (c->rxLen + n + 1 > sizeof c->rx) return;   /* host does not read: the chip buffer overflows */
    memcpy(c->rx + c->rxLen, s, n);
    c->rx[c->rxLen + n] = '\n';
    c->rxLen += n + 1;
    pthread_cond_broadcast(&rxCond);
}

/* One SCPI line from the host. Headers are case-insensitive; an optional SENS: prefix is dropped. */
static void meterLine(Chip *c, char *cmd)
{
    char out[128];
    while (*cmd == ' ') cmd++;
    size_t n = strlen(cmd);
    while (n && (cmd[n - 1] == ' ' || cmd[n - 1] == '\r')) cmd[--n] = 0;
    if (!n) return;
    if (!strncasecmp(cmd, "SENSE:", 6)) cmd += 6;
    else if (!strncasecmp(cmd, "SENS:", 5)) cmd += 5;
    char *arg = strchr(cmd, ' ');
    if (arg) *arg++ = 0;

    if (!strcasecmp(cmd, "*IDN?"))
        snprintf(out, sizeof out, "Agilent Technologies,V3500A,%s,A.01.00", c->serial);
    else if (!strcasecmp(cmd, "*RST")) { meterReset(c); snprintf(out, sizeof out, "OK"); }
    else if (!strcasecmp(cmd, "READ?") || !strcasecmp(cmd, "FETC?"))
        snprintf(out, sizeof out, "%.3f", sensorDbm + c->offset);
    else if (!strcasecmp(cmd, "FREQ?")) snprintf(out, sizeof out, "%.0f", c->freq);
    else if (!strcasecmp(cmd, "CORR:GAIN2?")) snprintf(out, sizeof out, "%.3f", c->offset);
    else if (!strcasecmp(cmd, "FREQ") && arg) { c->freq = atof(arg); snprintf(out, sizeof out, "OK"); }
    else if (!strcasecmp(cmd, "CORR:GAIN2") && arg) { c->offset = atof(arg); snprintf(out, sizeof out, "OK"); }
    else snprintf(out, sizeof out, "-113,\"Undefined header\"");
    reply(c, out);
}

FT_STATUS FT_ListDevices(void *arg1, void *arg2, uint32_t flags)
{
    pthread_once(&once, setup);
    if (flags & FT_LIST_NUMBER_ONLY) {
        if (!arg1) return FT_INVALID_PARAMETER;
        *(uint32_t *)arg1 = chipCount;
        return FT_OK;
    }
    if (!(flags & FT_LIST_BY_INDEX) || !arg2) return FT_INVALID_PARAMETER;
    uint32_t i = (uint32_t)(uintptr_t)arg1;
    if (i >= chipCount) return FT_DEVICE_NOT_FOUND;
    if (flags & FT_OPEN_BY_SERIAL_NUMBER) strcpy(arg2, chips[i].serial);
    else if (flags & FT_OPEN_BY_DESCRIPTION) strcpy(arg2, chips[i].desc);
    else if (flags & FT_OPEN_BY_LOCATION) *(uint32_t *)arg2 = 0x11 + i;
    else return FT_INVALID_PARAMETER;
    return FT_OK;
}

intptr_t FT_W32_CreateFile(const char *name, uint32_t access, uint32_t share, void *sec,
                           uint32_t disposition, uint32_t flags, void *tmpl)
{
    pthread_once(&once, setup);
    pthread_mutex_lock(&mx);
    for (uint32_t i = 0; i < chipCount; i++) {
        Chip *c = &chips[i];
        const char *key = (flags & FT_OPEN_BY_SERIAL_NUMBER) ? c->serial
                        : (flags & FT_OPEN_BY_DESCRIPTION) ? c->desc : NULL;
        if (!key || !name || strcmp(key, name)) continue;
        if (c->open) { pthread_mutex_unlock(&mx); errno = EBUSY; return INVALID_HANDLE; }
        c->open = 1; c->rxLen = c->lineLen = 0; c->brk = 0;
        pthread_mutex_unlock(&mx);
        return (intptr_t)(i + 1);
    }
    pthread_mutex_unlock(&mx);
    errno = ENOENT;
    return INVALID_HANDLE;
}

int FT_W32_CloseHandle(intptr_t h)
{
    pthread_mutex_lock(&mx);
    Chip *c = chip(h);
    if (c) { c->open = 0; pthread_cond_broadcast(&rxCond); }
    pthread_mutex_unlock(&mx);
    return c != NULL;
}

int FT_W32_SetupComm(intptr_t h, uint32_t inQueue, uint32_t outQueue) { return chip(h) != NULL; }

int FT_W32_GetCommState(intptr_t h, DCB *d)
{
    Chip *c = chip(h);
    if (!c || !d) return 0;
    *d = c->dcb;
    d->DCBlength = sizeof(DCB);
    return 1;
}

int FT_W32_SetCommState(intptr_t h, const DCB *d)
{
    Chip *c = chip(h);
    if (!c || !d || d->BaudRate <= 0) return 0;
    c->dcb = *d;
    return 1;
}

int FT_W32_SetCommTimeouts(intptr_t h, const COMMTIMEOUTS *t)
{
    Chip *c = chip(h);
    if (!c || !t) return 0;
    c->to = *t;
    return 1;
}

int FT_W32_PurgeComm(intptr_t h, uint32_t flags)
{
    pthread_mutex_lock(&mx);
    Chip *c = chip(h);
    if (c && (flags & PURGE_RXCLEAR)) c->rxLen = 0;
    if (c && (flags & PURGE_TXCLEAR)) c->lineLen = 0;
    pthread_mutex_unlock(&mx);
    return c != NULL;
}

int FT_W32_EscapeCommFunction(intptr_t h, uint32_t func)
{
    Chip *c = chip(h);
    if (!c || (func != SETBREAK && func != CLRBREAK)) return 0;
    c->brk = func == SETBREAK;
    return 1;
}

int FT_W32_GetLastError(intptr_t h)
{
    Chip *c = chip(h);
    return c ? c->lastError : 6; /* ERROR_INVALID_HANDLE */
}

/* Bytes to the meter; each \n ends a line, which the meter answers at once. A break on the line
   loses what is sent. */
int FT_W32_WriteFile(intptr_t h, const uint8_t *buf, uint32_t n, uint32_t *written, void *ovl)
{
    pthread_mutex_lock(&mx);
    Chip *c = chip(h);
    if (!c || !buf) { pthread_mutex_unlock(&mx); return 0; }
    for (uint32_t i = 0; i < n && !c->brk; i++) {
        if (buf[i] == '\n') { c->line[c->lineLen] = 0; meterLine(c, c->line); c->lineLen = 0; }
        else if (c->lineLen < sizeof c->line - 1) c->line[c->lineLen++] = (char)buf[i];
    }
    if (written) *written = n;
    pthread_mutex_unlock(&mx);
    return 1;
}

/* Waits up to the read timeout for the first byte, then returns what is there (at most n). */
int FT_W32_ReadFile(intptr_t h, uint8_t *buf, uint32_t n, uint32_t *got, void *ovl)
{
    pthread_mutex_lock(&mx);
    Chip *c = chip(h);
    if (!c || !buf) { pthread_mutex_unlock(&mx); if (got) *got = 0; return 0; }
    uint32_t ms = c->to.ReadTotalTimeoutConstant + c->to.ReadTotalTimeoutMultiplier * n;
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += ms / 1000;
    until.tv_nsec += (long)(ms % 1000) * 1000000L;
    if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
    while (c->open && c->rxLen == 0 && ms && pthread_cond_timedwait(&rxCond, &mx, &until) == 0)
        ;
    uint32_t k = c->rxLen < n ? (uint32_t)c->rxLen : n;
    memcpy(buf, c->rx, k);
    memmove(c->rx, c->rx + k, c->rxLen - k);
    c->rxLen -= k;
    if (got) *got = k;
    pthread_mutex_unlock(&mx);
    return 1;
}

static void copyOut(char *dst, const char *src) { if (dst) strcpy(dst, src); }

static void copyIn(char *dst, const char *src) { if (src) snprintf(dst, 64, "%s", src); }

FT_STATUS FT_EE_Read(intptr_t h, FT_PROGRAM_DATA *d)
{
    pthread_mutex_lock(&mx);
    Chip *c = chip(h);
    if (!c) { pthread_mutex_unlock(&mx); return FT_INVALID_HANDLE; }
    char *m = d->Manufacturer, *mi = d->ManufacturerId, *de = d->Description, *s = d->SerialNumber;
    *d = c->ee;
    d->Manufacturer = m; d->ManufacturerId = mi; d->Description = de; d->SerialNumber = s;
    copyOut(m, c->man); copyOut(mi, c->manId); copyOut(de, c->desc); copyOut(s, c->serial);
    pthread_mutex_unlock(&mx);
    return FT_OK;
}

FT_STATUS FT_EE_Program(intptr_t h, FT_PROGRAM_DATA *d)
{
    pthread_mutex_lock(&mx);
    Chip *c = chip(h);
    if (!c) { pthread_mutex_unlock(&mx); return FT_INVALID_HANDLE; }
    c->ee = *d;
    copyIn(c->man, d->Manufacturer); copyIn(c->manId, d->ManufacturerId);
    copyIn(c->desc, d->Description); copyIn(c->serial, d->SerialNumber);
    pthread_mutex_unlock(&mx);
    return FT_OK;
}
