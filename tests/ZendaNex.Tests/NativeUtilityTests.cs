/*
 * Drives native libraries through their managed wrappers and checks them through returned Success
 * flags, callback arguments, files the calls produce and the converter's log. Tests that write
 * shared files (the agent config, the log) restore the file or read only the log text they added.
 * Delegates handed to native code are kept alive with GC.KeepAlive until the native calls are
 * over. Each wrapper follows create, Init, work, Dispose, and calls made before Init are expected
 * to fail.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Configuration.RegistrySettings;
using FenbeRex.ZendaNex.NotificationData;
using FenbeRex.ZendaNex.UnmanagedInterface;
using Xunit;
using ToastEngine = FenbeRex.ZendaNex.UnmanagedInterface.ToastNotificationsEngineUtilities.ToastNotificationsEngineUtilities;

namespace ZendaNex.Tests
{
    /// <summary>
    /// The product's native libraries through their managed wrappers: config converter, toast engine, TeamViewer
    /// wrapper and the utility manager (with the tests' own EchoUtility.dll).
    /// </summary>
    public class NativeUtilityTests
    {
        /// <summary>
        /// The same id goes into the shortcut's AppUserModelID and into each toast call, and the
        /// two must match.
        /// </summary>
        private const string AppId = "com.fenberex.agent";

        [Fact]
        public void SavingTheConfigMirrorsItThroughTheConverter()
        {
            // The log's current length is remembered so that only the text written during this
            // test is searched afterwards.
            string path = AgentConfig.GetFilePath();
            string original = File.ReadAllText(path);
            string log = Path.Combine(Path.GetDirectoryName(path), "..", "logs", "ZendaNex.log");
            long logStart = File.Exists(log) ? new FileInfo(log).Length : 0;
            try
            {
                // A fresh AgentConfig rather than the singleton, so shared in-memory state is not
                // touched. FlushConfig still writes the real file, which finally restores.
                AgentConfig config = new AgentConfig();
                Assert.True(config.LoadConf().Success);
                // Per the log checks below, flushing the config also drives the converter that
                // mirrors the settings into the registry.
                Assert.True(config.FlushConfig().Success);
                Assert.True(AgentSettingToRegistryUtilities.RegistryToAgentConfigFile().Success);
            }
            finally
            {
                File.WriteAllText(path, original);
            }
            string logged;
            // FileShare.ReadWrite lets the file open even while the logger still holds it open for
            // writing.
            using (FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(logStart, SeekOrigin.Begin);
                logged = new StreamReader(stream).ReadToEnd();
            }
            // The converter's leave entry must appear, with none of its failure messages.
            Assert.Contains("SettingsToRegistryWrapper::AgentSettingFronConfigToRegistry - Leave", logged);
            Assert.DoesNotContain("registry wrapper", logged);
            Assert.DoesNotContain("Failed to set agent config file setting to registry", logged);
        }

        /// <summary>
        /// Two cases: a Settings file with no agent config in it, and (null) no file at all at that
        /// path.
        /// </summary>
        [Theory]
        [InlineData("<?xml version=\"1.0\"?>\n<Settings Version=\"1.0\" />")]
        [InlineData(null)]
        public void TheConverterRefusesAPathWithoutAnAgentConfig(string content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                if (content != null)
                {
                    File.WriteAllText(path, content);
                }
                Assert.False(AgentSettingToRegistryUtilities.AgentConfigFileToRegistry(path).Success);
            }
            finally
            {
                // File.Delete does not throw when the file was never written.
                File.Delete(path);
            }
        }

        [Fact]
        public void TheConverterCopiesNothingBeforeInit()
        {
            // Without Init, the converter refuses to copy in either direction.
            using (SettingsToRegistryWrapper converter = new SettingsToRegistryWrapper())
            {
                Assert.False(converter.AgentSettingFronConfigToRegistry(AgentConfig.GetFilePath()).Success);
                Assert.False(converter.RegistryToAgentConfigFile(AgentConfig.GetFilePath()).Success);
            }
        }

        [Fact]
        public void ToastEngineShowsABroadcastAndReportsTheChosenAction()
        {
            string shortcut = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lnk");
            int repliedId = 0;
            string reply = null;
            // The callback gets the command id and a UTF-16 string buffer owned by the native
            // side, so it copies the string out at once.
            ToastEngine.NotificationCallback callback = (id, buffer) => { repliedId = id; reply = Marshal.PtrToStringUni(buffer); };
            BroadcastNotificationData broadcast = new BroadcastNotificationData();
            broadcast.MessageHeader = "IT";
            broadcast.MessageBody = "Maintenance tonight";
            broadcast.ShowMoreButtonValue = "More";
            Assert.True(ToastEngine.IsToastNotificationsSupported());
            Assert.True(ToastEngine.IsRunningWindows8OrGreater());
            using (ToastEngine engine = new ToastEngine())
            {
                try
                {
                    Assert.True(engine.Init());
                    // Installing a shortcut that carries the AppId is what allows toasts to be
                    // shown under that id.
                    Assert.True(engine.InstallShortcutInStartMenu(shortcut, "", @"C:\Agent\Agent.exe", @"C:\Agent", "", 0, true, AppId));
                    Assert.Contains("AppUserModelID=" + AppId, File.ReadAllText(shortcut));

                    // The command id "17" is parsed as a number. The callback has already run when
                    // Show returns, reporting id 17 and "17_More": the id, an underscore and the
                    // ShowMoreButtonValue.
                    Assert.True(engine.ShowInteractiveToastNotification(AppId, "17", broadcast, callback));
                    Assert.Equal(17, repliedId);
                    Assert.Equal("17_More", reply);
                    Assert.True(engine.CloseAllNotifications());
                }
                finally
                {
                    File.Delete(shortcut);
                }
            }
            // Keeps the marshalled delegate from being collected while native code may still call
            // it.
            GC.KeepAlive(callback);
        }

        /// <summary>
        /// Two cases: an engine that was never initialized, and an initialized engine given a
        /// command id that is not numeric.
        /// </summary>
        [Theory]
        [InlineData(false, "17")]
        [InlineData(true, "seventeen")]
        public void ToastIsNotShownBeforeInitOrWithANonNumericId(bool init, string commandId)
        {
            bool called = false;
            ToastEngine.NotificationCallback callback = (id, buffer) => called = true;
            ChatNotificationData chat = new ChatNotificationData();
            chat.MessageBody = "Can we talk?";
            chat.AcceptString = "Accept";
            chat.DenyString = "Deny";
            using (ToastEngine engine = new ToastEngine())
            {
                if (init)
                {
                    Assert.True(engine.Init());
                }
                // Show refuses, and the callback is never called.
                Assert.False(engine.ShowInteractiveToastNotification(AppId, commandId, chat, callback));
            }
            Assert.False(called);
            GC.KeepAlive(callback);
        }

        [Fact]
        public void TeamViewerGivesItsIdAndTakesADecryptedPassword()
        {
            // Encrypted as UTF-16 and decrypted as UTF-8 by the wrapper: the two characters' UTF-16 bytes are
            // the UTF-8 text "abcd".
            string encrypted = null;
            // The encrypted form is what SetTeamViewerPassword expects; the wrapper decrypts it
            // before use.
            Assert.True(new ExamineProxyAvailabilityHelper().EncryptProxyPassword("\u6261\u6463", ref encrypted).Success);
            using (TeamViewerComWrapper teamViewer = new TeamViewerComWrapper())
            {
                Assert.True(teamViewer.Init("agent-token").Success);
                int clientId = 0;
                Assert.True(teamViewer.GetTeamViewerClientID(ref clientId).Success);
                Assert.NotEqual(0, clientId);
                Assert.True(teamViewer.SetTeamViewerPassword(encrypted).Success);

                // The wrapper can be initialized again after Dispose. The using block then
                // disposes it a second time, so Dispose must tolerate repeats.
                teamViewer.Dispose();
                Assert.True(teamViewer.Init("agent-token").Success);
                Assert.True(teamViewer.GetTeamViewerClientID(ref clientId).Success);
            }
        }

        [Fact]
        public void TeamViewerRefusesCallsBeforeInitAndAPasswordItCannotDecrypt()
        {
            using (TeamViewerComWrapper teamViewer = new TeamViewerComWrapper())
            {
                int clientId = 0;
                // Before Init, both calls fail.
                Assert.False(teamViewer.GetTeamViewerClientID(ref clientId).Success);
                Assert.False(teamViewer.SetTeamViewerPassword("c2VjcmV0").Success);
                // Init also fails on an empty token.
                Assert.False(teamViewer.Init("").Success);

                Assert.True(teamViewer.Init("agent-token").Success);
                // After a good Init, a password that is not valid Base64 is still refused.
                Assert.False(teamViewer.SetTeamViewerPassword("not base64!").Success);
            }
        }

        /// <summary>
        /// Runs EchoUtility.dll through the manager; the finish callback gets the result and the thread it ran on.
        /// </summary>
        private static string RunEcho(bool start, ref int finishedOnThread)
        {
            UnmanagedUtilityResources utility = new UnmanagedUtilityResources("EchoUtility.dll");
            ManualResetEventSlim finished = new ManualResetEventSlim();
            string finishedWith = null;
            int threadId = 0;
            // The callback gets a UTF-16 buffer and its length in characters, and it records the
            // thread it ran on.
            UnmanagedUtilityResources.Callback onFinish = (buffer, size) =>
            {
                finishedWith = Marshal.PtrToStringUni(buffer, (int)size);
                threadId = Thread.CurrentThread.ManagedThreadId;
                finished.Set();
            };
            // The handler is attached before CreateInstance so that no finish notification can be
            // missed.
            utility.OnFindhWork += onFinish;
            try
            {
                // Order: CreateInstance, Init with the XML job, then either Start, wait and Stop,
                // or a synchronous Run.
                utility.CreateInstance();
                utility.Init("<Scan>C:\\</Scan>");
                if (start)
                {
                    utility.Start();
                    // Start returns before the work is done, so the test waits up to 10 s for the
                    // finish callback.
                    Assert.True(finished.Wait(10000));
                    utility.Stop();
                }
                else
                {
                    utility.Run();
                }
                // GetResult returns the same text the finish callback got.
                Assert.Equal(finishedWith, utility.GetResult());
            }
            finally
            {
                utility.Dispose();
            }
            GC.KeepAlive(onFinish);
            finishedOnThread = threadId;
            return finishedWith;
        }

        [Fact]
        public void UtilityRunsThroughTheManagerAndReturnsItsResult()
        {
            int threadId = 0;
            // The echo utility wraps its input in a Result element.
            Assert.Equal("<Result><Scan>C:\\</Scan></Result>", RunEcho(false, ref threadId));
        }

        [Fact]
        public void StartRunsTheUtilityOnAThreadOfItsOwn()
        {
            int threadId = 0;
            Assert.Equal("<Result><Scan>C:\\</Scan></Result>", RunEcho(true, ref threadId));
            // With Start, the finish callback runs on a thread other than the caller's.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, threadId);
        }

        [Fact]
        public void AMissingUtilityLibraryRunsNothing()
        {
            bool finished = false;
            UnmanagedUtilityResources.Callback onFinish = (buffer, size) => finished = true;
            UnmanagedUtilityResources utility = new UnmanagedUtilityResources("NoSuchUtility.dll");
            utility.OnFindhWork += onFinish;
            // With the library missing, CreateInstance, Init and Run raise nothing and the
            // callback never fires; only GetResult throws.
            utility.CreateInstance();
            utility.Init("<Scan />");
            utility.Run();
            Assert.False(finished);
            Assert.ThrowsAny<ArgumentException>(() => utility.GetResult());
            utility.Dispose();
            // /proc/self/maps lists the files mapped into the process, so this checks that the
            // manager library is not loaded once Dispose has run.
            Assert.DoesNotContain("UnmanagedUtilitiesManager.dll", File.ReadAllText("/proc/self/maps"));
            GC.KeepAlive(onFinish);
        }
    }
}
