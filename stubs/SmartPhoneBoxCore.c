/* Stand-in for the SmartPhoneBox USB phone box and its SDK, SmartPhoneBoxCore.dll (a device, not rebuilt here).
 * It exports what SmartPhoneBoxSDK.cs imports. A box is always plugged in; the program's standard input is the
 * phone line: "43 <number>" rings from that number, "44" is the call answered, "45" hung up.
 * Dial, Answer and HangUp print what the box was told to do. */
#include <pthread.h>
#include <stdio.h>
#include <string.h>

#define MAX_PHONE_NUMBER_SIZE 24

typedef struct { char number[MAX_PHONE_NUMBER_SIZE]; } CallInfo_t;
typedef void (*DeviceNotifyCallBack)(unsigned char msgType, void **pMsg);

static DeviceNotifyCallBack callBack;

int Initialize(void) { return 1; }

int IsDeviceConnected(void) { return 1; }

static void *PhoneLine(void *unused)
{
    char line[256];
    while (fgets(line, sizeof line, stdin)) {
        int msgType;
        CallInfo_t callInfo;
        void *pMsg = &callInfo;
        memset(&callInfo, 0, sizeof callInfo);
        if (sscanf(line, "%d %23s", &msgType, callInfo.number) < 1)
            continue;
        callBack((unsigned char)msgType, &pMsg);
    }
    return NULL;
}

void SetNotifyCallBack(DeviceNotifyCallBack pCallBack)
{
    pthread_t thread;
    callBack = pCallBack;
    pthread_create(&thread, NULL, PhoneLine, NULL);
    pthread_detach(thread);
}

static int Tell(const char *what, const char *number)
{
    printf("SmartPhoneBox: %s%s%s\n", what, number ? " " : "", number ? number : "");
    fflush(stdout);
    return 1;
}

int Dial(const char *pNumber) { return Tell("Dial", pNumber); }

int Answer(void) { return Tell("Answer", NULL); }

int HangUp(void) { return Tell("HangUp", NULL); }
