/*
 * Stand-in for the vendor META libraries MetaApp.dll, MetaAppLe.dll, MetaCore.dll and
 * METACalibrationLibrary.dll, which are not available here. One shared object (libMtkMeta.so,
 * reached through CSharpMtkMeta.dll.config's dllmap) holds a stand-in phone per thread slot:
 * its META connection, NVRAM (IMEI), RF test mode, WiFi and GPS state. Only the entry points
 * reached by the MtkMetaDriver members the test station calls are here.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { META_SUCCESS = 0, META_FAILED = 1, META_INVALID_ARGUMENTS = 10, META_INVALID_HANDLE = 13 };
enum { HL_SUCCESS = 0, HL_FAIL = 1, HL_CONNECT_AP_META_FAIL = 7 };
enum { CAL_SUCCESS = 0, CAL_FAILED = 1 };
#define SLOTS 16
#define HANDLE_BASE 0x100
#define STOP_VAL 9876

typedef struct { char imei[16]; unsigned char svn, pad; } IMEISV;
typedef struct { int hMDHandle; unsigned preloaderPort, kernelPort; } CONN_CNF;
typedef struct {                         /* the head of METAAPP_CONN_STTING_T, up to the kernel port */
    unsigned char autoScanPort; int *stopFlag; int connectType, connectMode; unsigned timeoutMs;
    struct { void *auth, *scert; unsigned char adb; unsigned port; unsigned short mdMode; } boot;
    int kernelComPort;
} CONN_SETTING;
typedef struct { unsigned len; char buff[1024]; } GPS_CMD;
typedef struct { unsigned len; unsigned char buff[1024]; } GPS_ACK_BUF;
typedef void (*GPS_CNF_CB)(GPS_ACK_BUF *cnf, short token, void *usr);
typedef void (*CAL_LOG_CB)(const char *line, void *thread);
typedef struct { int code, type; char msg[256]; } CAL_STATUS;
typedef struct { unsigned char ok, rx_elna_bypass, rxd_elna_bypass, rx_lna_mode, rxd_lna_mode;
                 unsigned short uarfcn; short rx_rssi, rxd_rssi; unsigned short rx_used_gain, rxd_used_gain; } RSSI_CNF;
typedef struct { unsigned char hwAGC, rx_elna_bypass, rxd_elna_bypass, conti_rssi, rx_elna_mode, rxd_elna_mode,
                 temperature, antenna_path, lpm_mode; unsigned short uarfcn, rx_gain, rxd_gain; } RSSI_REQ;
typedef struct { unsigned short band, dl_freq, route; } LTE_RX_REQ;
typedef struct { int main_rssi, rxd_rssi; } LTE_RX_CNF;
typedef struct { unsigned short afc_dac; int slope_inv; unsigned cap_id; } AFC_CNF;
typedef struct { int bufSize, bLongPreamble, txRate, pktCount, pktInterval, bGainControl, gainControl,
                 bTrackAlc, bTargetAlc, targetAlcValue, txAntenna; } WIFI_TX_PARAM;

/* The stand-in phone: what a real one would hold, starting from a fresh unit. */
typedef struct {
    int connected, modem_mode, cal_init;
    IMEISV imei[4];
    int ubin_mode, rx_antenna, wcdma_tx, lte_tx, gain_table;
    int rx_level_dbm;                       /* level at the phone's antenna port */
    int wifi_open, wifi_test_mode, wifi_channel, wifi_bw, wifi_gi, wifi_mode, wifi_ant;
    unsigned long long wifi_rate; int wifi_tx_count; unsigned wifi_mcr[64];
    int gps_open, gps_cw; double gps_cnr, gps_drift;
    CAL_LOG_CB cal_log;
} PHONE;
static PHONE phones[SLOTS];

static PHONE *slot(int s) { return (s >= 0 && s < SLOTS) ? &phones[s] : NULL; }
static PHONE *byhandle(int h)
{
    PHONE *p = slot(h - HANDLE_BASE);
    return (p && p->connected) ? p : NULL;
}
#define PHONE_OR_FAIL(h) PHONE *p = byhandle(h); if (!p) return META_INVALID_HANDLE

