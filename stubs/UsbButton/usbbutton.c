/*
 * Stand-in for asmtusb.dll (ASMedia) and JMUsbDll.dll (JMicron), the libraries of the USB drives
 * with a one-touch-backup button that TaskQueue polls. There is no such device here: the state
 * file named by the environment variable USB_BUTTON_STATE (default /tmp/usb-button-state) says
 * what is plugged in, and is read again on every call, so a press can be made by hand:
 *   none (or no file)   no device
 *   asmedia up          an ASMedia device, button up       asmedia down   ... button held
 *   jmicron up          a JMicron device, button up        jmicron down   ... button held
 * A press is "down" then "up" again. Built by UsbButton.targets into libusbbutton.so beside the
 * exe; the exe's .config maps both DLL names to it. The struct layouts match TaskQueue's
 * marshalling (USBDevInfo_ 46 bytes packed, USBDevList_ 740, USB_ID 64).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#pragma pack(push, 1)
typedef struct {
    void *m_hDevice;
    char DriveLetter[16];
    uint32_t DevNum;
    char FWVer[4];
    uint8_t m_ucPhysicalAddress;
    uint8_t m_ucPhysicalAddressCdrom;
    uint64_t m_dwlHardDriveTotalDiskSize;
    int32_t m_bUpdateFWResult;
} USBDevInfo;

typedef struct {
    int32_t DevNums;
    USBDevInfo Devs[16];
} USBDevList;
#pragma pack(pop)

typedef struct {
    unsigned char instanceID[64];
} USB_ID;

_Static_assert(sizeof(USBDevInfo) == 46, "USBDevInfo_ is 46 bytes");
_Static_assert(sizeof(USBDevList) == 740, "USBDevList_ is 740 bytes");
_Static_assert(sizeof(USB_ID) == 64, "USB_ID is 64 bytes");

enum { DEV_NONE, DEV_ASMEDIA, DEV_JMICRON };

/* ASMedia: 0 no error; status 0 active (held), 1 normal (up). */
#define ASMTUSB_NOERR 0
#define ASMTUSB_NODEV (-1)
#define ASM_OTB_ACTIVE 0
#define ASM_OTB_NORMAL 1
/* The one ASMedia device's handle. */
#define ASM_HANDLE ((void *)(intptr_t)1)

/* JMicron: calls return 1 on success, 0 on failure; answers carry the signature "JM". */
#define JMI_OK 1
#define JMI_FAIL 0
static const char jmi_instance[] = "USB\\VID_152D&PID_0578\\STANDIN0000001";

/* Reads the state file: which device is there, and whether its button is held. */
static int read_state(int *held)
{
    const char *path = getenv("USB_BUTTON_STATE");
    char kind[32] = "", button[32] = "";
    FILE *f;

    *held = 0;
    if (path == NULL || *path == '\0')
        path = "/tmp/usb-button-state";
    f = fopen(path, "r");
    if (f == NULL)
        return DEV_NONE;
    if (fscanf(f, "%31s %31s", kind, button) < 1)
        kind[0] = '\0';
    fclose(f);
    *held = strcasecmp(button, "down") == 0;
    if (strcasecmp(kind, "asmedia") == 0)
        return DEV_ASMEDIA;
    if (strcasecmp(kind, "jmicron") == 0)
        return DEV_JMICRON;
    return DEV_NONE;
}

int AsmtUSBLib_Load(void)
{
    return ASMTUSB_NOERR;
}

int AsmtUSBLib_Unload(void)
{
    return ASMTUSB_NOERR;
}

/* Fills the list with the ASMedia devices there: one or none. */
int AsmtUSBLib_OpenDev(USBDevList *list)
{
    int held;

    memset(list, 0, sizeof(*list));
    if (read_state(&held) == DEV_ASMEDIA) {
        list->DevNums = 1;
        list->Devs[0].m_hDevice = ASM_HANDLE;
        list->Devs[0].DevNum = 0;
        strcpy(list->Devs[0].FWVer, "100");
    }
    return ASMTUSB_NOERR;
}

int AsmtUSBLib_CloseDev(USBDevList *list)
{
    memset(list, 0, sizeof(*list));
    return ASMTUSB_NOERR;
}

/* The button of the device opened as dev: held, up, or an error when it is gone. */
int AsmtUSBLib_GetOTBStatus(void *dev)
{
    int held;

    if (dev != ASM_HANDLE || read_state(&held) != DEV_ASMEDIA)
        return ASMTUSB_NODEV;
    return held ? ASM_OTB_ACTIVE : ASM_OTB_NORMAL;
}

/* Lists the JMicron devices there (one or none); returns how many. */
int GetUsbIdList(USB_ID *list, int32_t count)
{
    int held;

    if (count < 1 || read_state(&held) != DEV_JMICRON)
        return 0;
    memset(list[0].instanceID, 0, sizeof(list[0].instanceID));
    memcpy(list[0].instanceID, jmi_instance, sizeof(jmi_instance));
    return 1;
}

/* True when id is the JMicron device that is there now. */
static int jmi_present(const USB_ID *id, int *held)
{
    return read_state(held) == DEV_JMICRON && memcmp(id->instanceID, jmi_instance, sizeof(jmi_instance)) == 0;
}

/* The functions the device supports: "JM" at 4 and 5, one-touch backup (1) at 6. */
int JMGetSuptFunctionEx(USB_ID *id, unsigned char *data, int32_t length)
{
    int held;

    if (length < 7 || !jmi_present(id, &held))
        return JMI_FAIL;
    memset(data, 0, length);
    data[4] = 'J';
    data[5] = 'M';
    data[6] = 1;
    return JMI_OK;
}

/* The function status: "JM" at 2 and 3, the button at 9 (1 held, 0 up). */
static int jmi_status(USB_ID *id, unsigned char *status, int32_t length)
{
    int held;

    if (length < 10 || !jmi_present(id, &held))
        return JMI_FAIL;
    memset(status, 0, length);
    status[2] = 'J';
    status[3] = 'M';
    status[9] = held ? 1 : 0;
    return JMI_OK;
}

int JMGetFuncStatusEx(USB_ID *id, unsigned char *status, int32_t length)
{
    return jmi_status(id, status, length);
}

int JMGetFuncStatus_SetupEx(USB_ID *id, unsigned char *status, int32_t length)
{
    return jmi_status(id, status, length);
}
