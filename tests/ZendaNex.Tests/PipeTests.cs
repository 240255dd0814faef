/*
 * Connects pairs of named-pipe endpoints within one process and passes messages both ways. The
 * endpoints are the popup utilities, the communication wrapper with its data object type, and the
 * raw unmanaged pipe utility. Connect runs the blocking server creation on a task while the client
 * connects. The last tests send bare length prefixes, or feed the asynchronous reader from a file
 * one byte at a time, to show that a message is delivered only when its full length arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.ZendaNex.UnmanagedInterface.NamePipeDataObject;
using Xunit;
using AsynchronousPipe = FenbeRex.ZendaNex.UnmanagedInterface.NamePipeAsynchronousWrapper.NamePipeAsynchronousWrapper;

namespace ZendaNex.Tests
{
    /// <summary>
    /// Named pipes between two endpoints of this process, through the pipe stand-in in FenbeRexUnmangedUtilities.dll.
    /// </summary>
    public class PipeTests
    {
        private static string NewPipeName()
        {
            // A fresh GUID per test keeps parallel tests from opening the same pipe.
            return @"\\.\pipe\ZendaNexTests_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The server blocks until the client connects, so it waits on a task of its own.
        /// </summary>
        private static void Connect(Func<bool> createServer, Func<bool> connectClient)
        {
            Task<bool> server = Task.Run(createServer);
            Assert.True(connectClient());
            // Both sides must succeed, and the server must finish within 10 seconds.
            Assert.True(server.Wait(10000) && server.Result);
        }

        [Fact]
        public void PopupMessageGoesOneWayAndTheAnswerComesBack()
        {
            string pipe = NewPipeName();
            using (LaunchPopupUtility agent = new LaunchPopupUtility())
            using (LaunchPopupUtility popup = new LaunchPopupUtility())
            {
                // The expectations below show that the second text becomes the popup's body, the
                // last becomes its header, and "true" turns on RTL.
                Assert.True(agent.Init(pipe, "Broadcast", "Please save your work", "Notify", "true", "OK", "IT"));
                // The popup is initialised with only the pipe name; its message fields come from
                // what it receives.
                Assert.True(popup.Init(pipe));
                // Here the agent hosts the pipe. In the reboot test the popup hosts it, so either
                // side can be the server.
                Connect(agent.CreatePipeServer, popup.ConnectToPipeServer);

                Assert.True(agent.BroadcastMessage());
                Assert.True(popup.ReceiveMessage());
                Assert.Equal("Please save your work", popup.MessageBody);
                Assert.Equal("IT", popup.MessageHeader);
                Assert.True(popup.RTL);

                // The answer travels back over the same pipe, in the opposite direction.
                popup.ClientResponse = "OK";
                Assert.True(popup.BroadcastMessage());
                Assert.True(agent.ReceiveMessage());
                Assert.Equal("OK", agent.ClientResponse);
            }
        }

        [Fact]
        public void RebootPromptCarriesItsFormLayout()
        {
            string pipe = NewPipeName();
            using (LaunchRebootPopupUtility agent = new LaunchRebootPopupUtility())
            using (LaunchRebootPopupUtility popup = new LaunchRebootPopupUtility())
            {
                Assert.True(agent.Init(pipe, "Reboot", "Updates need a restart", "", "false", "", "IT"));
                // The layout is changed after Init and before the broadcast, and the message still
                // carries the changed values.
                agent.RebootFormVaues.RebootNowString = "Restart now";
                agent.RebootFormVaues.TotalWindowDurationTime = 30;
                Assert.True(popup.Init(pipe));
                Connect(popup.CreatePipeServer, agent.ConnectToPipeServer);

                Assert.True(agent.BroadcastMessage());
                Assert.True(popup.ReceiveMessage());
                Assert.Equal("Updates need a restart", popup.MessageBody);
                Assert.Equal("Restart now", popup.RebootFormVaues.RebootNowString);
                Assert.Equal(30, popup.RebootFormVaues.TotalWindowDurationTime);
            }
        }

        [Fact]
        public void PatchManagementRequestAndReplyCrossThePipe()
        {
            string pipe = NewPipeName();
            using (NamePipeCommunicationWrapper service = new NamePipeCommunicationWrapper())
            using (NamePipeCommunicationWrapper worker = new NamePipeCommunicationWrapper())
            {
                // Both ends are initialised with the same data object type, which is used to read
                // incoming messages back into that type.
                Assert.True(service.Init(pipe, typeof(PatchManagementNamePipeDataObject)).Success);
                Assert.True(worker.Init(pipe, typeof(PatchManagementNamePipeDataObject)).Success);
                Connect(() => service.CreatePipeServer().Success, () => worker.ConnectToPipeServer().Success);

                PatchManagementNamePipeDataObject request = new PatchManagementNamePipeDataObject();
                // The expectations show that the relay address and port arrive unchanged and that
                // the last argument ends up as DownloadPatchesFromInternet false.
                request.Init(true, true, "scan.xml", "relay.local", 1070, false);
                Assert.True(service.BroadcastMessage(request).Success);
                BaseNamePipeDataObject received = null;
                Assert.True(worker.ReceiveMessage(ref received).Success);
                // The cast holds because the received object is read back as the type given to
                // Init.
                PatchManagementNamePipeDataObject job = (PatchManagementNamePipeDataObject)received;
                Assert.Equal("relay.local", job.PatchManagementRelayServerAddress);
                Assert.Equal(1070, job.PatchManagementRelayServerPort);
                Assert.False(job.DownloadPatchesFromInternet);

                job.CurrentStatus = "Done";
                job.ResultData = new PatchManagementNamePipeResultData();
                job.ResultData.IsPatchManagementScanMissingPatchesSucceeded = true;
                Assert.True(worker.BroadcastMessage(job).Success);
                BaseNamePipeDataObject reply = null;
                Assert.True(service.ReceiveMessage(ref reply).Success);
                Assert.Equal("Done", reply.CurrentStatus);
                Assert.True(((PatchManagementNamePipeDataObject)reply).ResultData.IsPatchManagementScanMissingPatchesSucceeded);
            }
        }

        [Fact]
        public void AnEmptyPipeNameOpensNoPipe()
        {
            using (NamePipeCommunicationWrapper endpoint = new NamePipeCommunicationWrapper())
            using (LaunchPopupUtility popup = new LaunchPopupUtility())
            {
                // Init accepts an empty name; the failure appears only when a pipe is created or
                // connected.
                Assert.True(endpoint.Init("", typeof(PatchManagementNamePipeDataObject)).Success);
                Assert.False(endpoint.CreatePipeServer().Success);
                Assert.False(endpoint.ConnectToPipeServer().Success);

                Assert.True(popup.Init(""));
                Assert.False(popup.CreatePipeServer());
            }
        }

        [Fact]
        public void ConnectingFailsWhenNoServerAppearsWithinTheAttempts()
        {
            using (NamePipeCommunicationWrapper client = new NamePipeCommunicationWrapper())
            {
                Assert.True(client.Init(NewPipeName(), typeof(PatchManagementNamePipeDataObject)).Success);
                // With no server listening under this name, the connect attempt fails instead of
                // blocking.
                Assert.False(client.ConnectToPipeServer().Success);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        public void AZeroOrNegativeLengthPrefixYieldsNoMessage(int length)
        {
            string pipe = NewPipeName();
            // The raw utility is used to write a bare length prefix with no message after it.
            UnmanagedNamePipeUtility utility = new UnmanagedNamePipeUtility();
            IntPtr client = IntPtr.Zero;
            IntPtr prefix = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                using (NamePipeCommunicationWrapper server = new NamePipeCommunicationWrapper())
                {
                    Assert.True(server.Init(pipe, typeof(PatchManagementNamePipeDataObject)).Success);
                    Assert.True(utility.Init().Success);
                    Assert.True(utility.CreateNamePipeUnmanagedObject(ref client).Success);
                    Connect(() => server.CreatePipeServer().Success, () => utility.ConnectToPipeServer(client, pipe, 20).Success);

                    Marshal.WriteInt32(prefix, length);
                    // Only the four prefix bytes are sent.
                    Assert.True(utility.WriteToPipe(client, prefix, sizeof(int)).Success);
                    BaseNamePipeDataObject received = null;
                    // A length of 0 or -1 yields a failed receive and leaves received null.
                    Assert.False(server.ReceiveMessage(ref received).Success);
                    Assert.Null(received);
                }
            }
            finally
            {
                // Cleanup runs even when an assert fails, freeing the prefix buffer and then
                // releasing the unmanaged client object.
                Marshal.FreeHGlobal(prefix);
                utility.DeletePipe(client);
                utility.ReleaseResources(client);
                utility.Dispose();
            }
        }

        /// <summary>
        /// The asynchronous endpoint reading a file that ends where the pipe closes (Mono wraps no native pipe handle);
        /// each asynchronous read gets one byte, as a pipe may deliver the length prefix in pieces.
        /// </summary>
        private class FileEndpoint : AsynchronousPipe
        {
            private class OneByteReads : FileStream
            {
                /// <summary>
                /// The last constructor argument opens the file for asynchronous I/O, which
                /// BeginRead is used with.
                /// </summary>
                public OneByteReads(string path) : base(path, FileMode.Open, FileAccess.Read, FileShare.Read, 2048, true) { }

                public override IAsyncResult BeginRead(byte[] array, int offset, int count, AsyncCallback callback, object state)
                {
                    // The requested count is replaced by 1, so every read returns at most a single
                    // byte.
                    return base.BeginRead(array, offset, 1, callback, state);
                }
            }

            public FileEndpoint(string path)
            {
                // Assigning the wrapper's stream makes StartReadFromPipe read from the file
                // instead of from a pipe.
                m_NamePipeStream = new OneByteReads(path);
            }
        }

        [Theory]
        [InlineData(260)]
        [InlineData(6)]
        public void AMessageIsDeliveredOnlyWhenAllOfItArrives(int sentBytes)
        {
            string path = Path.GetTempFileName();
            byte[] sent = new byte[sentBytes];
            // The first four bytes hold the length 256 in the machine's byte order, and the rest
            // stays zero. With 260 bytes the whole 256-byte message follows the prefix; with 6
            // bytes only 2 of its bytes follow.
            Array.Copy(BitConverter.GetBytes(256), sent, Math.Min(4, sentBytes));
            List<byte[]> received = new List<byte[]>();
            ManualResetEventSlim ended = new ManualResetEventSlim();
            try
            {
                File.WriteAllBytes(path, sent);
                using (FileEndpoint endpoint = new FileEndpoint(path))
                {
                    // The handler records every buffer; a null buffer marks the end of the stream.
                    endpoint.OnBufferReceivedEvent += buffer => { received.Add(buffer); if (buffer == null) ended.Set(); };
                    endpoint.StartReadFromPipe();
                    Assert.True(ended.Wait(10000));
                }
            }
            finally
            {
                File.Delete(path);
            }
            // With 260 bytes, one zeroed 256-byte message arrives and is followed by null. With 6
            // bytes, the partial message is never delivered, and only null arrives.
            Assert.Equal(sentBytes == 260 ? new byte[][] { new byte[256], null } : new byte[][] { null }, received);
        }
    }
}
