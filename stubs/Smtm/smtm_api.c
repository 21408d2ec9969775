/* Stand-in for SMTM_API.dll, the vendor's non-signalling RF test engine that BriveDor's
 * SMTM_SHARP_DEMO.SMTMAPI calls (through GarteRel.QuavilorRFLibrary). The engine, the test set it
 * drives and the phone are not here. This keeps one test environment per index (parameter folder,
 * log and result callbacks, device adapter, attenuation table per RAT) and runs the test calls the
 * steps make: for each enabled measurement it takes the stand-in phone's output from
 * standin_dut.txt in the parameter folder (section per RAT: TX_POWER, EVM, ... and RADIATED_LOSS,
 * the chamber's loss), corrects powers by the attenuation table at the test frequency, judges the
 * value against the <ITEM>_LOW / <ITEM>_UP limits of the band's section in <rat>_final_param.txt,
 * and reports it through the result callback, as the engine does. Only the entry points the
 * library calls are here. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path);

enum { MULTI, EDGE, HSPA, HEDGE, LTE, TDSCDMA, CDMA, NOT_DEFINED, MULTI_LTE, RATS };

typedef struct { void *ra, *w, *o, *c, *ic, *rl, *raex; } DeviceOperation;
typedef struct {
    int num_loss_tx; float tx_freqmhz[100]; float tx_lossvalue[100];
    int num_loss_rx; float rx_freqmhz[100]; float rx_lossvalue[100];
    int num_loss_drx; float drx_freqmhz[100]; float drx_lossvalue[100];
} atten_set_table;

typedef void (*log_fn)(const char *log, int len);
typedef void (*result_fn)(const char *item, int il, const char *res, int rl, const char *up, int ul,
                          const char *low, int ll, int pass, const char *time, int tl);

typedef struct {
    int created;
    char folder[1024];
    log_fn log;
    result_fn result;
    DeviceOperation dev;
    void *current_cb;
    atten_set_table atten[RATS];
    int has_atten[RATS];
    int phase[RATS]; /* 1 calibration, 2 final test, 0 none */
} env_t;

#define MAX_ENV 16
static env_t envs[MAX_ENV];

static env_t *env(int index)
{
    return index >= 0 && index < MAX_ENV && envs[index].created ? &envs[index] : NULL;
}

static void slog(env_t *e, const char *fmt, const char *a, double v)
{
    char buf[5000];
    memset(buf, 0, sizeof buf);
    snprintf(buf, sizeof buf, fmt, a, v);
    if (e->log) e->log(buf, (int)strlen(buf));
}

static double ini_double(const char *path, const char *section, const char *key, double def)
{
    char buf[256];
    GetPrivateProfileString(section, key, "", buf, sizeof buf, path);
    return buf[0] ? atof(buf) : def;
}

/* Loss of the table at freq (MHz), linear between its points, flat outside them. */
static double table_loss(env_t *e, int rat, int tx, double freq)
{
    atten_set_table *t = &e->atten[rat];
    int n = tx ? t->num_loss_tx : t->num_loss_rx, i, lo = -1, hi = -1;
    float *f = tx ? t->tx_freqmhz : t->rx_freqmhz, *l = tx ? t->tx_lossvalue : t->rx_lossvalue;
    if (!e->has_atten[rat]) return 0;
    if (n > 100) n = 100;
    for (i = 0; i < n; i++) {
        if (f[i] <= 0) continue;
        if (f[i] <= freq && (lo < 0 || f[i] > f[lo])) lo = i;
        if (f[i] >= freq && (hi < 0 || f[i] < f[hi])) hi = i;
    }
    if (lo < 0 && hi < 0) return 0;
    if (lo < 0) return l[hi];
    if (hi < 0 || f[hi] == f[lo]) return l[lo];
    return l[lo] + (l[hi] - l[lo]) * (freq - f[lo]) / (f[hi] - f[lo]);
}

/* One measurement: kind 0 is the phone's own figure, 1 a transmitted power seen by the test set,
 * 2 a received level reported by the phone. */
typedef struct { int on; const char *item; const char *dut; double dutdef; int kind; double lo, hi; } meas_t;

