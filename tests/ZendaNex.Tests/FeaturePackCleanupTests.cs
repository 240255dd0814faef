/*
 * Tests the feature-pack engine's removal of the classic agent's traces by seeding real HKLM keys,
 * profile folders and shortcut files, calling one engine method, and asserting which keys and
 * files are gone and which remain. Each test creates its fixtures before the call and deletes them
 * in a finally block, so a failed assertion leaves no seeded keys behind. The last test runs the
 * whole path: it writes a command file, analyses it into an action and report parameters, applies
 * it, and checks that exactly one progress POST reached a local HTTP server.
 */
using System;
using System.IO;
using System.Text;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.UnmanagedInterface;
using Microsoft.Win32;
using Xunit;
using Engine = FenbeRex.ZendaNex.AgentConfiguration.FeatureDevicePackManagerEngine;

namespace ZendaNex.Tests
{
    /// <summary>
    /// The feature-pack engine's clean-up of the classic agent's traces: registry keys deleted through the
    /// regedit.exe stand-in in both registry views, shortcuts, and the progress report to a local server.
    /// </summary>
    public class FeaturePackCleanupTests
    {
        /// <summary>
        /// Native and Wow6432Node Uninstall roots; the trailing backslash lets a subkey name be
        /// appended directly.
        /// </summary>
        const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        const string WOW_UNINSTALL = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// CLASSIC and PROXY_PATCH are Uninstall subkey names, while PRODUCT is the key name used
        /// under Installer\Products and under each UserData SID.
        /// </summary>
        const string CLASSIC = "{FC5E1D1D-6D3F-4844-A937-567D589F655E}";
        const string PROXY_PATCH = "{7F31DE85-62C5-4ACF-BA7C-E497827A4AB5}";
        const string PRODUCT = "D1D1E5CFF3D644849A7365D785F956E5";
        const string USER_DATA = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData";
        const string PROFILE_LIST = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";

