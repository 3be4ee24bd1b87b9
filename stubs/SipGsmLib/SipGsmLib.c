/*
 * STAND-IN for the native engine SipGsmLib.dll (SIP stack and GSM modem driver), which is a
 * device driver and cannot be had here. It exports exactly what GatewayHelper declares and plays
 * the modems of a plain list file named by the environment variable SIPGSM_MODEMS, one modem a
 * line, fields separated by ';':
 *     hardware id;IMEI;model;operator;SIM number;signal 0-31;SIM ready 0/1
 * CheckDevices re-reads the list and reports each new line as arrived and each vanished line as
 * removed; StartGate sends the modem's GSM data through the callbacks (and SIP registered for a
 * full gate, that is a non-empty IMEI); CloseGate stops the gate.
 * Hardware ids and IMEIs arrive and leave as UTF-16, parameters as 8-bit strings.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

typedef uint16_t wchar16;
typedef void (*device_change_cb)(int arrive, const wchar16 *hwid);
typedef void (*state_cb)(const wchar16 *hwid, int event, const char *param);

enum { GSM_IMEI = 0, GSM_SIM_READY = 1, GSM_SIM_NUMBER = 2, GSM_OPERATOR = 3, GSM_CSQ = 4, GSM_MODEL = 5 };
enum { SIPEVENT_REGISTERED = 0 };

#define MAX_MODEMS 64
#define FIELD 128

struct modem {
	char hwid[FIELD], imei[FIELD], model[FIELD], oper[FIELD], simnumber[FIELD], signal[FIELD], simready[FIELD];
	int started;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct modem known[MAX_MODEMS];
static int known_count;
static device_change_cb on_device_change;
static state_cb on_gsm, on_sip, on_gate;

static void narrow(const wchar16 *in, char *out)
{
	int i = 0;
	for (; in && in[i] && i < FIELD - 1; i++)
		out[i] = (char)in[i];
	out[i] = 0;
}

static void widen(const char *in, wchar16 *out)
{
	int i = 0;
	for (; in[i] && i < FIELD - 1; i++)
		out[i] = (unsigned char)in[i];
	out[i] = 0;
}

static void copy_field(char *dst, const char *src)
{
	strncpy(dst, src ? src : "", FIELD - 1);
	dst[FIELD - 1] = 0;
}

/* Reads the list file; returns the number of modems read into list. */
static int read_list(struct modem *list)
{
	const char *path = getenv("SIPGSM_MODEMS");
	FILE *f = path ? fopen(path, "r") : NULL;
	char line[1024];
	int count = 0;
	if (!f)
		return 0;
	while (count < MAX_MODEMS && fgets(line, sizeof line, f)) {
		char *fields[7] = { 0 };
		char *p = line;
		int n = 0;
		line[strcspn(line, "\r\n")] = 0;
		while (n < 7) {
			fields[n++] = p;
			p = strchr(p, ';');
			if (!p)
				break;
			*p++ = 0;
		}
		if (!fields[0][0])
			continue;
		memset(&list[count], 0, sizeof list[count]);
		copy_field(list[count].hwid, fields[0]);
		copy_field(list[count].imei, fields[1]);
		copy_field(list[count].model, fields[2]);
		copy_field(list[count].oper, fields[3]);
		copy_field(list[count].simnumber, fields[4]);
		copy_field(list[count].signal, fields[5]);
		copy_field(list[count].simready, fields[6]);
		count++;
	}
	fclose(f);
	return count;
}

static int find(struct modem *list, int count, const char *hwid)
{
	for (int i = 0; i < count; i++)
		if (strcmp(list[i].hwid, hwid) == 0)
			return i;
	return -1;
}

int SIPGSM_InitLib(void)
{
	pthread_mutex_lock(&lock);
	known_count = 0;
	pthread_mutex_unlock(&lock);
	return 1;
}

void SIPGSM_FreeLib(void)
{
	pthread_mutex_lock(&lock);
	known_count = 0;
	on_device_change = NULL;
	on_gsm = on_sip = on_gate = NULL;
	pthread_mutex_unlock(&lock);
}

void SIPGSM_SetCallback_OnDeviceChange(device_change_cb cb) { on_device_change = cb; }
void SIPGSM_SetCallback_OnGsmStateChanged(state_cb cb) { on_gsm = cb; }
void SIPGSM_SetCallback_OnSipStateChanged(state_cb cb) { on_sip = cb; }
void SIPGSM_SetCallback_OnGateStateChanged(state_cb cb) { on_gate = cb; }

void SIPGSM_CheckDevices(void)
{
	static struct modem list[MAX_MODEMS];
	wchar16 wide[FIELD];
	pthread_mutex_lock(&lock);
	int count = read_list(list);
	for (int i = 0; i < known_count;) {
		if (find(list, count, known[i].hwid) < 0) {
			widen(known[i].hwid, wide);
			known[i] = known[--known_count];
			if (on_device_change)
				on_device_change(0, wide);
		} else {
			i++;
		}
	}
	for (int i = 0; i < count; i++) {
		if (find(known, known_count, list[i].hwid) < 0 && known_count < MAX_MODEMS) {
			known[known_count++] = list[i];
			widen(list[i].hwid, wide);
			if (on_device_change)
				on_device_change(1, wide);
		}
	}
	pthread_mutex_unlock(&lock);
}

int SIPGSM_StartGate(const wchar16 *hwid, const wchar16 *imei)
{
	char id[FIELD], gate_imei[FIELD];
	wchar16 wide[FIELD];
	narrow(hwid, id);
	narrow(imei, gate_imei);
	pthread_mutex_lock(&lock);
	int i = find(known, known_count, id);
	if (i < 0) {
		pthread_mutex_unlock(&lock);
		return 0;
	}
	struct modem *m = &known[i];
	m->started = 1;
	widen(id, wide);
	if (on_gsm) {
		on_gsm(wide, GSM_IMEI, m->imei);
		on_gsm(wide, GSM_MODEL, m->model);
		on_gsm(wide, GSM_SIM_READY, m->simready);
		on_gsm(wide, GSM_OPERATOR, m->oper);
		on_gsm(wide, GSM_SIM_NUMBER, m->simnumber);
		on_gsm(wide, GSM_CSQ, m->signal);
	}
	if (gate_imei[0] && on_sip)
		on_sip(wide, SIPEVENT_REGISTERED, "");
	pthread_mutex_unlock(&lock);
	return 1;
}

int SIPGSM_CloseGate(const wchar16 *hwid)
{
	char id[FIELD];
	narrow(hwid, id);
	pthread_mutex_lock(&lock);
	int i = find(known, known_count, id);
	if (i >= 0)
		known[i].started = 0;
	pthread_mutex_unlock(&lock);
	return i >= 0;
}