static const char *rat_name[RATS] = { "MULTI", "EDGE", "HSPA", "HEDGE", "LTE", "TDSCDMA", "CDMA", "NOT_DEFINED", "LTE" };
static const char *rat_file[RATS] = { "", "edge_final_param.txt", "hspa_final_param.txt", "", "lte_final_param.txt",
                                      "tdscdma_final_param.txt", "cdma_final_param.txt", "", "lte_final_param.txt" };

/* Runs the enabled measurements: name is "<prefix>_<item>_<suffix>". Returns 0 when all pass, 1
 * when one is out of its limits, -1 without an environment. */
static int run(int index, int rat, const char *section, const char *prefix, const char *suffix,
               double freq, int tx, meas_t *m, int n, double *out)
{
    env_t *e = env(index);
    char param[1200], dut[1200], name[256], res[256], up[256], low[256], key[256], time[256];
    int i, failed = 0;
    double radiated, level, v, lo, hi;
    if (!e || !e->folder[0]) return -1;
    snprintf(param, sizeof param, "%s/%s", e->folder, rat_file[rat]);
    snprintf(dut, sizeof dut, "%s/standin_dut.txt", e->folder);
    radiated = ini_double(dut, rat_name[rat], "RADIATED_LOSS", 0);
    level = ini_double(param, section, "RX_LEVEL", -57);
    for (i = 0; i < n; i++) {
        if (!m[i].on) continue;
        v = ini_double(dut, rat_name[rat], m[i].dut, m[i].dutdef);
        if (m[i].kind == 1) v = v - radiated + table_loss(e, rat, 1, freq);
        if (m[i].kind == 2) v = level + table_loss(e, rat, 0, freq) - radiated + v;
        snprintf(key, sizeof key, "%s_LOW", m[i].item);
        lo = ini_double(param, section, key, m[i].lo);
        snprintf(key, sizeof key, "%s_UP", m[i].item);
        hi = ini_double(param, section, key, m[i].hi);
        memset(name, 0, sizeof name); memset(res, 0, sizeof res); memset(up, 0, sizeof up);
        memset(low, 0, sizeof low); memset(time, 0, sizeof time);
        if (m[i].kind == 2 && strstr(m[i].item, "_AT"))
            snprintf(name, sizeof name, "%s_%s_%.0fDBM_%s", prefix, m[i].item, level, suffix);
        else
            snprintf(name, sizeof name, "%s_%s_%s", prefix, m[i].item, suffix);
        snprintf(res, sizeof res, "%.2f", v);
        snprintf(up, sizeof up, "%.2f", hi);
        snprintf(low, sizeof low, "%.2f", lo);
        snprintf(time, sizeof time, "%.1f", 0.1);
        if (v < lo || v > hi) failed = 1;
        slog(e, (v < lo || v > hi) ? "%s = %.2f FAIL" : "%s = %.2f PASS", name, v);
        if (e->result)
            e->result(name, (int)strlen(name), res, (int)strlen(res), up, (int)strlen(up), low, (int)strlen(low),
                      v >= lo && v <= hi, time, (int)strlen(time));
        if (out) out[i] = v;
    }
    return failed;
}

/* ---- environment ---- */
void CreateCTestFunctionAPI(int index)
{
    if (index < 0 || index >= MAX_ENV) return;
    memset(&envs[index], 0, sizeof envs[index]);
    envs[index].created = 1;
}

int DestroyCTestFunctionAPI(int index)
{
    if (!env(index)) return -1;
    envs[index].created = 0;
    return 0;
}

int SetDeviceInterfaceAdapter(DeviceOperation dev, int readAll, int index)
{
    env_t *e = env(index);
    if (!e) return -1;
    e->dev = dev;
    (void)readAll;
    return 0;
}

int SetLogFunction(void *fplog, void *fpresult, int logSave, int logThread, int index)
{
    env_t *e = env(index);
    if (!e) return -1;
    e->log = (log_fn)fplog;
    e->result = (result_fn)fpresult;
    (void)logSave; (void)logThread;
    return 0;
}

/* Returns 1 (TRUE) once set, which the caller takes as success. */
int SetMaxPowerCurrentMeasureCallBack(void *fp, int index)
{
    env_t *e = env(index);
    if (!e) return 0;
    e->current_cb = fp;
    return 1;
}

