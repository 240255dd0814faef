/*
 * Tests the ISystemCall implementation made by SystemCallFactory, along with SystemHelper's boot
 * time. The first test walks through files and folders, version info, INI writing, starting
 * processes and service checks, with services installed by ServiceControlTests.Install. The INI
 * tests write a known file and compare only its non-empty lines, so blank separator lines do not
 * affect the result. The boot time is checked against the btime line of /proc/stat.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using FenbeRex.ZendaNex.Heplers;
using FenbeRex.ZendaNex.SystemCallFactory;
using FenbeRex.ZendaNex.UnmanagedInterface;
using Xunit;

namespace ZendaNex.Tests
{
    /// <summary>System calls through ISystemCall and SystemHelper, on the system stand-in.</summary>
    public class SystemCallTests
    {
        /// <summary>
        /// The CSIDL value for the Windows folder, passed to SHGetFolderPath.
        /// </summary>
        const int CSIDL_WINDOWS = 0x24;

        internal static string WindowsFolder()
        {
            // The buffer holds up to 1024 characters, and the call's return code is ignored.
            StringBuilder sbPath = new StringBuilder(1024);
            ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, sbPath);
            return sbPath.ToString();
        }

        [Fact]
        public void SystemCallHandlesFilesFoldersProcessesVersionsServicesAndIni()
        {
            ISystemCall pSystemCall = new SystemCallFactory().CreateInstance();
            string szDir = Path.Combine(Path.GetTempPath(), "syscall-" + Guid.NewGuid().ToString("N"));
            string szService = ServiceControlTests.Install("ZnSysCall" + Guid.NewGuid().ToString("N"));
            try
            {
                // Creating the nested folder also creates the unique parent folder.
                pSystemCall.CreateDirectory(Path.Combine(szDir, "a"));
                pSystemCall.FileWriteAllText(Path.Combine(szDir, "a", "f.txt"), "hello", Encoding.UTF8);
                pSystemCall.CopyDirectory(Path.Combine(szDir, "a"), Path.Combine(szDir, "b"), true);
                Assert.True(pSystemCall.DirectoryExists(Path.Combine(szDir, "b")));
                Assert.True(pSystemCall.FileExists(Path.Combine(szDir, "b", "f.txt")));
                pSystemCall.FileDelete(Path.Combine(szDir, "b", "f.txt"));
                Assert.False(pSystemCall.FileExists(Path.Combine(szDir, "b", "f.txt")));

                // regedit.exe in the Windows folder is expected to report file major version 1.
                Assert.Equal(1, pSystemCall.GetVersionInfo(Path.Combine(WindowsFolder(), "regedit.exe")).FileMajorPart);

                string szIni = Path.Combine(szDir, "agent.ini");
                // A non-zero return means success, and the new file holds the section header
                // followed by the key line.
                Assert.NotEqual(0, pSystemCall.WritePrivateProfileString("Agent", "Server", "127.0.0.1", szIni));
                Assert.Equal(new[] { "[Agent]", "Server=127.0.0.1" }, File.ReadAllLines(szIni));

                List<string> pLines = new List<string>();
                Process pProcess = new Process { StartInfo = new ProcessStartInfo("/bin/echo", "hi") { UseShellExecute = false, RedirectStandardOutput = true } };
                // StartProcess takes the output handler. Lines are added under a lock because the
                // handler runs apart from the test thread, and reading output begins only after
                // the process has started.
                Assert.True(pSystemCall.StartProcess(pProcess, (s, e) => { if (e.Data != null) lock (pLines) pLines.Add(e.Data); }));
                pSystemCall.ProcessBeginOutputReadLine(pProcess);
                pSystemCall.ProcessWaitForExit(pProcess);
                Assert.Equal(new[] { "hi" }, pLines);
                // This overload returns the started process, and /bin/false exits with code 1.
                Process pTrue = pSystemCall.StartProcess(new ProcessStartInfo("/bin/false") { UseShellExecute = false });
                pSystemCall.ProcessWaitForExit(pTrue);
                Assert.Equal(1, pTrue.ExitCode);

                Assert.True(pSystemCall.IsWindowsServiceinstalled(szService));
                Assert.True(pSystemCall.StartWindowsService(szService).Success);
                // A name with an extra character is neither installed nor startable.
                Assert.False(pSystemCall.IsWindowsServiceinstalled(szService + "x"));
                Assert.False(pSystemCall.StartWindowsService(szService + "x").Success);

                pSystemCall.DirectoryDelete(szDir, true);
                Assert.False(pSystemCall.DirectoryExists(szDir));
            }
            finally
            {
                ServiceControlTests.Uninstall(szService);
                // Removes the folder only if the test failed before deleting it.
                if (Directory.Exists(szDir)) Directory.Delete(szDir, true);
            }
        }

        [Theory]
        [InlineData("Agent", "Port", "8080", new[] { "[Agent]", "Server=old", "Port=8080", "[Other]", "Port=1" })]
        [InlineData("agent", "SERVER", "new", new[] { "[Agent]", "SERVER=new", "[Other]", "Port=1" })]
        [InlineData("Relay", "Port", "1070", new[] { "[Agent]", "Server=old", "[Other]", "Port=1", "[Relay]", "Port=1070" })]
        [InlineData("Other", "Port", null, new[] { "[Agent]", "Server=old", "[Other]" })]
        [InlineData("Agent", null, null, new[] { "[Other]", "Port=1" })]
        public void IniValueGoesIntoNewOrExistingSection(string a_szSection, string a_szKey, string a_szValue, string[] a_pExpected)
        {
            string szIni = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N") + ".ini");
            // The seed file uses CRLF line ends and a blank line between sections.
            File.WriteAllText(szIni, "[Agent]\r\nServer=old\r\n\r\n[Other]\r\nPort=1\r\n");
            try
            {
                Assert.NotEqual(0, new SystemCallFactory().CreateInstance().WritePrivateProfileString(a_szSection, a_szKey, a_szValue, szIni));
                Assert.Equal(a_pExpected, File.ReadAllLines(szIni).Where(l => l.Length > 0));
            }
            finally
            {
                File.Delete(szIni);
            }
        }

        [Fact]
        public void IniInAMissingFolderFails()
        {
            string szIni = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "agent.ini");
            // Writing into a folder that does not exist returns 0 and creates neither the folder
            // nor the file.
            Assert.Equal(0, new SystemCallFactory().CreateInstance().WritePrivateProfileString("Agent", "Server", "x", szIni));
            Assert.False(File.Exists(szIni));
        }

        [Fact]
        public void LastBootTimeIsTheSystemBootTime()
        {
            // The btime line holds the boot time in whole Unix seconds, which is converted to
            // local time for comparison.
            long lBootSeconds = long.Parse(File.ReadAllLines("/proc/stat").First(l => l.StartsWith("btime ")).Substring(6));
            DateTime oBoot = DateTimeOffset.FromUnixTimeSeconds(lBootSeconds).LocalDateTime;
            string szBootTime = null;
            // The format gets year, month, day, hour, minute, second and milliseconds as arguments
            // 0 to 6, so the result must equal the yyyy-MM-dd HH:mm:ss.fff rendering of the same
            // moment.
            Assert.True(SystemHelper.GetLastBootTime("{0}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}.{6:D3}", ref szBootTime).Success);
            Assert.Equal(oBoot.ToString("yyyy-MM-dd HH:mm:ss.fff"), szBootTime);
        }
    }
}