        /// <summary>
        /// Creates or opens the HKLM key and, when a value name is given, sets it to "x"; the using
        /// block closes the handle before the engine acts on the key.
        /// </summary>
        static void CreateKey(string a_szPath, string a_szValueName = null)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(a_szPath))
                if (a_szValueName != null) key.SetValue(a_szValueName, "x");
        }

        /// <summary>
        /// A key counts as present only if it can be opened; the tests use this to prove a deletion
        /// happened.
        /// </summary>
        static bool KeyExists(string a_szPath)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(a_szPath))
                return key != null;
        }

        /// <summary>
        /// throwOnMissingSubKey is false, so removing a key the engine already deleted does not
        /// throw in a finally block.
        /// </summary>
        static void DeleteKeys(params string[] a_pPaths)
        {
            foreach (string szPath in a_pPaths)
                Registry.LocalMachine.DeleteSubKeyTree(szPath, false);
        }

        [Fact]
        public void ProxyPatchManagementRecordIsDeletedFromBothRegistryViews()
        {
            // The proxy-patch record is seeded in both registry views, plus the classic entry as a
            // neighbour that must survive the call.
            CreateKey(UNINSTALL + PROXY_PATCH, "DisplayName");
            CreateKey(WOW_UNINSTALL + PROXY_PATCH, "DisplayName");
            CreateKey(UNINSTALL + CLASSIC);
            try
            {
                Assert.True(new Engine().RemoveAgentProxyPatchManagementRecord());
                Assert.False(KeyExists(UNINSTALL + PROXY_PATCH));
                Assert.False(KeyExists(WOW_UNINSTALL + PROXY_PATCH));
                Assert.True(KeyExists(UNINSTALL + CLASSIC));
                // No DeleteKey.reg file may be left in the folder of the engine's assembly once
                // the call returns.
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location), "DeleteKey.reg")));
            }
            finally
            {
                DeleteKeys(UNINSTALL + PROXY_PATCH, WOW_UNINSTALL + PROXY_PATCH, UNINSTALL + CLASSIC);
            }
        }

        [Fact]
        public void ClassicAgentUninstallEntriesAndInstallerUserDataAreDeleted()
        {
            // A random SID-shaped subkey under UserData keeps this run's keys apart from any other
            // entries.
            string szSid = USER_DATA + @"\S-1-5-21-" + Guid.NewGuid().ToString("N");
            // Every key the engine is expected to delete: the classic entry in both views, the
            // _is1 entry, the Installer product key, and the per-user product and component C1.
            string[] pDeleted = { UNINSTALL + CLASSIC, WOW_UNINSTALL + CLASSIC, WOW_UNINSTALL + "FenbeRex_is1",
                @"SOFTWARE\Classes\Installer\Products\" + PRODUCT, szSid + @"\Products\" + PRODUCT, szSid + @"\Components\C1" };
            foreach (string szPath in pDeleted)
                CreateKey(szPath, "DisplayName");
            // C1 gets a value named after PRODUCT while C2 only has an unrelated value, so the
            // test expects a component key to go only when it references the product.
            CreateKey(szSid + @"\Components\C1", PRODUCT);
            CreateKey(szSid + @"\Components\C2", "OtherProduct");
            try
            {
                Assert.True(new Engine().DeleteClassicAgentFromUnInstallRegistry());
                foreach (string szPath in pDeleted)
                    Assert.False(KeyExists(szPath), szPath);
                // C2 must survive because none of its values names the product.
                Assert.True(KeyExists(szSid + @"\Components\C2"));
            }
            finally
            {
                DeleteKeys(pDeleted);
                // Removing the whole UserData tree also takes the random SID key and C2 with it.
                DeleteKeys(USER_DATA);
            }
        }

        [Fact]
        public void MissingKeysAndShortcutsAreNoFailureButMissingInstallerUserDataIs()
        {
            DeleteRegistryUtilities pDeleteRegistry = new DeleteRegistryUtilities();
            // With UserData gone, deleting an absent key succeeds for both values of the flag,
            // while removing the installer user data returns false.
            DeleteKeys(USER_DATA);
            Assert.True(pDeleteRegistry.DeleteRegKey(UNINSTALL + "{00000000-0000-0000-0000-000000000000}", true));
            Assert.True(pDeleteRegistry.DeleteRegKey(UNINSTALL + "{00000000-0000-0000-0000-000000000000}", false));
            Assert.False(new Engine().RemoveInstallerUserDateFromRegistry(pDeleteRegistry));
            // A shortcut that exists in no profile is not a failure.
            Assert.True(new Engine().DeleteStartMenuShortcut("NoSuchShortcut.lnk"));
        }

        [Fact]
        public void StartMenuShortcutIsDeletedFromEveryProfile()
        {
            // A temp profiles root with one profile that has a Start Menu Programs folder and one
            // that lacks it; the profile without the folder must not make the call fail.
            string szProfiles = Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid().ToString("N"));
            string szPrograms = Path.Combine(szProfiles, "alice", "AppData", "Roaming", "Microsoft", "Windows", "Start Menu", "Programs");
            Directory.CreateDirectory(szPrograms);
            Directory.CreateDirectory(Path.Combine(szProfiles, "bob"));
            File.WriteAllText(Path.Combine(szPrograms, "Agent.lnk"), "");
            File.WriteAllText(Path.Combine(szPrograms, "Other.lnk"), "");
            // ProfileList's ProfilesDirectory is pointed at the temp root, and the asserted
            // deletion shows the engine finds profiles through this value.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PROFILE_LIST))
                key.SetValue("ProfilesDirectory", szProfiles);
            try
            {
                Assert.True(new Engine().DeleteStartMenuShortcut("Agent.lnk"));
                Assert.False(File.Exists(Path.Combine(szPrograms, "Agent.lnk")));
                // Only the named shortcut is removed; another .lnk in the same folder stays.
                Assert.True(File.Exists(Path.Combine(szPrograms, "Other.lnk")));
            }
            finally
            {
                // Removes the ProfileList key and the whole temp profiles tree.
                DeleteKeys(PROFILE_LIST);
                Directory.Delete(szProfiles, true);
            }
        }

        [Fact]
        public void RemoveClassicPackRemovesTheVisualRegistrationAndReportsToTheServer()
        {
            // The apply step rewrites the agent config, so its text is saved here and restored in
            // the finally block.
            string szConfigPath = AgentConfig.GetFilePath();
            string szOriginalConfig = File.ReadAllText(szConfigPath);
            StringBuilder sbDesktop = new StringBuilder(1024);
            // Asks the shell for a folder path into a 1024-character buffer, creates the directory
            // in case it is absent, and places the shortcut that the removal must delete.
            ExternCalls.SHGetFolderPath(IntPtr.Zero, 0x19, IntPtr.Zero, 0, sbDesktop);
            string szShortcut = Path.Combine(sbDesktop.ToString(), "FenbeRex.lnk");
            Directory.CreateDirectory(sbDesktop.ToString());
            File.WriteAllText(szShortcut, "");
            // The classic entry gives the removal something to delete, and an empty UserData root
            // is needed because a missing one makes the removal return false.
            CreateKey(UNINSTALL + CLASSIC, "DisplayName");
            CreateKey(USER_DATA);

            using (LocalHttpServer pServer = new LocalHttpServer())
            {
                string szCommandFile = Path.GetTempFileName();
                // Minimal command: no devices, one RemoveClassic operation, uninstall and
                // state-file generation off, and a report URL on the local server with empty proxy
                // fields.
                string szCommand = "<AgentUpdateParameters><FeaturesPack />" +
                    "<RequiredAgentOperation><SelectFeatureOperation>RemoveClassic</SelectFeatureOperation></RequiredAgentOperation>" +
                    "<Uninstall>0</Uninstall><ReportProgressURL><ReportURL>" + pServer.Url + "/report</ReportURL>" +
                    "<ProxyAddress /><ProxyPort /></ReportProgressURL><GeneratePackStateFile>0</GeneratePackStateFile></AgentUpdateParameters>";
                File.WriteAllText(szCommandFile, szCommand);
                try
                {
                    // The report's post reads its timeout from the process-wide config.
                    AgentConfig pConfig = CSingleton<AgentConfig>.CreateInstance();
                    Assert.True(pConfig.LoadConf().Success);
                    Engine pEngine = new Engine();
                    Assert.True(pEngine.Init(pConfig, null).Success);
                    Engine.RequiredAgentActionAfterFeatureChange eOperation = Engine.RequiredAgentActionAfterFeatureChange.eNoAction;
                    ReportProgressParameters pReportProgress = null;
                    Assert.True(pEngine.AnalysisAgentUpdateModuleParamSchema(szCommandFile, ref eOperation, ref pReportProgress));
                    // RemoveClassic alone analyses to eRestartWorker.
                    Assert.Equal(Engine.RequiredAgentActionAfterFeatureChange.eRestartWorker, eOperation);

                    Assert.True(pEngine.ApplyDeviceInConfig(eOperation, pReportProgress));
                    // Exactly one request arrives: a POST to the report path plus /snmperrorlog
                    // whose body begins with the configuration-changed message.
                    Assert.StartsWith("POST /report/snmperrorlog Agent configuration has been changed.", Assert.Single(pServer.Requests));
                    Assert.False(File.Exists(szShortcut));
                    Assert.False(KeyExists(UNINSTALL + CLASSIC));

                    // a failed classic removal is not hidden by a successful relay removal
                    DeleteKeys(USER_DATA);
                    // Adds a RemoveP.GFI operation before Uninstall; with UserData now deleted,
                    // the classic part fails and the apply must return false even though the relay
                    // part can succeed.
                    File.WriteAllText(szCommandFile, szCommand.Replace("<Uninstall>", "<RequiredAgentOperation><SelectFeatureOperation>RemoveP.GFI</SelectFeatureOperation></RequiredAgentOperation><Uninstall>"));
                    Assert.True(pEngine.AnalysisAgentUpdateModuleParamSchema(szCommandFile, ref eOperation, ref pReportProgress));
                    Assert.False(pEngine.ApplyDeviceInConfig(eOperation, pReportProgress));
                }
                finally
                {
                    // Restores the config text and reloads the process-wide singleton so its
                    // in-memory settings match the file again.
                    File.WriteAllText(szConfigPath, szOriginalConfig);
                    CSingleton<AgentConfig>.CreateInstance().LoadConf();
                    File.Delete(szCommandFile);
                    File.Delete(szShortcut);
                    DeleteKeys(UNINSTALL + CLASSIC, USER_DATA);
                }
            }
        }
    }
}