int SetConfigParamFolder(const char *folder, int index)
{
    env_t *e = env(index);
    char *c;
    if (!e || !folder) return -1;
    snprintf(e->folder, sizeof e->folder, "%s", folder);
    for (c = e->folder; *c; c++) if (*c == '\\') *c = '/';
    return 0;
}

static int set_phase(int rat, int index, int phase, const char *what)
{
    env_t *e = env(index);
    if (!e || rat < 0 || rat >= RATS) return -1;
    e->phase[rat] = phase;
    slog(e, "%s %.0f", what, rat);
    return 0;
}
int PreCalibration(int rat, int index) { return set_phase(rat, index, 1, "PreCalibration RAT"); }
int AfterCalibration(int rat, int index) { return set_phase(rat, index, 0, "AfterCalibration RAT"); }
int PreFinalTest(int rat, int index) { return set_phase(rat, index, 2, "PreFinalTest RAT"); }
int AfterFinalTest(int rat, int index) { return set_phase(rat, index, 0, "AfterFinalTest RAT"); }

/* Returns 1 (TRUE) once the table is taken, which the caller takes as success. */
int SetAttenByTable(int rat, atten_set_table table, int index)
{
    env_t *e = env(index);
    if (!e || rat < 0 || rat >= RATS) return 0;
    e->atten[rat] = table;
    e->has_atten[rat] = 1;
    return 1;
}

/* ---- LTE ---- */
typedef struct { float txp_max, txp_min; } lte_tx_quality;
typedef struct { int rsrp[6], cinr[6], rsrq[2], rssi1, rssi2; float fer; } lte_rx_quality;

/* L, M or H: where freq (kHz) stands in the band's <key>0i list of the parameter file. */
static char lte_channel(int index, int band, const char *key, int freq)
{
    char param[1200], section[64], k[64], buf[64];
    int i, n = 0, at = -1;
    snprintf(param, sizeof param, "%s/lte_final_param.txt", envs[index].folder);
    snprintf(section, sizeof section, "LTE_BAND%d_TEST_PARAM", band);
    for (i = 0; i < 10; i++) {
        snprintf(k, sizeof k, "%s0%d", key, i);
        GetPrivateProfileString(section, k, "", buf, sizeof buf, param);
        if (!buf[0]) break;
        if (atoi(buf) == freq) at = i;
        n++;
    }
    return at < 0 ? 'M' : at == 0 ? 'L' : at == n - 1 ? 'H' : 'M';
}

int LTestTXByParam(int band, int tx_freq, lte_tx_quality *r, int b_maxpower, int b_EVM, int b_FreqErr, int b_IQ,
                   int b_ACLR, int b_SpectrumFlatness, int b_SpecturmEmission, int b_SEM, int b_MagErr, int b_PhaseErr,
                   int b_maxpowercurrent, int b_loopPower, int index)
{
    meas_t m[] = {
        { b_maxpower, "TX_MAX_POWER", "TX_POWER", 23, 1, 21, 25 },
        { b_loopPower, "TX_POWER_AT_0DBM", "OPEN_LOOP_POWER", 0, 1, -9, 9 },
        { b_EVM, "TX_EVM", "EVM", 2.5, 0, 0, 17.5 },
        { b_ACLR, "TX_ACLR_EUTRA", "ACLR", -38, 0, -100, -29.2 },
        { b_IQ, "TX_IQ_OFFSET", "IQ_OFFSET", -35, 0, -100, -24.2 },
        { b_SpectrumFlatness, "TX_SF_MARGIN", "SF_MARGIN", 1.5, 0, 0, 100 },
        { b_FreqErr, "TX_FREQ_ERR", "FREQ_ERR", 0.01, 0, -0.1, 0.1 },
    };
    double out[7] = { 0 };
    char section[64], prefix[32], suffix[8];
    int ret;
    if (!env(index)) return -1;
    snprintf(section, sizeof section, "LTE_BAND%d_TEST_PARAM", band);
    snprintf(prefix, sizeof prefix, "LTE%dNS", band);
    snprintf(suffix, sizeof suffix, "%cCH", lte_channel(index, band, "TXFreq", tx_freq));
    ret = run(index, LTE, section, prefix, suffix, tx_freq / 1000.0, 1, m, 7, out);
    if (r && b_maxpower) r->txp_max = (float)out[0];
    return ret;
}

