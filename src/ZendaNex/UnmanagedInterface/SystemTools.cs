using System;
using System.Runtime.InteropServices;

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    /// <summary>
    /// Windows version checks, done as the Windows version helper functions do them.
    /// </summary>
    public static class SystemTools
    {
        private const uint VER_MINORVERSION = 0x0000001;
        private const uint VER_MAJORVERSION = 0x0000002;
        private const uint VER_SERVICEPACKMAJOR = 0x0000020;
        private const byte VER_GREATER_EQUAL = 3;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool VerifyVersionInfoW(ref OSVERSIONINFOEX lpVersionInformation, uint dwTypeMask, ulong dwlConditionMask);

        [DllImport("kernel32.dll")]
        private static extern ulong VerSetConditionMask(ulong dwlConditionMask, uint dwTypeBitMask, byte dwConditionMask);

        /// <summary>
        /// True when the running Windows is at least major.minor with at least the given service pack.
        /// </summary>
        public static bool IsWindowsVersionOrGreater(uint a_MajorVersion, uint a_MinorVersion, ushort a_ServicePackMajor)
        {
            OSVERSIONINFOEX osvi = new OSVERSIONINFOEX();
            osvi.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            osvi.dwMajorVersion = a_MajorVersion;
            osvi.dwMinorVersion = a_MinorVersion;
            osvi.wServicePackMajor = a_ServicePackMajor;

            ulong dwlConditionMask = VerSetConditionMask(
                VerSetConditionMask(
                    VerSetConditionMask(0, VER_MAJORVERSION, VER_GREATER_EQUAL),
                    VER_MINORVERSION, VER_GREATER_EQUAL),
                VER_SERVICEPACKMAJOR, VER_GREATER_EQUAL);

            return VerifyVersionInfoW(ref osvi, VER_MAJORVERSION | VER_MINORVERSION | VER_SERVICEPACKMAJOR, dwlConditionMask);
        }
    }
}
