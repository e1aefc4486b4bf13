/* Stand-in for Windows' sound input, winmm.dll, which NAudio calls (not on this machine).
 * One capture device, "USB Audio Device", that behaves as a microphone: it records in real time at the format
 * waveInOpen is given, taking its samples from the PCM WAV file named by WINMM_INPUT (after its 44-byte header),
 * and silence when that is unset or used up. Each buffer filled sets the event handed to waveInOpen. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define WHDR_DONE 1
#define WHDR_PREPARED 2
#define WHDR_INQUEUE 16

typedef struct {
    unsigned short wMid, wPid;
    unsigned int vDriverVersion;
    char szPname[32];
    unsigned int dwFormats;
    unsigned short wChannels, wReserved1;
    unsigned char guids[48];
} WAVEINCAPS;

#pragma pack(push, 2)
typedef struct {
    unsigned short wFormatTag, nChannels;
    unsigned int nSamplesPerSec, nAvgBytesPerSec;
    unsigned short nBlockAlign, wBitsPerSample, cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

typedef struct WAVEHDR {
    char *lpData;
    unsigned int dwBufferLength, dwBytesRecorded;
    void *dwUser;
    unsigned int dwFlags, dwLoops;
    struct WAVEHDR *lpNext;
    void *reserved;
} WAVEHDR;

typedef struct {
    pthread_mutex_t lock;
    pthread_cond_t wake;
    pthread_t thread;
    int recording, closing;
    WAVEHDR *queue;
    struct timespec deadline;
    unsigned int bytesPerSecond;
    void *event;
    FILE *input;
} WaveIn;

/* Under Mono the event is the runtime's own handle: only the runtime can set it, through its embedding API. */
static void *(*runtimeInvoke)(void *method, void *obj, void **params, void **exc);
static void *setEventInternal;

static void AttachToMono(void)
{
    void *(*getRootDomain)(void) = dlsym(RTLD_DEFAULT, "mono_get_root_domain");
    void *(*threadAttach)(void *) = dlsym(RTLD_DEFAULT, "mono_thread_attach");
    void *(*getCorlib)(void) = dlsym(RTLD_DEFAULT, "mono_get_corlib");
    void *(*classFromName)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*methodFromName)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    runtimeInvoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    threadAttach(getRootDomain());
    setEventInternal = methodFromName(classFromName(getCorlib(), "System.Threading", "NativeEventCalls"), "SetEvent_internal", 1);
}

static void SetEvent(void *handle)
{
    void *args[] = { &handle };
    runtimeInvoke(setEventInternal, NULL, args, NULL);
}

static void *Record(void *arg)
{
    WaveIn *w = arg;
    AttachToMono();
    pthread_mutex_lock(&w->lock);
    for (;;) {
        while (!w->closing && !(w->recording && w->queue))
            pthread_cond_wait(&w->wake, &w->lock);
        if (w->closing)
            break;
        WAVEHDR *h = w->queue;
        long long ns = w->deadline.tv_nsec + (long long)h->dwBufferLength * 1000000000 / w->bytesPerSecond;
        struct timespec deadline = { w->deadline.tv_sec + ns / 1000000000, ns % 1000000000 };
        pthread_mutex_unlock(&w->lock);
        while (clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &deadline, NULL) == EINTR)
            ;
        pthread_mutex_lock(&w->lock);
        if (w->queue != h || !w->recording)
            continue;
        w->deadline = deadline;
        size_t n = w->input ? fread(h->lpData, 1, h->dwBufferLength, w->input) : 0;
        memset(h->lpData + n, 0, h->dwBufferLength - n);
        h->dwBytesRecorded = h->dwBufferLength;
        w->queue = h->lpNext;
        h->dwFlags = (h->dwFlags | WHDR_DONE) & ~WHDR_INQUEUE;
        pthread_mutex_unlock(&w->lock);
        SetEvent(w->event);
        pthread_mutex_lock(&w->lock);
    }
    pthread_mutex_unlock(&w->lock);
    return NULL;
}

unsigned int waveInGetNumDevs(void) { return 1; }

int waveInGetDevCaps(void *uDeviceID, WAVEINCAPS *pwic, int cbwic)
{
    memset(pwic, 0, cbwic);
    strcpy(pwic->szPname, "USB Audio Device");
    return 0;
}

int waveInOpen(WaveIn **phwi, void *uDeviceID, const WAVEFORMATEX *pwfx, void *dwCallback, void *dwInstance, int fdwOpen)
{
    WaveIn *w = calloc(1, sizeof *w);
    const char *input = getenv("WINMM_INPUT");
    pthread_mutex_init(&w->lock, NULL);
    pthread_cond_init(&w->wake, NULL);
    w->bytesPerSecond = pwfx->nAvgBytesPerSec;
    w->event = dwCallback;
    if (input && (w->input = fopen(input, "rb")))
        fseek(w->input, 44, SEEK_SET);
    pthread_create(&w->thread, NULL, Record, w);
    *phwi = w;
    return 0;
}

int waveInPrepareHeader(WaveIn *w, WAVEHDR *pwh, int cbwh)
{
    pwh->dwFlags |= WHDR_PREPARED;
    return 0;
}

int waveInUnprepareHeader(WaveIn *w, WAVEHDR *pwh, int cbwh)
{
    pwh->dwFlags &= ~WHDR_PREPARED;
    return 0;
}

int waveInAddBuffer(WaveIn *w, WAVEHDR *pwh, int cbwh)
{
    WAVEHDR **last;
    pthread_mutex_lock(&w->lock);
    pwh->dwFlags = (pwh->dwFlags | WHDR_INQUEUE) & ~WHDR_DONE;
    pwh->dwBytesRecorded = 0;
    pwh->lpNext = NULL;
    for (last = &w->queue; *last; last = &(*last)->lpNext)
        ;
    *last = pwh;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    return 0;
}

int waveInStart(WaveIn *w)
{
    pthread_mutex_lock(&w->lock);
    clock_gettime(CLOCK_MONOTONIC, &w->deadline);
    w->recording = 1;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    return 0;
}

int waveInStop(WaveIn *w)
{
    pthread_mutex_lock(&w->lock);
    w->recording = 0;
    pthread_mutex_unlock(&w->lock);
    return 0;
}

/* Stops, and hands every queued buffer back as done. */
int waveInReset(WaveIn *w)
{
    if (!w)
        return 0;
    pthread_mutex_lock(&w->lock);
    w->recording = 0;
    for (; w->queue; w->queue = w->queue->lpNext)
        w->queue->dwFlags = (w->queue->dwFlags | WHDR_DONE) & ~WHDR_INQUEUE;
    pthread_mutex_unlock(&w->lock);
    return 0;
}

int waveInClose(WaveIn *w)
{
    if (!w)
        return 0;
    pthread_mutex_lock(&w->lock);
    w->closing = 1;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    pthread_join(w->thread, NULL);
    if (w->input)
        fclose(w->input);
    free(w);
    return 0;
}