int LTestRXByParam(int band, int tx_freq, lte_rx_quality *r, int b_RSRP, int b_RSSI, int b_Fer, int b_CINR, int b_RSRQ,
                   int b_RSRP2, int b_RSSI2, int b_Fer2, int b_CINR2, int b_RSRQ2, int b_RSRP3, int b_RSRP4, int b_RSRP5,
                   int b_RSRP6, int b_CINR3, int b_CINR4, int b_CINR5, int b_CINR6, int b_Fer3, int b_Fer4, int b_Fer5,
                   int b_Fer6, int b_looprssi, int index)
{
    meas_t m[] = {
        { b_RSSI, "RSSI_AT", "RSSI_OFFSET", 0, 2, -60, -54 },
        { b_Fer, "BLER", "BLER", 0, 0, 0, 5 },
    };
    double out[2] = { 0 };
    char section[64], prefix[32], suffix[8];
    int ret;
    if (!env(index)) return -1;
    snprintf(section, sizeof section, "LTE_BAND%d_TEST_PARAM", band);
    snprintf(prefix, sizeof prefix, "LTE%dNS", band);
    snprintf(suffix, sizeof suffix, "%cCH", lte_channel(index, band, "TXFreq", tx_freq));
    ret = run(index, LTE, section, prefix, suffix, tx_freq / 1000.0, 0, m, 2, out);
    if (r) { r->rssi1 = (int)out[0]; r->fer = (float)out[1]; }
    return ret;
}

/* ---- WCDMA (HSPA) ---- */
typedef struct { float evm, mag_err, phase_err, iq_offset, iq_imbalance, freq_err, time_err, txp, txp_min, txp_max; } hspa_tx_quality;
typedef struct { int rssi1, rssi2, rscp1, rscp2, cc[4]; float ber; } hspa_rx_quality;

/* By HSPA_BAND value: band number, name, downlink offset and duplex distance (MHz). */
static const struct { int band; const char *name; double offset, duplex; } wband[] = {
    { 1, "W2100", 0, 190 }, { 2, "W1900", 0, 80 }, { 5, "W850", 0, 45 }, { 4, "W1700", 1805, 400 }, { 8, "W900", 340, 45 },
};

static int hspa(int band, int dlchannel, int tx, meas_t *m, int n, double *out, int index)
{
    char section[64], suffix[32];
    double freq;
    if (!env(index) || band < 0 || band >= (int)(sizeof wband / sizeof wband[0])) return -1;
    freq = wband[band].offset + dlchannel / 5.0 - (tx ? wband[band].duplex : 0);
    snprintf(section, sizeof section, "HSPA_BAND%d_TEST_PARAM", wband[band].band);
    snprintf(suffix, sizeof suffix, "CH%d", dlchannel);
    char prefix[32];
    snprintf(prefix, sizeof prefix, "%sNS", wband[band].name);
    return run(index, HSPA, section, prefix, suffix, freq, tx, m, n, out);
}

int HTestTxByParam(int band, int dlchannel, hspa_tx_quality *r, int b_minpower, int b_maxpower, int b_EVM, int b_FreqErr,
                   int b_SEM, int b_ACLR, int b_OBW, int b_PCDE, int b_maxpowercurrent, int b_powerloop, int b_ILPC, int index)
{
    meas_t m[] = {
        { b_maxpower, "MAX_POWER", "TX_POWER", 23.5, 1, 21, 25.7 },
        { b_minpower, "MIN_POWER", "MIN_POWER", -55, 1, -100, -49 },
        { b_powerloop, "OPEN_LOOP_POWER", "OPEN_LOOP_POWER", 0, 1, -9, 9 },
        { b_EVM, "EVM", "EVM", 3, 0, 0, 17.5 },
        { b_ACLR, "ACLR_P5MHZ", "ACLR", -40, 0, -100, -33 },
        { b_FreqErr, "FREQ_ERR", "FREQ_ERR", 0.01, 0, -0.1, 0.1 },
    };
    double out[6] = { 0 };
    int ret = hspa(band, dlchannel, 1, m, 6, out, index);
    if (r && ret >= 0) { r->txp_max = (float)out[0]; r->txp_min = (float)out[1]; r->evm = (float)out[3]; r->freq_err = (float)out[5]; }
    return ret;
}

