/* Stand-in for the Ralvidor SDK's native SmartLowLevel library (design.md: plain devices, no hardware is found).
   It loads and answers, but no amplifier is attached: enumerating finds none and no connection opens.
   Built on non-Windows machines by 034's project into SmartLowLevel.dll.so; Windows uses the SDK's own DLL. */
#include <stddef.h>

int GetLibraryVersion(void) { return 1; }
int SetServiceState(int deviceMode, int state) { return 0; }
int EnumerateDevices(int deviceMode, void *devicesNames, int length) { return 0; }
void *OpenDeviceConnectionForName(int deviceMode, void *devName) { return NULL; }
void *OpenDeviceConnectionForAddress(int deviceMode, void *address, int port) { return NULL; }
int CloseDeviceConnection(int deviceMode, void *handle) { return -1; }
int ReadFromDevice(int deviceMode, void *handle, void *buffer, int bytesToRead) { return -1; }
int SendToDevice(int deviceMode, void *handle, void *buffer, int bytesToWrite) { return -1; }
int PollDevice(int deviceMode, void *handle, int timeOut) { return -1; }
int PurgeDevice(int deviceMode, int txClear, int rxClear) { return 0; }
int GetErrorCode(int deviceMode) { return 0; }