/* ---- MetaApp.dll ---- */
int METAAPP_ConnectTargetAllInOne_r(int s, CONN_SETTING *setting, CONN_CNF *cnf)
{
    PHONE *p = slot(s);
    if (!p || !setting || !cnf) return HL_FAIL;
    if (setting->stopFlag && *setting->stopFlag == STOP_VAL) return HL_FAIL;
    if (!p->connected) {
        memset(p, 0, sizeof *p);
        p->rx_level_dbm = -60; p->gps_cnr = 40.5; p->gps_drift = 12.3; p->wifi_channel = 1;
    }
    p->connected = 1; p->modem_mode = 0;
    cnf->hMDHandle = HANDLE_BASE + s; cnf->preloaderPort = 0; cnf->kernelPort = (unsigned)setting->kernelComPort;
    return HL_SUCCESS;
}
int METAAPP_DisConnectMeta_r(int s, unsigned char poweroff)
{
    PHONE *p = slot(s);
    if (!p || !p->connected) return HL_FAIL;
    p->connected = 0; p->wifi_open = p->gps_open = p->wcdma_tx = p->lte_tx = 0;
    return HL_SUCCESS;
}
int METAAPP_ApToModemAllInOne_r(int s) { PHONE *p = slot(s); if (!p || !p->connected) return HL_CONNECT_AP_META_FAIL; p->modem_mode = 1; return HL_SUCCESS; }
int METAAPP_ModemToApAllInOne_r(int s) { PHONE *p = slot(s); if (!p || !p->connected) return HL_CONNECT_AP_META_FAIL; p->modem_mode = 0; return HL_SUCCESS; }

static int imei_ok(const char *d, int check)
{
    int n = 0, sum = 0;
    while (n < 16 && d[n]) { if (d[n] < '0' || d[n] > '9') return 0; n++; }
    if (n < 14) return 0;
    if (!check || n != 15) return 1;
    for (int i = 0; i < 14; i++) { int v = d[i] - '0'; if (i & 1) { v *= 2; if (v > 9) v -= 9; } sum += v; }
    return (10 - sum % 10) % 10 == d[14] - '0';
}
int METAAPP_writeIMEItoNVRAM_Ex3(int h, int timeout, unsigned char check, unsigned char lock, unsigned short rid, IMEISV *v)
{
    PHONE_OR_FAIL(h);
    if (!v || rid < 1 || rid > 4 || !imei_ok(v->imei, check)) return META_INVALID_ARGUMENTS;
    p->imei[rid - 1] = *v;
    return META_SUCCESS;
}
int METAAPP_readIMEIfromNVRAM_Ex3(int h, int timeout, unsigned short rid, IMEISV *v)
{
    PHONE_OR_FAIL(h);
    if (!v || rid < 1 || rid > 4) return META_INVALID_ARGUMENTS;
    *v = p->imei[rid - 1];
    return META_SUCCESS;
}

/* ---- MetaAppLe.dll ---- */
int METAAPP_3Grf_Tx(int h, unsigned t, void *req) { PHONE_OR_FAIL(h); if (!req) return META_INVALID_ARGUMENTS; p->wcdma_tx = 1; return META_SUCCESS; }
int METAAPP_3Grf_StopTest(int h, unsigned t) { PHONE_OR_FAIL(h); p->wcdma_tx = 0; return META_SUCCESS; }
int METAAPP_ERf_StartRssiV3(int h, unsigned t, LTE_RX_REQ *req, LTE_RX_CNF *cnf)
{
    PHONE_OR_FAIL(h);
    if (!req || !cnf || p->lte_tx) return META_FAILED;
    cnf->main_rssi = p->rx_level_dbm * 32; cnf->rxd_rssi = (p->rx_level_dbm - 2) * 32;   /* 1/32 dB; diversity path a little weaker */
    return META_SUCCESS;
}