int HTestRxByParam(int band, int dlchannel, hspa_rx_quality *r, int b_RSSI1, int b_RSSI2, int b_RSCP1, int b_BER,
                   int b_rssiloop, int index)
{
    meas_t m[] = {
        { b_RSSI1, "RSSI_AT", "RSSI_OFFSET", 0, 2, -60, -54 },
        { b_BER, "BER", "BER", 0, 0, 0, 0.1 },
    };
    double out[2] = { 0 };
    int ret = hspa(band, dlchannel, 0, m, 2, out, index);
    if (r && ret >= 0) { r->rssi1 = (int)out[0]; r->ber = (float)out[1]; }
    return ret;
}

/* ---- CDMA ---- */
typedef struct { float evm_rms, evm_peak, mag_err_rms, mag_err_peak, phase_err_rms, phase_err_peak, iq_offset,
                 iq_imbalance, freq_err, trans_time_err, txp_1m23; } cdma_tx_meas;
typedef struct { float rssi1, rssi2, ecio, fer; } cdma_rx_quality;

static int cdma(int band, int channel, int tx, meas_t *m, int n, double *out, int index)
{
    char section[64], prefix[32], suffix[32];
    double freq = band == 1 ? 1850 + 0.05 * channel + (tx ? 0 : 80)
                : band == 10 ? 806 + 0.025 * channel + (tx ? 0 : 45)
                : 825 + 0.03 * channel + (tx ? 0 : 45);
    if (!env(index)) return -1;
    snprintf(section, sizeof section, "CDMA_BC%d_TEST_PARAM", band);
    snprintf(prefix, sizeof prefix, "%sNS", band == 1 ? "C1900" : band == 10 ? "CBC10" : "C800");
    snprintf(suffix, sizeof suffix, "CH%d", channel);
    return run(index, CDMA, section, prefix, suffix, freq, tx, m, n, out);
}

int CTestTXByParam(int band, int channel, cdma_tx_meas *r, int b_TimingErr, int b_minpower, int b_maxpower, int b_evm,
                   int b_rho, int b_FreqErr, int b_SpuriousEmmision, int b_maxpowercurrent, int b_looppower,
                   int b_Splatter, int index)
{
    meas_t m[] = {
        { b_maxpower, "MAX_POWER", "TX_POWER", 24, 1, 23, 30 },
        { b_FreqErr, "FREQ_ERR", "FREQ_ERR", 10, 0, -300, 300 },
        { b_looppower, "OPEN_LOOP_POWER_AT", "OPEN_LOOP_POWER", 0, 1, -9, 9 },
    };
    double out[3] = { 0 };
    int ret = cdma(band, channel, 1, m, 3, out, index);
    if (r && ret >= 0) { r->txp_1m23 = (float)out[0]; r->freq_err = (float)out[1]; }
    return ret;
}

int CTestRXByParam(int band, int channel, cdma_rx_quality *r, int b_rssi1, int b_rssi2, int b_fer, int b_loopRssi, int index)
{
    meas_t m[] = {
        { b_rssi1, "RSSI_AT", "RSSI_OFFSET", 0, 2, -60, -54 },
        { b_fer, "SER_WITH_AWGN", "FER", 0, 0, 0, 0.5 },
    };
    double out[2] = { 0 };
    int ret = cdma(band, channel, 0, m, 2, out, index);
    if (r && ret >= 0) { r->rssi1 = (float)out[0]; r->fer = (float)out[1]; }
    return ret;
}

/* ---- TD-SCDMA ---- */
typedef struct { float evm, mag_err, phase_err, iq_offset, iq_imbalance, freq_err, time_err, txp, txp_min, txp_max; } tdscdma_tx_quality;
typedef struct { int rssi1, rssi2, rscp1, rscp2; float ber; } tdscdma_rx_quality;

static int tds(int band, int channel, int tx, meas_t *m, int n, double *out, int index)
{
    char section[64], prefix[32], suffix[32];
    if (!env(index)) return -1;
    snprintf(section, sizeof section, "TDSCDMA_BAND%d_TEST_PARAM", band);
    snprintf(prefix, sizeof prefix, "TD-SCDMA_BC%d_NS", band);
    snprintf(suffix, sizeof suffix, "CH%d", channel);
    return run(index, TDSCDMA, section, prefix, suffix, channel / 5.0, tx, m, n, out);
}

