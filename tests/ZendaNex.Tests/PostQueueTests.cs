/*
 * Tests the queue that posts agent messages, using two local HTTP listeners: one acts as the
 * server and one as the relay. Each test builds messages with Message. It then sends them through
 * the running queue with Send, which blocks on the message's finalize callback, or through
 * PostToServer directly. Afterwards it checks the answers and the request lines each listener
 * recorded. FlipToRelay switches the queue to relay mode with the relay network parameters loaded
 * in the constructor. Dispose stops the queue, closes both listeners and reloads the
 * configuration.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Communication;
using Xunit;

namespace ZendaNex.Tests
{
    public class PostQueueTests : IDisposable
    {
        private readonly LocalHttpServer m_Server = new LocalHttpServer();
        private readonly LocalHttpServer m_Relay = new LocalHttpServer();
        private readonly AgentHttpConfig m_Http;
        private readonly PostToServerMsgQ m_Queue = new PostToServerMsgQ();

        public PostQueueTests()
        {
            // The returned HTTP config is kept because FlipToRelay takes the relay network
            // parameters from it.
            m_Http = TestConfig.Load(m_Server.Url, m_Relay.Url);
            Assert.True(m_Queue.Init());
        }

        public void Dispose()
        {
            // The queue is stopped before the listeners it posts to are closed, and Reload runs
            // after every test, including those that change DisableAgent on the shared AgentConfig
            // instance.
            m_Queue.Stop();
            m_Server.Dispose();
            m_Relay.Dispose();
            TestConfig.Reload();
        }

        /// <summary>
        /// A null body makes a GET with no payload, and any other body becomes a UTF-8 POST.
        /// useRelay sets both the relay flag and the flag that appends the relay name, so
        /// "?accountId=ACC1" goes out as "?accountId=ACC1&amp;RdsName=Local%20Relay", even when the
        /// message falls back to the server.
        /// </summary>
        private static HwImplPostStructure Message(string body, bool useRelay)
        {
            HwImplPostStructure message = new HwImplPostStructure();
            message.m_ServletName = ServletListDefinition.AGENT_MESSAGE_SERVLET;
            message.m_UrlTail = "?accountId=ACC1";
            message.m_bPost = body != null;
            message.m_ContentType = "text/plain; charset=utf-8";
            message.m_HandlerData = body == null ? null : Encoding.UTF8.GetBytes(body);
            message.m_bUseRds = useRelay;
            message.m_AddRdsNameToUrlTail = useRelay;
            message.m_ActionDescription = "test message";
            return message;
        }

        /// <summary>
        /// Enqueues the message and waits for its callback; returns the answer and the result.
        /// </summary>
        private Tuple<string, bool> Send(HwImplPostStructure message)
        {
            // The callback runs on the queue's side, so its result is handed back through the
            // event. The 15-second wait fails the test if the callback never fires.
            Tuple<string, bool> result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            message.PostFinalizeOperationDelegate = (answer, ok, sender) =>
            {
                result = Tuple.Create((string)answer, ok);
                done.Set();
                return true;
            };
            Assert.True(m_Queue.Enqueue(message));
            Assert.True(done.WaitOne(15000));
            return result;
        }

        /// <summary>
        /// The setting object is passed by ref and returned, so a test can read m_UseRds afterwards
        /// and flip with it again, as the both-routes-fail test does.
        /// </summary>
        private CurrentServerRDSConf FlipToRelay()
        {
            CurrentServerRDSConf relay = new CurrentServerRDSConf();
            relay.m_UseRds = true;
            relay.CurrentParameters = m_Http.FenbeRexRdsNetworkParameters;
            relay.m_CurrentRdsName = ConfigurationHelper.GetRdsName(CSingleton<AgentConfig>.CreateInstance());
            Assert.True(m_Queue.FlipServerCommunicationSettings(ref relay));
            return relay;
        }

        [Fact]
        public void QueuedPostAndGetReachTheServerAndTheCallbackGetsTheAnswer()
        {
            Assert.True(m_Queue.Start());

            // The default handler answers "ok" followed by the method, path and body, so the
            // expected answer spells out exactly what reached the server.
            Assert.Equal(Tuple.Create("ok POST /agentmsg?accountId=ACC1 hello server", true), Send(Message("hello server", false)));
            Assert.Equal(Tuple.Create("ok GET /agentmsg?accountId=ACC1", true), Send(Message(null, false)));
            Assert.True(m_Queue.Stop());
            // Neither message asked for the relay, so the relay listener must have recorded
            // nothing.
            Assert.Empty(m_Relay.Requests);
        }

        [Fact]
        public void RelayCarriesAllowedMessagesAndFallsBackOnceToTheServer()
        {
            FlipToRelay();
            Assert.True(m_Queue.Start());

            // Relay-routed messages use the /rdsagentmsg path instead of /agentmsg.
            Assert.Equal(Tuple.Create("ok POST /rdsagentmsg?accountId=ACC1&RdsName=Local%20Relay to relay", true), Send(Message("to relay", true)));
            m_Relay.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 503, "relay down");
            // After the relay answers 503, the same message is sent once to the server on the
            // direct path, still carrying the relay name. The relay therefore counts two requests:
            // the one that succeeded and the one that failed.
            Assert.Equal(Tuple.Create("ok POST /agentmsg?accountId=ACC1&RdsName=Local%20Relay fallback", true), Send(Message("fallback", true)));
            Assert.Equal(2, m_Relay.Requests.Length);
            Assert.Single(m_Server.Requests);
        }

        [Fact]
        public void FailedDirectMessageIsSentOnceAndLeavesTheRelayOn()
        {
            FlipToRelay();
            Assert.True(m_Queue.Start());
            // The server now answers every request with 500.
            m_Server.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 500, "server error");

            // A failed direct message yields an empty answer and false, and the single server
            // request shows it is not retried.
            Assert.Equal(Tuple.Create(string.Empty, false), Send(Message("direct", false)));
            Assert.Single(m_Server.Requests);
            // Relay mode is still on after the direct failure, so this message reaches the relay.
            Assert.True(Send(Message("to relay", true)).Item2);
            Assert.Equal(new[] { "POST /rdsagentmsg?accountId=ACC1&RdsName=Local%20Relay to relay" }, m_Relay.Requests);
        }

        [Fact]
        public void RelayIsOffAfterBothRoutesFailAndBackAfterTheNextFlip()
        {
            // This test calls PostToServer synchronously without starting the queue, and
            // CheckAndCopyNewHttpServerUrl is called after each flip before posting.
            CurrentServerRDSConf relay = FlipToRelay();
            m_Queue.CheckAndCopyNewHttpServerUrl();
            m_Relay.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 503, "relay down");
            m_Server.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 500, "server error");
            // With the relay answering 503 and the server 500, the message fails on both routes.
            Assert.False(m_Queue.PostToServer(Message("both fail", true)));

            m_Relay.Handler = m_Server.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 200, "ok");
            // Although this message asks for the relay, it goes to the server path, because the
            // double failure turned relay mode off.
            Assert.True(m_Queue.PostToServer(Message("relay off", true)));
            Assert.Equal("POST /agentmsg?accountId=ACC1&RdsName=Local%20Relay relay off", m_Server.Requests.Last());

            // The caller's setting object still has m_UseRds true, so flipping with it again turns
            // the relay back on, as the next message reaching /rdsagentmsg shows.
            Assert.True(relay.m_UseRds);
            Assert.True(m_Queue.FlipServerCommunicationSettings(ref relay));
            m_Queue.CheckAndCopyNewHttpServerUrl();
            Assert.True(m_Queue.PostToServer(Message("relay back", true)));
            Assert.Equal("POST /rdsagentmsg?accountId=ACC1&RdsName=Local%20Relay relay back", m_Relay.Requests.Last());
        }

        /// <summary>
        /// Each of these DisableAgent values puts the agent into the disabled state.
        /// </summary>
        [Theory]
        [InlineData("y")]
        [InlineData("Yes")]
        [InlineData("1")]
        public void DisabledAgentDropsMessagesUnlessForced(string disableAgent)
        {
            CSingleton<AgentConfig>.CreateInstance().m_AgentCommunication.m_oAgentSettingsConfig.DisableAgent = disableAgent;
            Assert.True(m_Queue.Start());
            bool droppedCalledBack = false;
            HwImplPostStructure dropped = Message("dropped", false);
            dropped.PostFinalizeOperationDelegate = (answer, ok, sender) => droppedCalledBack = true;
            // Enqueue still accepts the message while the agent is disabled, but the message is
            // neither sent nor called back.
            Assert.True(m_Queue.Enqueue(dropped));
            HwImplPostStructure forced = Message("forced", false);
            forced.m_bForceSendRequestInDisableAgentState = true;

            // Only a message marked to be forced in the disabled state is posted, so the server's
            // single request is the forced one.
            Assert.True(Send(forced).Item2);
            Assert.Equal(new[] { "POST /agentmsg?accountId=ACC1 forced" }, m_Server.Requests);
            Assert.False(droppedCalledBack);
        }

        /// <summary>
        /// 202 is a success status in HTTP, yet it fails here just like 404: only 200 is accepted,
        /// and the body "not taken" is not passed on as the answer.
        /// </summary>
        [Theory]
        [InlineData(202)]
        [InlineData(404)]
        public void AnswerOtherThan200FailsWithAnEmptyAnswer(int status)
        {
            Assert.True(m_Queue.Start());
            m_Server.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, status, "not taken");

            Assert.Equal(Tuple.Create(string.Empty, false), Send(Message("hello", false)));
            // A failed answer is not retried.
            Assert.Single(m_Server.Requests);
        }
    }
}
