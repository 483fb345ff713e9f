/* Stand-in for the PHL7000 handheld and its native drivers: PHL7000EVC.dll, OBCSDKEVC.dll, and
 * coredll.dll's part that hands the drivers' messages to the MessageWindow stand-in. It is one
 * shared library holding one device state, loaded under each of those names. The device is not
 * rebuilt: the unit's numbers and the label held under the scanner are read from the environment
 * (PHL7000_SN, PHL7000_CN, PHL7000_LABEL), and SIM_Key presses a key as a person would. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define TRUE 1
#define FALSE 0

#define WM_APP 0x8000
#define WM_USER_KEYUP (WM_APP + 50)
#define WM_USER_KEYDOWN (WM_APP + 51)
#define WM_BCS_NOTIFY (WM_APP + 101)
#define VK_SCAN 5
#define VK_ALPHA 7

#define BarCodeRead_OK 0
#define BarCodeRead_Timeout 1
#define BarCodeRead_NotReady 2
#define BARCODE_MAX 1024

typedef void (*MESSAGE_CALLBACK)(int msg, intptr_t wParam, intptr_t lParam);

struct DEVICE
{
  int lcdBacklight;
  int kpdBacklight;
  unsigned short micGain;
  int volume;
  int muted;
  unsigned char inputMode;
  unsigned char keyMask;        /* 1 scan, 2 FN, 4 ALPHA: the driver handles the key itself */
  int wedgeMasked;
  int status;                   /* the last read */
  int length;
  unsigned char code[BARCODE_MAX];
};

#define POWER_ON { 6, 0, 5, 5, FALSE, 0, 0x07, FALSE, BarCodeRead_NotReady, 0 }

static struct DEVICE device = POWER_ON;
static const char firmware[] = "SIM 1.00\r";

static MESSAGE_CALLBACK *windows;
static int windowCount;

/* coredll.dll */
void RegisterMessageWindow(MESSAGE_CALLBACK callback)
{
  MESSAGE_CALLBACK *grown = realloc(windows, (windowCount + 1) * sizeof *windows);
  if (grown != NULL)
  {
    windows = grown;
    windows[windowCount++] = callback;
  }
}

static void Send(int msg, intptr_t wParam, intptr_t lParam)
{ /* to every registered window in turn, before the caller goes on */
  int i;
  for (i = 0; i < windowCount; i++)
    windows[i](msg, wParam, lParam);
}

/* PHL7000EVC.dll */
int LCDGetBacklight(void)
{
  return device.lcdBacklight;
}

void LCDSetBacklight(int intensity)
{
  device.lcdBacklight = intensity;
}

int KPDGetBacklight(void)
{
  return device.kpdBacklight;
}

void KPDSetBacklight(int intensity)
{
  device.kpdBacklight = intensity;
}

unsigned short PHL7K_MIC_GET(void)
{
  return device.micGain;
}

void PHL7K_MIC_SET(unsigned short gain)
{
  device.micGain = gain;
}

void PHL7K_VOLUME_MUTE(int mute)
{
  device.muted = mute;
}

int PHL7K_VOLUME_GET(void)
{
  return device.muted ? 0 : device.volume;
}

void PHL7K_VOLUME_SET(int volume)
{
  device.volume = volume;
}

void PHL7K_Reboot(void)
{
  struct DEVICE powerOn = POWER_ON;
  device = powerOn;
}

static int ReadNumber(const char *name, unsigned char *buffer)
{ /* the unit's 8-character number */
  const char *number = getenv(name);
  if (number == NULL)
    return FALSE;
  strncpy((char *)buffer, number, 8);
  return TRUE;
}

int PHL7K_SN_READ(unsigned char *buffer)
{
  return ReadNumber("PHL7000_SN", buffer);
}

int PHL7K_CN_READ(unsigned char *buffer)
{
  return ReadNumber("PHL7000_CN", buffer);
}

/* OBCSDKEVC.dll */
int BCT_BarCodeScan(void)
{ /* reads the label held under the scanner */
  const char *label = getenv("PHL7000_LABEL");
  if (label != NULL && *label != '\0')
  {
    size_t length = strlen(label);
    device.length = length > BARCODE_MAX ? BARCODE_MAX : (int)length;
    memcpy(device.code, label, device.length);
    device.status = BarCodeRead_OK;
  }
  else
  {
    device.length = 0;
    device.status = BarCodeRead_Timeout;
  }
  Send(WM_BCS_NOTIFY, 0, device.status);
  return TRUE;
}

int BCT_GetBarCode(unsigned char *codeData, int *status, int *length)
{
  memcpy(codeData, device.code, device.length);
  *status = device.status;
  *length = device.length;
  return TRUE;
}

int BCT_Send_CMD(unsigned char *cmd)
{
  return cmd != NULL;
}

int BCT_EnableKeyNotification(unsigned char keyMask)
{
  device.keyMask |= keyMask;
  return TRUE;
}

int BCT_DisableKeyNotification(unsigned char keyMask)
{
  device.keyMask &= ~keyMask;
  return TRUE;
}

int BCT_MaskBarCodeKeyWEDGE(void)
{
  device.wedgeMasked = TRUE;
  return TRUE;
}

int BCT_UnMaskBarCodeKeyWEDGE(void)
{
  device.wedgeMasked = FALSE;
  return TRUE;
}

int Set_INPUT_MODE(unsigned char inputMode)
{
  device.inputMode = inputMode;
  return TRUE;
}

unsigned char Get_INPUT_MODE(void)
{
  return device.inputMode;
}

int BCT_ShowVersion(unsigned short *fwString)
{ /* UTF-16, with its terminator */
  int i = 0;
  do
    fwString[i] = firmware[i];
  while (firmware[i++] != '\0');
  return TRUE;
}

/* a key that a person presses and releases: VK_SCAN, VK_FN or VK_ALPHA */
void SIM_Key(int vk)
{
  if (vk < VK_SCAN || vk > VK_ALPHA)
    return;
  if (device.keyMask & (1 << (vk - VK_SCAN)))
  { /* the driver handles the key itself */
    if (vk == VK_SCAN)
      BCT_BarCodeScan();
  }
  else
  {
    Send(WM_USER_KEYDOWN, vk, 0);
    Send(WM_USER_KEYUP, vk, 0);
  }
}
