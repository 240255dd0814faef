/*
 * Tests service management through the service-control interface aliased Scm and through the
 * registry helpers of ServiceControlNetInterface. Install and Uninstall are shared with the
 * system-call tests. Every test name carries a GUID so runs cannot collide, and anything installed
 * is removed in a finally block. Failures are checked against the Win32 error codes in the
 * constants, read from SystemErrorCode. The last test starts real processes to check killing by
 * name under a culture with unusual case rules.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using FenbeRex.ZendaNex.UnmanagedInterface;
using Microsoft.Win32;
using Xunit;
using Scm = FenbeRex.ZendaNex.UnmanagedInterface.ExternalCallServiceControlInterface;

namespace ZendaNex.Tests
{
    /// <summary>Services through the service manager (the system stand-in's table) and through the registry.</summary>
    public class ServiceControlTests
    {
        /// <summary>
        /// Win32 error codes compared against SystemErrorCode.
        /// </summary>
        const int ERROR_SERVICE_ALREADY_RUNNING = 1056;
        const int ERROR_SERVICE_DISABLED = 1058;
        const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;

        /// <summary>
        /// Asserts the service was newly created, so a name already in use fails the test. The
        /// error text becomes the assertion message.
        /// </summary>
        internal static string Install(string a_szName)
        {
            bool bCreated = false;
            string szError = null;
            Assert.True(Scm.InstallServiceIfNotInstalled(a_szName, a_szName + " display", "/opt/my agent/agent.exe", null, "-service", ref bCreated, ref szError), szError);
            Assert.True(bCreated);
            return a_szName;
        }

        internal static void Uninstall(string a_szName)
        {
            string szError = null;
            Assert.True(Scm.Uninstall(a_szName, ref szError), szError);
        }

        /// <summary>
        /// Fails the test if the status query fails, so callers get only a valid state.
        /// </summary>
        static Scm.ServiceState Status(string a_szName)
        {
            Scm.ServiceState eState = Scm.ServiceState.Unknown;
            Assert.True(Scm.GetServiceStatus(a_szName, ref eState).Success);
            return eState;
        }

        [Fact]
        public void ServiceIsInstalledStartedConfiguredStoppedAndUninstalled()
        {
            string szName = Install("ZnService" + Guid.NewGuid().ToString("N"));
            try
            {
                bool bCreated = true;
                string szError = null, szBinPath = null, szDescription = null;
                // A second install with the same name succeeds but reports bCreated false, and the
                // bin path read later shows the first path and arguments were kept.
                Assert.True(Scm.InstallServiceIfNotInstalled(szName, "again", "/other.exe", null, "", ref bCreated, ref szError));
                Assert.False(bCreated);
                // The lookup ignores case.
                Assert.True(Scm.ServiceIsInstalled(szName.ToUpperInvariant()));
                Assert.Equal(Scm.ServiceState.SERVICE_STOPPED, Status(szName));

                Assert.True(Scm.StartService(szName).Success);
                Assert.Equal(Scm.ServiceState.SERVICE_RUNNING, Status(szName));

                Assert.True(Scm.GetServiceBinPath(szName, ref szBinPath).Success);
                // The path contains a space, so it is stored quoted with the arguments after it:
                // /opt/my agent/agent.exe plus -service becomes "/opt/my agent/agent.exe"
                // -service.
                Assert.Equal("\"/opt/my agent/agent.exe\" -service", szBinPath);
                Assert.True(Scm.GetServiceDescription(szName, ref szDescription).Success);
                // A new service has no description, and the call returns null rather than an empty
                // string.
                Assert.Null(szDescription);
                Assert.True(Scm.SetServiceDescription(szName, "Agent service").Success);
                Assert.True(Scm.GetServiceDescription(szName, ref szDescription).Success);
                Assert.Equal("Agent service", szDescription);

                Assert.True(Scm.StopService(szName, true, ref szError), szError);
                Assert.Equal(Scm.ServiceState.SERVICE_STOPPED, Status(szName));
                Assert.True(Scm.SetServiceStartType(szName, Scm.eServiceStartType.SERVICE_DISABLED).Success);
                // Once the start type is disabled, StartService fails with 1058.
                Assert.Equal(ERROR_SERVICE_DISABLED, Scm.StartService(szName).SystemErrorCode);
            }
            finally
            {
                Uninstall(szName);
            }
            Assert.False(Scm.ServiceIsInstalled(szName));
        }

        [Fact]
        public void MissingServiceFailsToOpenButStopAndUninstallSucceed()
        {
            string szName = "ZnMissing" + Guid.NewGuid().ToString("N"), szError = null, szBinPath = null;
            // RUNNING is set beforehand so the test can tell that the failed status call leaves
            // the ref value unchanged.
            Scm.ServiceState eState = Scm.ServiceState.SERVICE_RUNNING;
            Assert.False(Scm.ServiceIsInstalled(szName));
            // Start and status fail with 1060 for a missing service, and reading the bin path or
            // changing the start type fails as well.
            Assert.Equal(ERROR_SERVICE_DOES_NOT_EXIST, Scm.StartService(szName).SystemErrorCode);
            Assert.Equal(ERROR_SERVICE_DOES_NOT_EXIST, Scm.GetServiceStatus(szName, ref eState).SystemErrorCode);
            Assert.Equal(Scm.ServiceState.SERVICE_RUNNING, eState);
            Assert.False(Scm.GetServiceBinPath(szName, ref szBinPath).Success);
            Assert.False(Scm.SetServiceStartType(szName, Scm.eServiceStartType.SERVICE_AUTO_START).Success);
            // Stop and uninstall treat a missing service as success and set no error text.
            Assert.True(Scm.StopService(szName, false, ref szError));
            Assert.True(Scm.Uninstall(szName, ref szError));
            Assert.Null(szError);
        }

        [Fact]
        public void RunningServiceDoesNotStartAgainAndStoppedServiceStopsAsSuccess()
        {
            string szName = Install("ZnRunning" + Guid.NewGuid().ToString("N")), szError = null;
            try
            {
                // Stopping a service that is already stopped succeeds.
                Assert.True(Scm.StopService(szName, false, ref szError), szError);
                Assert.True(Scm.StartService(szName).Success);
                // A second start fails with 1056 and leaves the service running.
                Assert.Equal(ERROR_SERVICE_ALREADY_RUNNING, Scm.StartService(szName).SystemErrorCode);
                Assert.Equal(Scm.ServiceState.SERVICE_RUNNING, Status(szName));
            }
            finally
            {
                Uninstall(szName);
            }
        }

        [Fact]
        public void ServiceRegistryValuesAreReadAndDescriptionWrittenOnlyWhenEmpty()
        {
            string szName = "ZnRegService" + Guid.NewGuid().ToString("N");
            // The key sits under HKLM's services tree, where the helpers read per-service values.
            string szKey = @"SYSTEM\CurrentControlSet\services\" + szName;
            string szPath = null;
            int iWow64 = -1;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(szKey))
            {
                // ImagePath is stored in quotes, and GetServiceBinPath returns it with the quotes
                // stripped.
                key.SetValue("ImagePath", "\"/opt/a b/agent.exe\"");
                key.SetValue("WOW64", 1, RegistryValueKind.DWord);
            }
            try
            {
                Assert.True(ServiceControlNetInterface.GetServiceBinPath(szName, "ImagePath", ref szPath));
                Assert.Equal("/opt/a b/agent.exe", szPath);
                Assert.True(ServiceControlNetInterface.IsWow64Service(szName, ref iWow64));
                Assert.Equal(1, iWow64);

                // BuildServiceDescription writes only when the value is empty: the second call
                // returns true, yet the value stays "first".
                Assert.True(ServiceControlNetInterface.BuildServiceDescription(szName, "Description", "first"));
                Assert.True(ServiceControlNetInterface.BuildServiceDescription(szName, "Description", "second"));
                // GetServiceBinPath reads any named value, so it is used here to read the
                // description back.
                Assert.True(ServiceControlNetInterface.GetServiceBinPath(szName, "Description", ref szPath));
                Assert.Equal("first", szPath);

                // A value that does not exist makes the read return false.
                Assert.False(ServiceControlNetInterface.GetServiceBinPath(szName, "NoSuchValue", ref szPath));
            }
            finally
            {
                // The false argument stops DeleteSubKeyTree from throwing if the key is already
                // gone.
                Registry.LocalMachine.DeleteSubKeyTree(szKey, false);
            }
            // With the key deleted, the read fails and sets the ref path to null.
            Assert.False(ServiceControlNetInterface.GetServiceBinPath(szName, "ImagePath", ref szPath));
            Assert.Null(szPath);
            // The sentinel 7 shows that IsWow64Service still returns true for a missing key but
            // leaves the ref value unchanged.
            iWow64 = 7;
            Assert.True(ServiceControlNetInterface.IsWow64Service(szName, ref iWow64));
            Assert.Equal(7, iWow64);
        }

        [Fact]
        public void KillProcessListKillsProcessesByNameOnly()
        {
            // The unique name is 13 characters: "znki" followed by 9 hex digits.
            string szName = "znki" + Guid.NewGuid().ToString("N").Substring(0, 9);
            string szProgram = Path.Combine(Path.GetTempPath(), szName);
            // The sleep binary is copied under the unique name, so exactly one process carries
            // that name.
            File.Copy("/bin/sleep", szProgram);
            Process pTarget = null, pOther = null;
            CultureInfo oCulture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
                pTarget = Process.Start(new ProcessStartInfo(szProgram, "30") { UseShellExecute = false });
                pOther = Process.Start(new ProcessStartInfo("/bin/sleep", "30") { UseShellExecute = false });
                // "sleepless" matches nothing, and the plain sleep process survives because only
                // whole names are matched.
                Assert.True(ServiceControlNetInterface.KillProcessList(new[] { "sleepless", szName.ToUpperInvariant() }));
                Assert.True(pTarget.WaitForExit(10000));
                Assert.False(pOther.HasExited);
                // A null list is accepted and returns true.
                Assert.True(ServiceControlNetInterface.KillProcessList(null));
            }
            finally
            {
                // Kills whatever is still running, deletes the copy and restores the culture even
                // if an assertion failed.
                foreach (Process p in new[] { pTarget, pOther })
                    if (p != null && !p.HasExited) p.Kill();
                File.Delete(szProgram);
                CultureInfo.CurrentCulture = oCulture;
            }
        }
    }
}
