/*
 * Enables the shutdown privilege on the current process token through advapi32, then asks user32
 * to log off, reboot or shut down. The private struct has the layout of a token-privileges block
 * with exactly one LUID-and-attributes entry. DoExitWin keeps a fixed order: open the token, look
 * up the privilege LUID, enable it, then call ExitWindowsEx.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SoundControl
{
    class COSshutdown
    {
        //令牌特权结构：只含一个特权
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TokPriv1Luid
        {
            /// <summary>
            /// Number of privilege entries that follow; the struct has room for only one, so it is
            /// set to 1.
            /// </summary>
            public int Count;
            /// <summary>
            /// Identifier that LookupPrivilegeValue fills in for the privilege name.
            /// </summary>
            public long Luid;
            /// <summary>
            /// Attribute bits for the single entry; SE_PRIVILEGE_ENABLED turns the privilege on.
            /// </summary>
            public int Attr;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr hProcess, int access, ref IntPtr hToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LookupPrivilegeValue(string host, string name, ref long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr hToken, bool disableAll, ref TokPriv1Luid newState, int length, IntPtr previous, IntPtr returnLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(int flag, int reason);

        private const int SE_PRIVILEGE_ENABLED = 0x00000002;
        private const int TOKEN_QUERY = 0x00000008;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        //注销、关机、重启标志
        public const int EWX_LOGOFF = 0x00000000;
        public const int EWX_SHUTDOWN = 0x00000001;
        public const int EWX_REBOOT = 0x00000002;

        /// <summary>
        /// 取得关机特权后注销、重启或关闭计算机
        /// </summary>
        /// <param name="flag">EWX_LOGOFF、EWX_REBOOT 或 EWX_SHUTDOWN</param>
        public static void DoExitWin(int flag)
        {
            TokPriv1Luid tp;
            IntPtr hToken = IntPtr.Zero;
            // AdjustTokenPrivileges needs adjust rights on the token, so they are requested here
            // together with query rights.
            OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref hToken);
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = SE_PRIVILEGE_ENABLED;
            // A null host looks the name up on the local system, and the result is written
            // straight into the struct's Luid field.
            LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
            // A zero length and null pointers mean the earlier privilege state is not returned.
            AdjustTokenPrivileges(hToken, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            // The reason code is 0, and flag is passed through unchanged.
            ExitWindowsEx(flag, 0);
        }
    }
}