int TTestTXByParam(int band, int channel, tdscdma_tx_quality *r, int b_maxpower, int b_EVM, int b_FreqErr, int b_Sem,
                   int b_ACLR, int b_OBW, int b_maxpowercurr, int b_loop_power, int b_CLPC, int b_PVT, int index)
{
    meas_t m[] = {
        { b_maxpower, "TX_MAX_POWER", "TX_POWER", 23, 1, 21, 26 },
        { b_EVM, "EVM", "EVM", 3, 0, 0, 17.5 },
        { b_FreqErr, "FREQ_ERR", "FREQ_ERR", 0.01, 0, -0.1, 0.1 },
    };
    double out[3] = { 0 };
    int ret = tds(band, channel, 1, m, 3, out, index);
    if (r && ret >= 0) { r->txp_max = (float)out[0]; r->evm = (float)out[1]; r->freq_err = (float)out[2]; }
    return ret;
}

int TTestRXByParam(int band, int channel, tdscdma_rx_quality *r, int b_ber, int b_rssi_loop, int index)
{
    meas_t m[] = {
        { 1, "RSSI_AT", "RSSI_OFFSET", 0, 2, -60, -54 },
        { b_ber, "BER", "BER", 0, 0, 0, 0.1 },
    };
    double out[2] = { 0 };
    int ret = tds(band, channel, 0, m, 2, out, index);
    if (r && ret >= 0) { r->rssi1 = (int)out[0]; r->ber = (float)out[1]; }
    return ret;
}

/* ---- GSM / EDGE ---- */
typedef struct { float txp, txp_min; } edge_tx_quality;
typedef struct { float rssi, rssi2, rxlvl, rxlvl2, ber; } edge_rx_quality;

/* By GSM_BAND value: name, uplink frequency of the first channel, that channel and the duplex. */
static const struct { const char *name; double f0; int n0; double duplex; } gband[] = {
    { "G9", 890, 0, 45 }, { "G18", 1710.2, 512, 95 }, { "G19", 1850.2, 512, 80 }, { "G85", 824.2, 128, 45 },
};

static int edge(int band, int channel, int tx, meas_t *m, int n, double *out, int index)
{
    char section[64], suffix[32];
    if (!env(index) || band < 0 || band >= (int)(sizeof gband / sizeof gband[0])) return -1;
    snprintf(section, sizeof section, "%s_TEST_PARAM", gband[band].name);
    snprintf(suffix, sizeof suffix, "CH%d", channel);
    return run(index, EDGE, section, gband[band].name, suffix,
               gband[band].f0 + 0.2 * (channel - gband[band].n0) + (tx ? 0 : gband[band].duplex), tx, m, n, out);
}

int ETestTXByParam(int band, int channel, edge_tx_quality *r, int b_minpower, int b_maxpower, int b_burstMatch,
                   int b_switchSpectrum, int b_moulationSpectrum, int b_freqErro, int b_phaseErr, int b_EVM,
                   int b_maxpowercurr, int index)
{
    meas_t m[] = {
        { b_maxpower, "Gmsk_TxPwr_NS_PS05", "TX_POWER", 32, 1, 30, 34 },
        { b_minpower, "Gmsk_TxPwr_NS_PS19", "MIN_POWER", 5, 1, 0, 10 },
        { b_freqErro, "FREQ_ERR", "FREQ_ERR", 10, 0, -90, 90 },
    };
    double out[3] = { 0 };
    int ret = edge(band, channel, 1, m, 3, out, index);
    if (r && ret >= 0) { r->txp = (float)out[0]; r->txp_min = (float)out[1]; }
    return ret;
}

int ETestRXByParam(int band, int channel, edge_rx_quality *r, int b_rxlevel, int b_rxber, int b_rxrssi, int index)
{
    meas_t m[] = {
        { b_rxrssi || b_rxlevel, "NS_RSSI_AT", "RSSI_OFFSET", 0, 2, -60, -54 },
        { b_rxber, "NS_BER", "BER", 0, 0, 0, 2.4 },
    };
    double out[2] = { 0 };
    int ret = edge(band, channel, 0, m, 2, out, index);
    if (r && ret >= 0) { r->rssi = (float)out[0]; r->ber = (float)out[1]; }
    return ret;
}
