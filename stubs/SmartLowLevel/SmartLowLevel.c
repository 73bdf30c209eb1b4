/* Stand-in for the Ralvidor SDK's native SmartLowLevel library (design.md: plain devices, no hardware is found).
   Only the calls that 034's SmartLowLevelWrapper makes: it loads and answers, but no amplifier is attached, so
   enumerating finds none and reports no error.
   Built on non-Windows machines by 034's project into SmartLowLevel.dll.so; Windows uses the SDK's own DLL. */

int EnumerateDevices(int deviceMode, void *devicesNames, int length) { return 0; }
int GetErrorCode(int deviceMode) { return 0; }