/* ---- MetaCore.dll: cellular RF ---- */
int META_3Grf_UbinModeSetup_r(int h, unsigned t, unsigned char fdd) { PHONE_OR_FAIL(h); p->ubin_mode = fdd; return META_SUCCESS; }
int META_3Grf_SetRxAntenna_r(int h, unsigned t, int path) { PHONE_OR_FAIL(h); p->rx_antenna = path; return META_SUCCESS; }
int META_3Grf_ReplaceGainTableforCal_r(int h, unsigned t, unsigned char *type, unsigned char *cur)
{
    PHONE_OR_FAIL(h);
    if (!type || !cur) return META_INVALID_ARGUMENTS;
    *cur = (unsigned char)p->gain_table; p->gain_table = *type;
    return META_SUCCESS;
}
int META_3Grf_LowPowerCalV3_r(int h, unsigned t, void *req) { PHONE_OR_FAIL(h); return p->ubin_mode ? META_SUCCESS : META_FAILED; }
int META_3Grf_GainSelectFromPowerV3_r(int h, unsigned t, void *req, void *cnf) { PHONE_OR_FAIL(h); return (req && cnf) ? META_SUCCESS : META_INVALID_ARGUMENTS; }
int META_3Grf_GetRssiV3_r(int h, unsigned t, RSSI_REQ *req, RSSI_CNF *cnf)
{
    PHONE_OR_FAIL(h);
    if (!req || !cnf) return META_INVALID_ARGUMENTS;
    memset(cnf, 0, sizeof *cnf);
    cnf->ok = !p->wcdma_tx;                 /* no reading while a Tx test runs */
    cnf->uarfcn = req->uarfcn; cnf->rx_used_gain = req->rx_gain; cnf->rxd_used_gain = req->rxd_gain;
    cnf->rx_rssi = (short)(p->rx_level_dbm * 32); cnf->rxd_rssi = (short)((p->rx_level_dbm - 2) * 32); /* 1/32 dB */
    return META_SUCCESS;
}
int META_ERf_TpcSingleToneTx_V2_r(int h, unsigned t, void *req) { PHONE_OR_FAIL(h); if (!req) return META_INVALID_ARGUMENTS; p->lte_tx = 1; return META_SUCCESS; }
int META_ERf_StopTestMode_r(int h, unsigned t) { PHONE_OR_FAIL(h); p->lte_tx = 0; return META_SUCCESS; }
int META_ERf_QueryCaConfigTableV3_r(int h, unsigned t, void *resp) { PHONE_OR_FAIL(h); return resp ? META_SUCCESS : META_INVALID_ARGUMENTS; }
int META_MMRf_GetAfcSetting_r(int h, unsigned t, AFC_CNF *cnf)
{
    PHONE_OR_FAIL(h);
    if (!cnf) return META_INVALID_ARGUMENTS;
    cnf->afc_dac = 4096; cnf->slope_inv = 5100; cnf->cap_id = 0x9c;
    return META_SUCCESS;
}
int META_CancelAllBlockingCall_r(int h) { PHONE_OR_FAIL(h); return META_SUCCESS; }

