/*
 * 替身：Linux 上代替 Windows 的 winmm.dll（mciSendString）、user32.dll（ExitWindowsEx）
 * 和 advapi32.dll（OpenProcessToken、LookupPrivilegeValue、AdjustTokenPrivileges）。
 * 构建时编译为 libwinmm.so、libuser32.so、libadvapi32.so；每个调用打印一行自己的名字和参数并返回成功，
 * 不弹出光驱，也不注销、重启或关闭计算机。
 */
#include <stdio.h>

/* 打印一行并立即输出 */
#define SAY(...) (printf(__VA_ARGS__), fflush(stdout))

int mciSendString(const char *command, char *returnString, unsigned short returnLength, void *hwndCallback)
{
    SAY("mciSendString(\"%s\")\n", command);
    return 0;
}

int ExitWindowsEx(int flag, int reason)
{
    SAY("ExitWindowsEx(%d, %d)\n", flag, reason);
    return 1;
}

int OpenProcessToken(void *process, int access, void **token)
{
    SAY("OpenProcessToken(%p, 0x%x)\n", process, access);
    *token = (void *)1;
    return 1;
}

int LookupPrivilegeValue(const char *system, const char *name, long long *luid)
{
    SAY("LookupPrivilegeValue(%s, %s)\n", system ? system : "NULL", name);
    *luid = 19;
    return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, void *newState, int length, void *previous, void *returnLength)
{
    SAY("AdjustTokenPrivileges(%p, %d)\n", token, disableAll);
    return 1;
}
