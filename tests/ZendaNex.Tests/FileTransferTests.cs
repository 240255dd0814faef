/*
 * Tests file downloads, uploads and embedded-service downloads through two helpers, the
 * transaction path created by TransactionFileFactory and the older DownloadFileHelper, against two
 * local HTTP servers wired in as the server and relay (Rds) URLs. The constructor fills a
 * name-to-content map and a temp folder; the default server handler serves those contents, or
 * answers "ok " plus the request line when the name is unknown, so a saved file shows which URL
 * was requested. Each test builds a command, runs it with an AutoResetEvent as the stop signal,
 * and checks the result, the files left in the folder and the recorded requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FenbeRex.AgentObjectsManager.Helpers;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.TransactionFileHelper;
using Xunit;

namespace ZendaNex.Tests
{
    public class FileTransferTests : IDisposable
    {
        private readonly LocalHttpServer m_Server = new LocalHttpServer();
        private readonly LocalHttpServer m_Relay = new LocalHttpServer();
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own folder and pair
        /// of servers.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "zendanex-transfer-" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> m_Files = new Dictionary<string, string>();

        public FileTransferTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Files["pkg.bin"] = "package-bytes-123";
            // The checksum file holds lowercase hex plus CRLF, and the good download must still
            // verify, so the trailing line break has to be tolerated.
            m_Files["pkg.bin.MD5"] = Md5("package-bytes-123") + "\r\n";
            m_Files["bad.bin"] = "tampered-bytes";
            // The checksum is of other bytes, so verifying bad.bin must fail with SAHW_ERR_MD5.
            m_Files["bad.bin.MD5"] = Md5("original-bytes");
            // Serves the files above under /download/<name> after 100 ms (past a timeout of 10 taken as ms); "short.bin"
            // announces more bytes than it sends.
            m_Server.Handler = (ctx, line) =>
            {
                Thread.Sleep(100);
                // Only download paths shrink to a bare name; any other path, e.g.
                // "/rdsgetEmbeddedServicesInstallation", stays whole, misses the map and gets the
                // echo reply.
                string name = ctx.Request.Url.AbsolutePath.Replace("/download/", string.Empty);
                if (name == "short.bin")
                {
                    LocalHttpServer.Answer(ctx, 200, "12345", 20);
                }
                else
                {
                    // The "ok " plus request-line reply lets a test read the requested URL back
                    // from the saved file.
                    LocalHttpServer.Answer(ctx, 200, m_Files.ContainsKey(name) ? m_Files[name] : "ok " + line);
                }
            };
        }

        public void Dispose()
        {
            m_Server.Dispose();
            m_Relay.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Lowercase hex of the UTF-8 bytes' MD5 with BitConverter's dashes removed, 32 characters,
        /// matching the form written to the .MD5 files.
        /// </summary>
        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// One retry, timeout 10, both URLs set, account ACC1 and service "svc A" 1.2 on win64;
        /// these feed the embedded-service query strings checked below.
        /// </summary>
        private TransactionFileCommand Command(TransactionFileCommand.eActionType action, string name)
        {
            TransactionFileCommand command = new TransactionFileCommand();
            command.ActionType = action;
            command.FileName = name;
            command.TargetPath = Path.Combine(m_Folder, name);
            command.DownloadFileRetries = 1;
            command.DownloadFileTimeOut = 10;
            command.FenbeRexServerNetworkParameters = new NetworkParameters { URL = m_Server.Url };
            command.FenbeRexRdsNetworkParameters = new NetworkParameters { URL = m_Relay.Url };
            command.m_AccountId = "ACC1";
            command.EmbeddedServiceInformation = new EmbeddedServiceInformation { Name = "svc A", EmbeddedServiceVersion = "1.2" };
            command.EmbeddedServicePlatformType = TransactionFileCommand.eEmbeddedServicePlatformType.win64;
            return command;
        }

        /// <summary>
        /// When stop is true the event starts signalled, which the helpers take as a stop request
        /// before downloading.
        /// </summary>
        private FenbeRex.ZendaNex.Error.Error Run(TransactionFileCommand command, bool stop = false)
        {
            return new TransactionFileFactory().CreateInstance().TransactionFileManager(new AutoResetEvent(stop), command);
        }

        /// <summary>
        /// The older command gets empty relay parameters, so only the server URL is set.
        /// </summary>
        private bool RunOld(string name, string target, bool stop = false)
        {
            DowLoadFileCommand command = new DowLoadFileCommand();
            command.DownloadFileName = name;
            command.TargetPath = Path.Combine(m_Folder, target);
            command.DownloadFileRetries = 1;
            command.DownloadFileTimeOut = 10;
            command.FenbeRexServerNetworkParameters = new NetworkParameters { URL = m_Server.Url };
            command.FenbeRexRdsNetworkParameters = new NetworkParameters();
            return new DownloadFileHelper().DownloadFileManager(new AutoResetEvent(stop), command);
        }

        /// <summary>
        /// Subclasses the older helper only to reach GenerateFileSignatureMD5 from a test.
        /// </summary>
        private class OldHelper : DownloadFileHelper
        {
            public bool Md5Of(string path, ref string md5) { return GenerateFileSignatureMD5(path, ref md5); }
        }

        /// <summary>
        /// The only test that waits: every file download (both helpers) first waits 0-59 s at random, and only a
        /// stop event cuts that wait short, which then skips the download. So the four downloads run at once.
        /// </summary>
        [Fact]
        public void DownloadsWaitThenKeepOnlyFilesWithTheAnnouncedSizeAndMd5()
        {
            Task<FenbeRex.ZendaNex.Error.Error> good = Task.Run(() => Run(Command(TransactionFileCommand.eActionType.DownloadFile, "pkg.bin")));
            Task<FenbeRex.ZendaNex.Error.Error> tampered = Task.Run(() => Run(Command(TransactionFileCommand.eActionType.DownloadFile, "bad.bin")));
            Task<bool> oldGood = Task.Run(() => RunOld("pkg.bin", "old-pkg.bin"));
            Task<bool> oldShort = Task.Run(() => RunOld("short.bin", "old-short.bin"));
            // Seventy seconds leaves room for the longest wait plus the transfers.
            Assert.True(Task.WaitAll(new Task[] { good, tampered, oldGood, oldShort }, 70000));

            Assert.True(good.Result.Success);
            Assert.Equal("package-bytes-123", File.ReadAllText(Path.Combine(m_Folder, "pkg.bin")));
            Assert.Equal(eSAEnumerationsError.SAHW_ERR_MD5, tampered.Result.FenbeRexError);
            Assert.True(oldGood.Result);
            Assert.Equal("package-bytes-123", File.ReadAllText(Path.Combine(m_Folder, "old-pkg.bin")));
            Assert.False(oldShort.Result);
            // Only the two verified files remain, so the tampered and the short downloads were
            // deleted rather than left in place.
            Assert.Equal(new[] { "old-pkg.bin", "pkg.bin" }, Directory.GetFiles(m_Folder).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void StopBeforeADownloadFailsItWithoutRetrying()
        {
            TransactionFileCommand command = Command(TransactionFileCommand.eActionType.DownloadFile, "pkg.bin");
            // Two retries are configured, yet the signalled event ends both runs before any
            // request, as the empty request list shows.
            command.DownloadFileRetries = 2;
            Assert.False(Run(command, true).Success);
            Assert.False(RunOld("pkg.bin", "old-pkg.bin", true));
            Assert.Empty(m_Server.Requests);
        }

        [Fact]
        public void Md5OfAFileLeavesTheFileFree()
        {
            string path = Path.Combine(m_Folder, "pkg.bin");
            File.WriteAllText(path, "package-bytes-123");
            string md5 = null;
            Assert.True(new OldHelper().Md5Of(path, ref md5));
            Assert.Equal(Md5("package-bytes-123"), md5);
            // Overwriting would throw if the hash had kept the file open, so reaching the end of
            // the test is the check.
            File.WriteAllText(path, "replaced");
        }

        [Fact]
        public void ParametersLogPutsTheRelayOnItsOwnLineWhenTheServerHasNone()
        {
            // A unique file name marks where this run's entries begin in the shared log.
            TransactionFileCommand command = Command(TransactionFileCommand.eActionType.DownloadFile, Guid.NewGuid().ToString("N"));
            // Both commands have an empty server address, the case in which the relay line must
            // start on its own line after the heading.
            command.FenbeRexServerNetworkParameters = new NetworkParameters();
            DowLoadFileCommand old = new DowLoadFileCommand { FenbeRexServerNetworkParameters = new NetworkParameters(), FenbeRexRdsNetworkParameters = new NetworkParameters() };
            Assert.True(command.PrintDownloadParametersLogInformation().Success);
            Assert.True(old.PrintDownloadParametersLogInformation());
            string log = Path.Combine(Path.GetDirectoryName(typeof(DownloadFileHelper).Assembly.Location), "logs", "ZendaNex.log");
            // FileShare.ReadWrite lets the log be read while it is still open for writing.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                log = reader.ReadToEnd();
            }
            // From this run's file name onward, the heading, a newline and a tab-indented Rds line
            // must appear exactly twice, once from each helper.
            Assert.Equal(2, Regex.Matches(log.Substring(log.IndexOf(command.FileName)), "server communication parameters" + Environment.NewLine + "\tFenbeRex Rds").Count);
        }

        [Fact]
        public void UploadAndEmbeddedServiceDownloadRunAsTransactions()
        {
            TransactionFileCommand upload = Command(TransactionFileCommand.eActionType.UploadFile, "video.bin");
            File.WriteAllText(upload.TargetPath, "upload-body-123");
            // The upload parameters are appended to the server URL as path and query; progress
            // reports are collected to check the final one.
            upload.UploadUrlParameters = "postvideorecording?accountId=ACC1&id=7";
            List<double> progress = new List<double>();
            upload.ProgressChangedEvent = percent => progress.Add(percent);
            Assert.True(Run(upload).Success);
            // Exactly one POST arrives carrying the upload path, query and file body.
            Assert.Equal(new[] { "POST /postvideorecording?accountId=ACC1&id=7 upload-body-123" }, m_Server.Requests);
            // The last progress report must be 100.
            Assert.Equal(100.0, progress[progress.Count - 1]);

            TransactionFileCommand service = Command(TransactionFileCommand.eActionType.eDownloadEmbeddedServices, "service.zip");
            service.UseFlippingMechanism = true;
            Assert.True(Run(service).Success);
            // The saved file holds the echo of this rds-prefixed request, proving the exact path
            // and query, including the space in the service name sent as %20.
            string request = "GET /rdsgetEmbeddedServicesInstallation?accountId=ACC1&embeddedServiceType=svc%20A&embeddedServiceVersion=1.2&embeddedServiceOs=win64";
            Assert.Equal("ok " + request, File.ReadAllText(service.TargetPath));
        }

        [Fact]
        public void EmbeddedServiceDownloadFallsBackFromTheRelayToTheServer()
        {
            // The relay refuses every request with 404, so the download must fall back to the
            // server.
            m_Relay.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 404, "no such package");
            TransactionFileCommand service = Command(TransactionFileCommand.eActionType.eDownloadEmbeddedServices, "service.zip");
            service.UseFlippingMechanism = true;

            Assert.True(Run(service).Success);
            Assert.Single(m_Relay.Requests);
            // After one relay request, the server receives the same query with the path lacking
            // the rds prefix.
            Assert.Equal(new[] { "GET /getEmbeddedServicesInstallation?accountId=ACC1&embeddedServiceType=svc%20A&embeddedServiceVersion=1.2&embeddedServiceOs=win64" }, m_Server.Requests);
        }

        [Fact]
        public void ShortDownloadIsDeletedAndReported()
        {
            TransactionFileCommand service = Command(TransactionFileCommand.eActionType.eDownloadEmbeddedServices, "service.zip");
            // Every path now gets the body that announces more bytes than it sends.
            m_Server.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 200, "12345", 20);

            Assert.False(Run(service).Success);
            // The partial file must not be left at the target path.
            Assert.False(File.Exists(service.TargetPath));
        }

        [Fact]
        public void TransactionsTimeOutAfterTheConfiguredSeconds()
        {
            // The reply is delayed 2000 ms while both commands allow only 1, so the download and
            // the upload must each fail.
            m_Server.Handler = (ctx, line) => { Thread.Sleep(2000); LocalHttpServer.Answer(ctx, 200, "late"); };
            TransactionFileCommand service = Command(TransactionFileCommand.eActionType.eDownloadEmbeddedServices, "service.zip");
            service.DownloadFileTimeOut = 1;
            Assert.False(Run(service).Success);
            TransactionFileCommand upload = Command(TransactionFileCommand.eActionType.UploadFile, "video.bin");
            File.WriteAllText(upload.TargetPath, "upload-body-123");
            upload.DownloadFileTimeOut = 1;
            Assert.False(Run(upload).Success);
        }
    }
}