/* ---- MetaCore.dll: WiFi ---- */
#define WIFI_OR_FAIL(h) PHONE_OR_FAIL(h); if (!p->wifi_open) return META_FAILED
int SP_META_WIFI_OPEN_r(int h, unsigned t) { PHONE_OR_FAIL(h); p->wifi_open = 1; return META_SUCCESS; }
int SP_META_WIFI_CLOSE_r(int h, unsigned t) { PHONE_OR_FAIL(h); p->wifi_open = p->wifi_test_mode = 0; return META_SUCCESS; }
int SP_META_WiFi_setTestMode_r(int h, unsigned t) { WIFI_OR_FAIL(h); p->wifi_test_mode = 1; return META_SUCCESS; }
/* Standby stops a running packet Tx. */
int SP_META_WiFi_setStandBy_r(int h, unsigned t) { WIFI_OR_FAIL(h); p->wifi_tx_count = 0; return META_SUCCESS; }
int SP_META_WiFi_setChannel_r(int h, unsigned t, int ch) { WIFI_OR_FAIL(h); if (ch <= 0) return META_INVALID_ARGUMENTS; p->wifi_channel = ch; p->wifi_mcr[1] = ch; return META_SUCCESS; }
int SP_META_WiFi_setBandwidth_r(int h, unsigned t, unsigned v) { WIFI_OR_FAIL(h); p->wifi_bw = v; p->wifi_mcr[2] = v; return META_SUCCESS; }
int SP_META_WiFi_setBandwidthEx_r(int h, unsigned t, unsigned ch, unsigned data, unsigned prim) { WIFI_OR_FAIL(h); p->wifi_bw = ch; p->wifi_mcr[2] = ch; return META_SUCCESS; }
int SP_META_WiFi_setGuardinterval_r(int h, unsigned t, unsigned v) { WIFI_OR_FAIL(h); p->wifi_gi = v; p->wifi_mcr[3] = v; return META_SUCCESS; }
int SP_META_WiFi_setModeSelect_r(int h, unsigned t, unsigned v) { WIFI_OR_FAIL(h); p->wifi_mode = v; p->wifi_mcr[4] = v; return META_SUCCESS; }
int SP_META_WiFi_switchAntenna_r(int h, unsigned t, unsigned v) { WIFI_OR_FAIL(h); p->wifi_ant = v; p->wifi_mcr[5] = v; return META_SUCCESS; }
int SP_META_WiFi_setRate_r(int h, unsigned t, unsigned long long v) { WIFI_OR_FAIL(h); p->wifi_rate = v; p->wifi_mcr[6] = (unsigned)v; return META_SUCCESS; }
int SP_META_WiFi_setPacketTxEx_r(int h, unsigned t, WIFI_TX_PARAM *tx)
{
    WIFI_OR_FAIL(h);
    if (!tx || !p->wifi_test_mode) return META_FAILED;
    p->wifi_tx_count = tx->pktCount ? tx->pktCount : -1;   /* 0 packets: continuous */
    p->wifi_mcr[7] = (unsigned)p->wifi_tx_count;
    return META_SUCCESS;
}
/* MCR words are 4-byte registers; the set calls above land at offsets 4 * n. */
int SP_META_WiFi_readMCR32_r(int h, unsigned t, unsigned off, unsigned long long *v)
{
    WIFI_OR_FAIL(h);
    if (!v || off % 4 || off / 4 >= 64) return META_INVALID_ARGUMENTS;
    *v = p->wifi_mcr[off / 4];
    return META_SUCCESS;
}
int SP_META_WiFi_GetChipVersion_r(int h, unsigned t, unsigned long long *v) { WIFI_OR_FAIL(h); if (!v) return META_INVALID_ARGUMENTS; *v = 0x6631; return META_SUCCESS; }
int SP_META_WiFi_QueryConfig_r(int h, unsigned t, int *src) { WIFI_OR_FAIL(h); if (!src) return META_INVALID_ARGUMENTS; *src = 1 /* NVRAM */; return META_SUCCESS; }
typedef struct { unsigned len, off; unsigned char *data; } NVRAM_ACCESS;
static unsigned char wifi_nvram[SLOTS][1024];
int SP_META_WiFi_WriteNVRAM_r(int h, unsigned t, NVRAM_ACCESS *r)
{
    WIFI_OR_FAIL(h);
    if (!r || !r->data || r->off + r->len > sizeof wifi_nvram[0]) return META_INVALID_ARGUMENTS;
    memcpy(wifi_nvram[h - HANDLE_BASE] + r->off, r->data, r->len);
    return META_SUCCESS;
}

