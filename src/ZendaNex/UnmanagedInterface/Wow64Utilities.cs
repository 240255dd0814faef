/*
 * Reports whether the operating system is 64-bit: a 64-bit process answers directly, while a
 * 32-bit process asks the system whether it runs under WOW64.
 */
using System;
using System.Runtime.InteropServices;

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    public class Wow64Utilities
    {
        private delegate bool IsWow64ProcessDelegate(IntPtr hProcess, ref bool Wow64Process);

        /// <summary>
        /// Check of the current OS is 64 bit
        /// </summary>
        /// <returns>True if the current OS is 64 bit</returns>
        public static bool IsRuningIn64OS()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRet = false;
            IntPtr hKernel32 = IntPtr.Zero; 
            IntPtr pProc = IntPtr.Zero;

            // An 8-byte pointer means this is a 64-bit process, which can only run on a 64-bit OS.
            if (IntPtr.Size == 8)
            {
                bRet = true;
            }
            else
            {
                hKernel32 = ExternCalls.LoadLibrary("Kernel32.dll");
                pProc = ExternCalls.GetProcAddress(hKernel32, "IsWow64Process");

                // The export is missing on systems without WOW64, where the result stays false.
                if (pProc == IntPtr.Zero)
                {
                    bRet = false;
                }
                else
                {
                    IsWow64ProcessDelegate IsWow64 = (IsWow64ProcessDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(IsWow64ProcessDelegate));
                    // Sets bRet true when this 32-bit process runs under WOW64 on a 64-bit OS.
                    IsWow64(System.Diagnostics.Process.GetCurrentProcess().Handle, ref bRet);
                }
            }

            if (hKernel32 != IntPtr.Zero)
            {
                ExternCalls.FreeLibrary(hKernel32); 
            }

            Log4cplus.DEBUG_LogMessage("Leave"); 

            return bRet;

        }//Eof IsRuningIn64OS
    }//Eof Wow64Utilities
}
