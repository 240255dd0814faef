/*
 * Exercises patch management through a subclass that exposes the protected engine loader and
 * installation check. Each test gets its own temporary folder. The constructor prepends a msiexec
 * folder from the build output to PATH, points MSIEXEC_STATE_DIR at the test's state folder and
 * loads the agent configuration; Dispose undoes all of this. Engine calls need Install, then
 * LoadEngine, then CreatePatchManagementInstance with the licence flag off. CreateEngine performs
 * that sequence, and AddDefinition writes signature files that GFIUpdateAgentDefinition then
 * loads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.BelveRex.UnmanagedInterface;
using FenbeRex.ZendaNex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Error;
using Xunit;
using PatchState = FenbeRex.BelveRex.UnmanagedInterface.PatchManagementInterface.ePatchState;
using RelayState = FenbeRex.BelveRex.UnmanagedInterface.PatchManagementInterface.eRelayServerState;

namespace ZendaNex.Tests
{
    /// <summary>
    /// Patch management behind the licence check: the engine is loaded as InitUnmangedUtilities does and the
    /// instance is created with the licence flag off. The msiexec.exe stand-in is put on PATH and keeps its
    /// installation record in a folder of the test's own.
    /// </summary>
    public class PatchManagementTests : IDisposable
    {
        /// <summary>Reaches the protected loader and installation check of the library.</summary>
        private class EngineClient : PatchManagementInterface
        {
            /// <summary>
            /// Both members only forward to the protected base methods, so the tests can call them
            /// directly.
            /// </summary>
            public Error LoadEngine(string a_szDirectory) { return InitUnmangedUtilities(a_szDirectory); }
            public Error CheckInstalled(ref bool a_bInstalled) { return VerifyPatchManagementInstance(ref a_bInstalled); }
        }

        /// <summary>
        /// The engine is loaded from this directory, which is where the library assembly sits, and
        /// the msiexec folder put on PATH lies beneath it.
        /// </summary>
        private static readonly string OutputDir = Path.GetDirectoryName(typeof(PatchManagementInterface).Assembly.Location);
        /// <summary>
        /// The folder name is unique per class instance, and xUnit creates one instance per test,
        /// so tests do not share an installation record.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// PATH is captured before the constructor changes it, so Dispose can restore the original
        /// value.
        /// </summary>
        private readonly string m_OldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly EngineClient m_Pm = new EngineClient();
        private string Msi { get { return Path.Combine(m_Dir, "PatchManagement.msi"); } }
        private string Target { get { return Path.Combine(m_Dir, "PM"); } }

        public PatchManagementTests()
        {
            // The state folder is created before the variable points to it; the upgrade test later
            // reads its "installed" file.
            Directory.CreateDirectory(Path.Combine(m_Dir, "state"));
            Environment.SetEnvironmentVariable("MSIEXEC_STATE_DIR", Path.Combine(m_Dir, "state"));
            // Prepending the folder makes PATH lookup find its msiexec before any other one.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(OutputDir, "msiexec") + Path.PathSeparator + m_OldPath);
            // The configuration singleton must be loaded before any test runs, because the version
            // test writes to the configuration.
            Assert.True(CSingleton<AgentConfig>.CreateInstance().LoadConf().Success);
        }

        public void Dispose()
        {
            // The interface is disposed before the folder is deleted, so the engine releases its
            // files first.
            m_Pm.Dispose();
            Environment.SetEnvironmentVariable("PATH", m_OldPath);
            Environment.SetEnvironmentVariable("MSIEXEC_STATE_DIR", null);
            Directory.Delete(m_Dir, true);
        }

        private Error Install()
        {
            // The package file has to exist at the path handed to the installer; its content is a
            // fixed text.
            File.WriteAllText(Msi, "package");
            return m_Pm.InstallPatchManagement(Msi, Target, false, new AutoResetEvent(false));
        }

        private void CreateEngine()
        {
            // The three steps must run in this order: the component is installed, the engine is
            // loaded from OutputDir, and the instance is created with its licence flag set to
            // false.
            Assert.True(Install().Success);
            Assert.True(m_Pm.LoadEngine(OutputDir).Success);
            Assert.True(m_Pm.CreatePatchManagementInstance(string.Empty, false).Success);
        }

        private void AddDefinition(string a_szDigest, bool a_bReboot)
        {
            Directory.CreateDirectory(Path.Combine(Target, "Signatures"));
            // Each definition is a file named after its digest under Target's Signatures folder;
            // the reboot line decides whether installing that digest reports that a reboot is
            // required.
            File.WriteAllText(Path.Combine(Target, "Signatures", a_szDigest), a_bReboot ? "reboot=1\n" : "reboot=0\n");
        }

        [Fact]
        public void InstallUpgradeAndUninstallRecordTheComponent()
        {
            bool installed = false;
            Assert.True(Install().Success);
            Assert.True(m_Pm.LoadEngine(OutputDir).Success);
            // The installation check only answers after LoadEngine has succeeded.
            Assert.True(m_Pm.CheckInstalled(ref installed).Success);
            Assert.True(installed);

            Assert.True(m_Pm.UpgradePatchManagement(Msi, new AutoResetEvent(false), false).Success);
            Assert.True(m_Pm.CheckInstalled(ref installed).Success);
            Assert.True(installed);

            // Uninstalling deletes the package file itself, as the next assert shows.
            Assert.True(m_Pm.UnInstallPatchManagement(Msi).Success);
            Assert.False(File.Exists(Msi));
            // The engine is loaded again before the check, which then reports the component as not
            // installed.
            Assert.True(m_Pm.LoadEngine(OutputDir).Success);
            Assert.True(m_Pm.CheckInstalled(ref installed).Success);
            Assert.False(installed);
        }

        [Fact]
        public void UpgradePassesTheInstallIdAsTheInstallDoes()
        {
            File.WriteAllText(Msi, "package");
            Assert.True(m_Pm.UpgradePatchManagement(Msi, new AutoResetEvent(false), false).Success);
            // An upgrade without any prior install still records the GFIINSTALLID=FenbeRex line in
            // the state folder's "installed" file.
            Assert.Contains("GFIINSTALLID=FenbeRex", File.ReadAllLines(Path.Combine(m_Dir, "state", "installed")));
        }

        [Fact]
        public void MonthlyScheduleKindsAreDistinct()
        {
            Assert.NotEqual(ePAtchMgmtTimeResolution.PM_MONTHLY_TIMERS_BY_DAY_TIME, ePAtchMgmtTimeResolution.PM_MONTHLY_TIMERS_BY_DAY_NAME);
        }

        [Fact]
        public void ValidateInstallationEndsInTheLicenceRefusalInBothForms()
        {
            Assert.True(Install().Success);
            bool installed = false;
            // Both overloads refuse with the licence message even though the component is
            // installed, and installed stays false.
            Error oneArgument = m_Pm.ValidatePatchManagementInstallation(ref installed);
            Error twoArguments = m_Pm.ValidatePatchManagementInstallation(OutputDir, ref installed);
            Assert.False(oneArgument.Success);
            Assert.False(twoArguments.Success);
            Assert.Contains("patch management license", oneArgument.FenbeRexErrorDescription);
            Assert.False(installed);
        }

        [Fact]
        public void EngineUpdatesScansInstallsAndReportsWithoutALicence()
        {
            // With the licence flag off, the instance is created and the update, scan and install
            // calls below all succeed.
            CreateEngine();
            AddDefinition("KB1", false);
            AddDefinition("KB2", true);
            // The signature files must exist before this call loads them into the engine.
            Assert.True(m_Pm.GFIUpdateAgentDefinition().Success);

            string resultFile = Path.Combine(m_Dir, "scan.xml"), xml = null;
            // The scan writes its result file and returns the same text through the ref argument.
            Assert.True(m_Pm.ScanForPatch(resultFile, ref xml).Success);
            Assert.Equal(File.ReadAllText(resultFile), xml);
            Assert.Contains("Digest=\"KB1\"", xml);
            // The state starts at an exception value, so reading back success proves that the call
            // wrote it.
            PatchState state = PatchState.eREMEDIATION_EXCEPTION;
            Assert.True(m_Pm.InstallPatch("KB1", ref state).Success);
            Assert.Equal(PatchState.eREMEDIATION_SUCCESS, state);
            Assert.True(m_Pm.ScanForPatch(resultFile, ref xml).Success);
            // After KB1 is installed, a new scan no longer lists it, while KB2 is still reported.
            Assert.DoesNotContain("KB1", xml);
            Assert.Contains("Digest=\"KB2\"", xml);

            string installPath = null, signaturesPath = null;
            Assert.True(m_Pm.GetAgentInstallationPath(ref installPath, ref signaturesPath).Success);
            Assert.Equal(Target, installPath);
            Assert.Equal(Path.Combine(Target, "Signatures"), signaturesPath);

            string version = null, build = null, configVersion = null;
            Assert.True(m_Pm.GetPatchManagementVersionAndBuild(ref version, ref build).Success);
            Assert.False(string.IsNullOrEmpty(version) || string.IsNullOrEmpty(build));
            // The configuration file is saved here and restored in finally, and the singleton is
            // reloaded, so the version written by SetGFIAgentVersionInConfig does not leak into
            // other tests.
            string configPath = AgentConfig.GetFilePath(), original = File.ReadAllText(configPath);
            try
            {
                Assert.True(m_Pm.SetGFIAgentVersionInConfig().Success);
                AgentConfig reloaded = new AgentConfig();
                Assert.True(reloaded.LoadConf().Success);
                Assert.True(ConfigurationHelper.GetPropertiesValue(reloaded, "PatchManagementHandler", "GFIVersion", ref configVersion).Success);
                Assert.Equal(version, configVersion);
            }
            finally
            {
                File.WriteAllText(configPath, original);
                CSingleton<AgentConfig>.CreateInstance().LoadConf();
            }
        }

        [Fact]
        public void LicenceIsRefusedWhenPreparedSetOrAppliedAtCreation()
        {
            string licence = null;
            // Preparing the licence fails and leaves its output null.
            Assert.False(m_Pm.PreparePatchManagementUnmanagedComponent(ref licence).Success);
            Assert.Null(licence);
            Assert.False(m_Pm.SetNewPatchManagementLicense().Success);

            Assert.True(Install().Success);
            Assert.True(m_Pm.LoadEngine(OutputDir).Success);
            // Asking for the licence at creation fails, and with no instance the definition update
            // fails as well.
            Assert.False(m_Pm.CreatePatchManagementInstance(string.Empty, true).Success);
            Assert.False(m_Pm.GFIUpdateAgentDefinition().Success);
        }

        [Fact]
        public void EngineCallsFailWhenTheEngineIsMissingOrNotInitialized()
        {
            string text = null, resultFile = Path.Combine(m_Dir, "scan.xml");
            PatchState patchState = PatchState.eREMEDIATION_SUCCESS;
            RelayState relayState = RelayState.eRunning;
            // m_Dir holds no engine, so loading fails.
            Assert.False(m_Pm.LoadEngine(m_Dir).Success);
            // Each engine call listed fails without an engine.
            Assert.All(new[] {
                m_Pm.GFIUpdateAgentDefinition(), m_Pm.ScanForPatch(resultFile, ref text), m_Pm.StopScan(),
                m_Pm.InstallPatch("KB1", ref patchState), m_Pm.GetPatchManagementVersionAndBuild(ref text, ref text),
                m_Pm.GetAgentInstallationPath(ref text, ref text), m_Pm.SetRelayServer("127.0.0.1", 8080),
                m_Pm.ResetRelayServerToDefault(), m_Pm.EnableAgentAsRelayServer(m_Dir, 8080),
                m_Pm.DisableAgentAsRelayServer(), m_Pm.GetRelayServerState(ref relayState) },
                error => Assert.False(error.Success));
            // Every failed call leaves its ref outputs as they were: the text stays null and both
            // states keep their starting values.
            Assert.Null(text);
            Assert.Equal(PatchState.eREMEDIATION_SUCCESS, patchState);
            Assert.Equal(RelayState.eRunning, relayState);
        }

        [Fact]
        public void StopScanEndsAScanRunningOnAnotherThread()
        {
            CreateEngine();
            // 250 definitions make the scan run long enough for it to be stopped while it is still
            // running.
            for (int i = 0; i < 250; i++)
            {
                AddDefinition("KB" + i, false);
            }
            Assert.True(m_Pm.GFIUpdateAgentDefinition().Success);
            string resultFile = Path.Combine(m_Dir, "scan.xml"), xml = null;
            Error scanError = null;
            Thread scan = new Thread(() => scanError = m_Pm.ScanForPatch(resultFile, ref xml));
            Stopwatch elapsed = Stopwatch.StartNew();
            scan.Start();
            // The appearance of the result file is taken as the sign that the scan has started.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(resultFile), 5000));
            Assert.True(m_Pm.StopScan().Success);
            Assert.True(scan.Join(5000));
            // Finishing under 4 seconds shows that the stop cut the scan short rather than waiting
            // for it to end.
            Assert.True(elapsed.ElapsedMilliseconds < 4000);
            Assert.False(scanError.Success);
            // A stopped scan reports failure, returns no XML and removes its result file.
            Assert.Null(xml);
            Assert.False(File.Exists(resultFile));
        }

        [Theory]
        [InlineData("", PatchState.eREMEDIATION_INVALIDINPUT)]
        [InlineData("KB3", PatchState.eREMEDIATION_DIGESTNOTFOUND)]
        [InlineData("KB2", PatchState.eREMEDIATION_SUCCESS_REBOOT_REQUIRED)]
        public void InstallPatchReturnsTheEngineState(string a_szDigest, PatchState a_eExpected)
        {
            // In the cases below, the empty digest gives invalid input. KB3 is written after the
            // definitions are loaded, so the engine does not know it. KB2 was loaded with
            // reboot=1. In every case the call itself succeeds, and only the state differs.
            CreateEngine();
            AddDefinition("KB2", true);
            Assert.True(m_Pm.GFIUpdateAgentDefinition().Success);
            AddDefinition("KB3", false);
            // The state starts at a value that no case expects, so each assert proves that the
            // state was written.
            PatchState state = PatchState.eREMEDIATION_EXCEPTION;
            Assert.True(m_Pm.InstallPatch(a_szDigest, ref state).Success);
            Assert.Equal(a_eExpected, state);
        }

        [Fact]
        public void RelayClientGoesToAnAvailableRelayAndTheAgentRunsAsRelayServer()
        {
            CreateEngine();
            // The local proxy provides a relay that can be reached, so the values are accepted
            // with setToProxy true.
            using (LocalProxy relay = new LocalProxy())
            {
                bool setToProxy = false;
                Assert.True(m_Pm.SetRelayServerValues("127.0.0.1", relay.Port, true, ref setToProxy).Success);
                Assert.True(setToProxy);
            }

            string cache = Path.Combine(m_Dir, "RelayCache");
            RelayState state = RelayState.eUnknown;
            // The cache folder does not exist beforehand; enabling the relay server creates it.
            Assert.True(m_Pm.EnableAgentAsRelayServer(cache, LocalHttpServer.FreePort()).Success);
            Assert.True(m_Pm.GetRelayServerState(ref state).Success);
            Assert.Equal(RelayState.eRunning, state);
            Assert.True(Directory.Exists(cache));
            // After the relay server is disabled, its state reads stopped.
            Assert.True(m_Pm.DisableAgentAsRelayServer().Success);
            Assert.True(m_Pm.GetRelayServerState(ref state).Success);
            Assert.Equal(RelayState.eStopped, state);
        }

        /// <summary>
        /// A free port has nothing listening on it, so the relay is never available. With internet
        /// access allowed, the call succeeds with setToProxy false. With no relay and no internet
        /// access, it fails. With a relay given and no internet access, it succeeds and sets the
        /// proxy anyway.
        /// </summary>
        [Theory]
        [InlineData(false, true, true, false)]
        [InlineData(false, false, false, false)]
        [InlineData(true, true, true, false)]
        [InlineData(true, false, true, true)]
        public void RelayValuesWithoutAnAvailableRelay(bool a_bRelayGiven, bool a_bInternet, bool a_bSuccess, bool a_bSetToProxy)
        {
            CreateEngine();
            // The flag starts at the opposite of the expected value, so a successful case proves
            // the call wrote it.
            bool setToProxy = !a_bSetToProxy;
            Error error = m_Pm.SetRelayServerValues(a_bRelayGiven ? "127.0.0.1" : null, LocalHttpServer.FreePort(), a_bInternet, ref setToProxy);
            Assert.Equal(a_bSuccess, error.Success);
            if (a_bSuccess)
            {
                Assert.Equal(a_bSetToProxy, setToProxy);
            }
        }
    }
}