/* ---- MetaCore.dll: GPS (NMEA-style PMTK sentences) ---- */
static unsigned char nmea_ck(const char *s, size_t n) { unsigned char c = 0; for (size_t i = 1; i < n; i++) c ^= (unsigned char)s[i]; return c; }
int SP_META_GPS_Open_r(int h, unsigned t) { PHONE_OR_FAIL(h); p->gps_open = 1; return META_SUCCESS; }
int SP_META_GPS_Close_r(int h, unsigned t) { PHONE_OR_FAIL(h); p->gps_open = p->gps_cw = 0; return META_SUCCESS; }
int SP_META_GPS_SendCommand_r(int h, unsigned t, GPS_CMD *req, GPS_ACK_BUF *cnf, GPS_CNF_CB cb)
{
    PHONE_OR_FAIL(h);
    if (!p->gps_open) return META_FAILED;
    if (!req || !cnf || req->len > sizeof req->buff || req->buff[0] != '$') return META_INVALID_ARGUMENTS;
    const char *star = memchr(req->buff, '*', req->len);
    if (!star || strtoul(star + 1, NULL, 16) != nmea_ck(req->buff, star - req->buff)) return META_INVALID_ARGUMENTS;
    char body[128];
    if (strncmp(req->buff, "$PMTK817,", 9) == 0) {
        p->gps_cw = atoi(req->buff + 9);
        if (p->gps_cw) snprintf(body, sizeof body, "$PMTK817,2,%.1f,%.1f", p->gps_cnr, p->gps_drift);
        else snprintf(body, sizeof body, "$PMTK001,817,3");
    } else {
        snprintf(body, sizeof body, "$PMTK001,%.*s,1", 3, req->buff + 5);   /* unsupported command */
    }
    memset(cnf, 0, sizeof *cnf);
    cnf->len = (unsigned)snprintf((char *)cnf->buff, sizeof cnf->buff, "%s*%02X\r\n", body, nmea_ck(body, strlen(body)));
    if (cb) cb(cnf, 0, NULL);
    return META_SUCCESS;
}
char *SP_META_GetErrorString(int code)
{
    static const char *names[] = { "META_SUCCESS", "META_FAILED", "META_COMM_FAIL", "META_NORESPONSE", "META_EBOOT_FAILED",
        "META_BUFFER_LEN", "META_FILE_BAD", "META_LID_INVALID", "META_INTERNAL_DB_ERR", "META_NO_MEMORY",
        "META_INVALID_ARGUMENTS", "META_TIMEOUT", "META_BUSY", "META_INVALID_HANDLE" };
    static char buf[64];
    if (code >= 0 && code < (int)(sizeof names / sizeof *names)) return (char *)names[code];   /* static text: the caller copies it */
    snprintf(buf, sizeof buf, "META error %d", code);
    return buf;
}

/* ---- METACalibrationLibrary.dll ---- */
int METACalibrationLibrary_Init(int h) { PHONE *p = byhandle(h); if (!p) return CAL_FAILED; p->cal_init = 1; return CAL_SUCCESS; }
int METACalibrationLibrary_DeInit(int h) { PHONE *p = byhandle(h); if (!p || !p->cal_init) return CAL_FAILED; p->cal_init = 0; p->cal_log = NULL; return CAL_SUCCESS; }
int METACalibrationLibrary_RegisterCallBackForMultiThread(int h, CAL_LOG_CB cb) { PHONE *p = byhandle(h); if (!p || !p->cal_init) return CAL_FAILED; p->cal_log = cb; return CAL_SUCCESS; }
static int cal_run(int h, const char *what, CAL_STATUS *st, int *stop)
{
    PHONE *p = byhandle(h);
    if (!p || !p->cal_init || !st || !stop) return CAL_FAILED;
    memset(st, 0, sizeof *st);
    if (*stop == STOP_VAL) { snprintf(st->msg, sizeof st->msg, "%s stopped by user", what); st->code = 1; return CAL_FAILED; }
    if (p->cal_log) { char line[128]; snprintf(line, sizeof line, "%s on DUT slot %d: done", what, h - HANDLE_BASE); p->cal_log(line, NULL); }
    return CAL_SUCCESS;
}
int METACalibrationLibrary_InternalStart4Mt_WCDMA_NSFT(int h, void *cfg, CAL_STATUS *st, int *stop) { return cal_run(h, "WCDMA NSFT", st, stop); }
int METACalibrationLibrary_InternalStart4Mt_LTE_NSFT(int h, void *cfg, CAL_STATUS *st, int *stop) { return cal_run(h, "LTE NSFT", st, stop); }
int METACalibrationLibrary_StartWithRetrunedStatusCodeForMultiThreadW2(int h, void *cfg, CAL_STATUS *st, void *cbp, int *stop) { return cal_run(h, "Calibration", st, stop); }
