using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Implements logic for delete registry path form the system registry
    /// the class try to delete 32 BIT registry paths either from WOW64, and native OS.
    /// For more details http://msdn.microsoft.com/en-us/library/windows/desktop/aa384253%28v=vs.85%29.aspx
    /// </summary>
    public class DeleteRegistryUtilities
    {
        /// <summary>
        /// Revert wow64 file system redirection delegate
        /// </summary>
        /// <param name="lpOldValue">Previous pointer value</param>
        /// <returns>True if the operation succeeded otherwise false</returns>
        private delegate bool Wow64RevertWow64FsRedirectionDelegate(IntPtr lpOldValue);

        /// <summary>
        /// Disable wow64 file system redirection delegate
        /// </summary>
        /// <param name="lpOldValue">Old pointer value before changing to naitve redirection</param>
        /// <returns>True if the operation succeeded otherwise false</returns>
        private delegate bool Wow64DisableWow64FsRedirectionDelegate(out IntPtr lpOldValue);

        /// <summary>
        /// Disable delegate Wow64DisableWow64FsRedirection
        /// </summary>
        private Wow64RevertWow64FsRedirectionDelegate m_pWow64RevertWow64FsRedirection;

        /// <summary>
        /// enable delegate Wow64RevertWow64FsRedirection
        /// </summary>
        private Wow64DisableWow64FsRedirectionDelegate m_pWow64DisableWow64FsRedirection;

        /// <summary>
        /// Shell folder id that SHGetFolderPath uses for the Windows directory. regedit.exe is
        /// resolved under that directory rather than under System32.
        /// </summary>
        private const int CSIDL_WINDOWS = 0x0024;

        /// <summary>
        /// Construct object, and prepare proc address delegate's
        /// </summary>
        public DeleteRegistryUtilities()
        {
            // The kernel32 handle is not freed here. The delegates built below call straight into
            // that module, so it has to stay loaded for as long as this object uses them.
            IntPtr lpKernel32Module = IntPtr.Zero;
            IntPtr lpProcAddress = IntPtr.Zero;

            // The constructor does not throw when the redirection functions are missing. It leaves
            // both delegates null, and DeleteRegKey then skips turning redirection off and back
            // on.
            Log4cplus.DEBUG_LogMessage("Enter");

            // kernel32.dll is always loaded in a Windows process, so this call only returns a
            // handle to the module that is already there.
            lpKernel32Module = ExternCalls.LoadLibrary("kernel32.dll");

            // get Wow64DisableWow64FsRedirection proc address
            lpProcAddress = ExternCalls.GetProcAddress(lpKernel32Module, "Wow64DisableWow64FsRedirection");

            // Presence is probed only through Wow64DisableWow64FsRedirection. Both delegates are
            // either null together or set together, so the pair is never half configured.
            if (lpProcAddress == IntPtr.Zero)
            {
                // With no disable function there is nothing to revert, so the revert delegate is
                // cleared too. That keeps the restore step in DeleteRegKey from running without a
                // matching disable.
                m_pWow64RevertWow64FsRedirection = null;
                // A null disable delegate makes DeleteRegKey go on with redirection left as it is.
                m_pWow64DisableWow64FsRedirection = null;
            }
            else
            {
                // Creat delegate for
                m_pWow64DisableWow64FsRedirection = (Wow64DisableWow64FsRedirectionDelegate)Marshal.GetDelegateForFunctionPointer(lpProcAddress, typeof(Wow64DisableWow64FsRedirectionDelegate));

                // get Wow64RevertWow64FsRedirection proc address
                lpProcAddress = ExternCalls.GetProcAddress(lpKernel32Module, "Wow64RevertWow64FsRedirection");

                // Creat delegate for
                m_pWow64RevertWow64FsRedirection = (Wow64RevertWow64FsRedirectionDelegate)Marshal.GetDelegateForFunctionPointer(lpProcAddress, typeof(Wow64RevertWow64FsRedirectionDelegate));

            }

            // After this point, the non-null delegates are reused by every DeleteRegKey call on
            // this instance.
            Log4cplus.DEBUG_LogMessage("Leave");
        }
        //---------------------------------------------------------------------
        // protected functions
        //---------------------------------------------------------------------
        /// <summary>
        /// Delete registry key recursively on a system directly from it's registry path.
        /// For making the regedit to run without a UAC login prompt this thread should have a higher isolation level required to imipmentthus. 
        /// </summary>
        /// <param name="a_szRegistryPathToDelete">Registry path to delete</param>
        /// <returns>True in ava</returns>
        public bool DeleteRegKey(string a_szRegistryPathToDelete, bool Is32BitPath)
        {
            // Removes a key under HKEY_LOCAL_MACHINE by writing a .reg file whose section header
            // starts with a minus sign and importing it silently with regedit. The path must be
            // given relative to HKLM, without a hive prefix. Returns false if regedit's path
            // cannot be built, regedit does not exit within REGEDIT_TIME_OUT, or any exception is
            // caught. The file-system redirection state of the thread is always restored before
            // returning.
            Log4cplus.DEBUG_LogMessage("Enter");

            // Starts as true, so a run that completes without error and without a timeout reports
            // success. The exit code of regedit is never examined.
            bool bRetVal = true;
            string szRegFileContent = null;
            string szAbsoluteFileToDelete = null;
            string szArguments = null;
            string szRegeditFullPath = null;
            // Keeps the redirection state returned by the disable call. The same value must be
            // passed back to the revert call after the try block.
            IntPtr lpOldValue = IntPtr.Zero;
            // Set by BuildRegEditFullPath. It is true only for a 32-bit process on a 64-bit OS
            // that asks for the native view, and it decides both the disable step and the restore
            // step.
            bool bWow64DisableWow64FsRedirection = false;

            // Every file, process and interop step below is inside the try, so failures come back
            // as false instead of an exception. That lets the restore step after the catch run on
            // every path.
            try
            {
                // The flag is passed by reference, so it holds its final value before any
                // redirection change is made.
                bRetVal = BuildRegEditFullPath(ref szRegeditFullPath, ref bWow64DisableWow64FsRedirection, Is32BitPath);

                // When no path is built, redirection is never disabled. The flag stays false, so
                // the restore step after the catch is skipped as well.
                if (!bRetVal)
                {
                    // Only the registry path is logged; no executable path is available at this
                    // point.
                    Log4cplus.ERROR_LogMessage(String.Format("Error: Failed to get regedit.exe full path for registry {0}", a_szRegistryPathToDelete));
                    bRetVal = false;
                }
                else
                {
                    // To protect against wow64 file system redirection on native 64bit machine
                    if( m_pWow64DisableWow64FsRedirection != null & bWow64DisableWow64FsRedirection)
                    {
                     //disable file system redirection for 32bit process
                        Log4cplus.INFO_LogMessage(String.Format("Info: Using Disable Wow64 file system redirection to delete registry path {0}", a_szRegistryPathToDelete));
                        // Redirection is turned off for this thread before regedit is started.
                        // This lets a 32-bit process start the native System32 regedit instead of
                        // being silently redirected to SysWOW64. It stays off until the restore
                        // after the catch.
                        m_pWow64DisableWow64FsRedirection(out lpOldValue);
                    }

                    //Wow6432Node node is being referesh only on need ton access basis. through this mechanism it is not freezing the GUI.
                    szRegFileContent = String.Format("Windows Registry Editor Version 5.00\r\n[-HKEY_LOCAL_MACHINE\\{0}]", a_szRegistryPathToDelete);

                    // The .reg file goes beside the executing assembly under a fixed name, so two
                    // calls at the same time would overwrite each other's file. The process needs
                    // write access to that folder, or WriteAllText throws and the call returns
                    // false.
                    szAbsoluteFileToDelete = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DeleteKey.reg");

                    // WriteAllText with no encoding argument writes UTF-8 without a BOM, and the
                    // first line is the version 5.00 header that regedit expects for this kind of
                    // file.
                    File.WriteAllText(szAbsoluteFileToDelete, szRegFileContent);

                    // /s imports without a confirmation prompt. The path is quoted so an install
                    // folder containing spaces is still read as a single argument.
                    szArguments = String.Format("/s \"{0}\"", szAbsoluteFileToDelete);

                    // Wait for registry command execute.
                    using (Process pRegeditProcess = Process.Start(new ProcessStartInfo(szRegeditFullPath, szArguments) {CreateNoWindow = true, UseShellExecute = false }))
                    {
                        bRetVal = pRegeditProcess.WaitForExit(ApplicationDefinitions.REGEDIT_TIME_OUT);
                    }

                    // The regedit process is not killed when it times out.
                    if (!bRetVal)
                    {
                        // regedit didn't close
                        Log4cplus.ERROR_LogMessage(String.Format( "Error: Failed to delete registry path {0}, regedit.exe not reagent at time", a_szRegistryPathToDelete));
                    }

                    // The file is deleted even when regedit is still running after the timeout, so
                    // a slow import may find the file already gone. If an earlier step throws,
                    // this line is skipped and DeleteKey.reg stays on disk.
                    File.Delete(szAbsoluteFileToDelete);
                }

            }
            catch (Exception ex)
            {
                // The Win32 error logged here is whatever the last interop call left behind; it
                // may have nothing to do with the exception that was caught.
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
                // Any exception from path building, the file write, process start or the wait is
                // turned into false.
                bRetVal = false;
            }


            // Placed outside the try so redirection is restored whether the delete succeeded,
            // timed out or threw. The non-short-circuit & evaluates both operands, which is
            // harmless because both are plain reads.
            if (m_pWow64RevertWow64FsRedirection != null & bWow64DisableWow64FsRedirection)
            {
                // enable file system redirection for 32bit process
                m_pWow64RevertWow64FsRedirection(lpOldValue);
            }

            // Errors are logged as they happen, so the return value says only whether the step
            // succeeded, not why it failed.
            Log4cplus.DEBUG_LogMessage("Leave");

            // True means regedit exited in time. It does not confirm that the key existed or was
            // removed.
            return bRetVal;
        }

        /// <summary>
        /// Builds full path to windows regedit.exe according to platform.
        /// __________________________________________________________________________________________________________________________________________________________
        /// |Application build target ID |OS arch |Process arch    |Pointer size    | Needed requested path |regedit.exe location                                            |
        /// |____________________________|________|________________|________________|_______________________|________________________________________________|
        /// |Any CPU                     |x86     |32bit           |4Bytes          |X                      |%systemroot%\system32\regedit.exe               |
        /// |                            |________|________________|________________|_______________________|________________________________________________|
        /// |x86                         |x86     |32bit           |4Bytes          |X                      |%systemroot%\system32\regedit.exe               |
        /// |                            |________|________________|________________|_______________________|________________________________________________|
        /// |x64                         |x64     |32bit           |4Bytes          |                       |%systemroot%\SysWOW64\regedit.exe               |
        /// |                            |        |________________|________________|X----------------------|------------------------------------------------|
        /// |                            |        |64bit           |8Bytes          |                       |%systemroot%\system32\regedit.exe               |
        /// |____________________________|________|________________|________________|_______________________|________________________________________________|
        /// |Any CPU                     |x64     |32bit           |4Bytes          |                       |%systemroot%\SysWOW64\regedit.exe               |
        /// |                            |        |________________|________________|X----------------------+------------------------------------------------+
        /// |                            |        |32bit           |4Bytes          |X                      |%systemroot%\system32\regedit.exe               |
        /// |                            |        |________________|________________|_______________________|       EnableWow64Redirection                   |
        /// |                            |        |64bit           |8Bytes          |                       |%systemroot%\system32\regedit.exe               |
        /// |____________________________|________|________________|________________|_______________________+-----------------------------------------------+
        /// | Default parameter          |        | Procss Arch    | Process pointer| Key Path              | Note                                           |
        /// |____________________________|________|________________|________________|_______________________+-----------------------------------------------+
        ///  Referance to wow64 file system redirection, http://msdn.microsoft.com/en-us/library/windows/desktop/aa384253%28v=vs.85%29.aspx
        ///  for more information.
        ///  
        /// Current implementation gets it 32bit registry full path according to the process's running architecture. 
        /// Manualy disable windows file system redirection if running on 32bit process x64 bit OS for not invoking the wow64 redirection system for seeking the 
        /// parameter in the previously disable window on 32bit, from 32bit Process to 64 registry path, effect fox it means find 32bit path regkey and delete
        /// </summary>
        /// <param name="a_szRegEditFullPath">Holds the full path to the regedit.exe path</param>
        /// <param name="a_bWow64DisableWow64FsRedirection">Out, holds true if we need to disable wow64 file system redirection</param>
        /// <param name="a_bIs32BitPath">True means delete from Wow6432Node registry path, false means request to delete in the <b>native</b> 64Bit registry/32bit registry</param>
        /// <returns>True of building the full path was succeded otherwise false</returns>
        protected bool BuildRegEditFullPath(ref string a_szRegEditFullPath, ref bool a_bWow64DisableWow64FsRedirection, bool a_bIs32BitPath)
        {
            // Chooses which regedit.exe to run from three facts: whether the OS is 64-bit, the
            // pointer size of this process, and the view the caller asked for. It also reports
            // whether file-system redirection must be turned off before the launch. A 64-bit
            // process that asks for the 32-bit view gets the SysWOW64 copy. A 32-bit process that
            // asks for the native view gets the Windows directory copy with the flag set to true.
            Log4cplus.DEBUG_LogMessage("Enter");
            // Stays true on every branch. The SHGetFolderPath result is not checked, so a failed
            // lookup leaves an empty buffer and only a relative file name.
            bool bRetVal = true;
            // False until the pointer-size check below shows this is a 32-bit process.
            bool bIs32Bit = false;
            // This buffer size is far above the MAX_PATH that SHGetFolderPath writes.
            StringBuilder szWindowsDirectory = new StringBuilder(1024);
            // Reset first so a leftover value from the caller can never trigger a disable.
            a_bWow64DisableWow64FsRedirection = false;
            // False means a 32-bit OS. In that case the requested view does not matter, since
            // there is only one registry view and one regedit.
            bool bRunningOnWow64 = Wow64Utilities.IsRuningIn64OS();

            // Check if this process are running 32bit area, pointer size 4bytes
            if (IntPtr.Size == 4)
            {
                // A 4-byte IntPtr means a 32-bit process, which on a 64-bit OS runs under WOW64
                // and is subject to redirection.
                bIs32Bit = true;
            }

            // The five branches together cover every combination, so the output path is always
            // assigned.
            if (bRunningOnWow64 == false)
            {
                // Run On 32bit machine - no need for registry and file system redirection
                ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, szWindowsDirectory);
                // Resolved under the Windows directory, not System32. There is no WOW64 on a
                // 32-bit OS, so nothing is redirected.
                a_szRegEditFullPath = Path.Combine(szWindowsDirectory.ToString(), "regedit.exe");
            }
            else if (bIs32Bit && a_bIs32BitPath)
            {
                //Running on x64 machine 32bit process needs to delete 32bit registry path
                //there is no need for wow64 registry nor file system redirection
                ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, szWindowsDirectory);
                // A 32-bit process starts the 32-bit regedit here, so its view of HKLM is the
                // WOW64 one, and no redirection change is needed.
                a_szRegEditFullPath = Path.Combine(szWindowsDirectory.ToString(), "regedit.exe");
            }
            else if (bIs32Bit && !a_bIs32BitPath)
            {
                //Running on x64 machine 32bit process needs to delete 64bit registry path
                ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, szWindowsDirectory);
                // The path is identical to the branch above; only the redirection flag set next is
                // different.
                a_szRegEditFullPath = Path.Combine(szWindowsDirectory.ToString(), "regedit.exe");
                // Tells DeleteRegKey to disable redirection for this thread before starting the
                // process, so it does not end up in the 32-bit SysWOW64 regedit.
                a_bWow64DisableWow64FsRedirection = true; // Disable windows file system wow64 redirection.
            }
            else if (!bIs32Bit && !a_bIs32BitPath)
            {
                // Running on x64 machine 64bit process needs to delete 64bit registry
                ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, szWindowsDirectory);
                // A 64-bit process already sees the native Windows directory, so no flag is
                // needed.
                a_szRegEditFullPath = Path.Combine(szWindowsDirectory.ToString(), "regedit.exe");
            }
            else if (!bIs32Bit && a_bIs32BitPath)
            {
                // Running on x64 machine 64bit process needs to delete 32bit path using wow6432Node registry path
                ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, szWindowsDirectory);
                // Picks the 32-bit copy explicitly, since a 64-bit process is not redirected. That
                // regedit then works on the WOW64 registry view.
                a_szRegEditFullPath = Path.Combine(szWindowsDirectory.ToString(), "SysWOW64\\regedit.exe");
            }
            // Enf of building regedit.exe full path

            Log4cplus.DEBUG_LogMessage("Leave");
            // Always true; the platform checks above have no failure branch.
            return bRetVal;
        }
    }
}
