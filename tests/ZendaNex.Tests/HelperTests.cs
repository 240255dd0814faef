/*
 * Runs the agent's managed helper code through xUnit tests. The helpers covered are line breaking,
 * XML deserialization, MAC-address checks, TLS selection, control-character cleanup in strings,
 * objects and XML, timer changes, error recording, singletons and factories, a multicast listener
 * and a guarded dictionary. Most helpers return a result object whose Success the tests check, and
 * hand outputs back through ref parameters. Tests that touch process-wide state
 * (ServicePointManager.SecurityProtocol, the AgentConfig singleton) put it back in finally or
 * before asserting, so later tests see the shipped values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Heplers;
using FenbeRex.ZendaNex.PasswordServicesWizard.Communication;
using Xunit;
using ZError = FenbeRex.ZendaNex.Error.Error;

namespace ZendaNex.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Expected strings are written with "|" and turned into the platform newline, because the
        /// breaking helper emits Environment.NewLine.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// In C# source "\\n" is a literal backslash and n, not a newline. Text without any
        /// separator comes back unchanged. Otherwise each piece is trimmed and followed by a
        /// newline, the last one too: " a \n b " gives "a", NL, "b", NL. Mixed "\n", "&lt;br&gt;"
        /// and "&lt;br/&gt;" markers are split in the order they appear.
        /// </summary>
        [Theory]
        [InlineData("plain", "plain")]
        [InlineData(" a \\n b ", "a|b|")]
        [InlineData("a<br>b<br/>c", "a|b|c|")]
        [InlineData("a\\nb<br/>c<br>d\\ne", "a|b|c|d|e|")]
        public void LinesAreBrokenAtEachSeparatorInOrder(string a_Text, string a_Expected)
        {
            // The result arrives only through the ref argument, so the starting value does not
            // matter.
            string lines = null;
            ManagedToolLib.BreakLinesInString(a_Text, ref lines);
            Assert.Equal(a_Expected.Replace("|", NL), lines);
        }

        [Fact]
        public void PasswordServiceMessageIsBrokenIntoLinesWhenRead()
        {
            // The tags are escaped in the XML, so after unescaping actionMessage holds real "<br>"
            // and "<br/>" markers, which come back broken into lines.
            PasswordServiceMainJsonObject reply = ManagedToolLib.DeSerializeStringToObject<PasswordServiceMainJsonObject>(
                "<PasswordServiceMainJsonObject><userName>joe</userName><actionMessage>Password changed.&lt;br&gt;Log in again.&lt;br/&gt;Bye</actionMessage></PasswordServiceMainJsonObject>");
            Assert.Equal("joe", reply.userName);
            Assert.Equal("Password changed." + NL + "Log in again." + NL + "Bye" + NL, reply.actionMessage);
            // A root element of another name yields null rather than an exception.
            Assert.Null(ManagedToolLib.DeSerializeStringToObject<PasswordServiceMainJsonObject>("<Other/>"));
        }

        /// <summary>
        /// The return value says whether the check could run at all; isMac carries the verdict.
        /// Null text fails the call and leaves isMac false.
        /// </summary>
        [Theory]
        [InlineData("00-1A-2B-3C-4D-5E", "-", true, true)]
        [InlineData("Dell Inc.", "-", true, false)]
        [InlineData(null, "-", false, false)]
        public void MacAddressStringsAreRecognised(string a_Text, string a_Separator, bool a_Success, bool a_IsMac)
        {
            bool isMac = false;
            Assert.Equal(a_Success, new ManagedToolLib().VerifyStringAsMacAddress(a_Text, a_Separator, ref isMac));
            Assert.Equal(a_IsMac, isMac);
        }

        [Fact]
        public void SecurityProtocolLeavesOutSsl3AndTlsBelow12()
        {
            // SecurityProtocol is process-wide, so the old value is saved and restored before
            // asserting. A failing assert then cannot leak the change into other tests.
            SecurityProtocolType old = ServicePointManager.SecurityProtocol;
            ManagedToolLib.SetSecurityProtocol();
            SecurityProtocolType set = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = old;
            // Masking to the four SSL/TLS flags ignores any other flags set, such as newer TLS
            // versions; among these four only Tls12 may remain.
            Assert.Equal(SecurityProtocolType.Tls12, set & (SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12));
        }

        [Fact]
        public void AgentDisabledFollowsTheLoadedConfig()
        {
            // The singleton is shared by the whole test process, so finally reloads it to undo the
            // in-memory DisableAgent change.
            AgentConfig singleton = CSingleton<AgentConfig>.CreateInstance();
            try
            {
                Assert.True(singleton.LoadConf().Success);
                Assert.False(ManagedToolLib.IsAgentDisabled());
                // No file is written: IsAgentDisabled reads the live singleton, so setting the
                // field in memory is enough to flip it.
                singleton.m_AgentCommunication.m_oAgentSettingsConfig.DisableAgent = "yes";
                Assert.True(ManagedToolLib.IsAgentDisabled());
            }
            finally
            {
                singleton.LoadConf();
            }
        }

        [Fact]
        public void StringsAreFormattedAndCleanedOfControlChars()
        {
            string format = null;
            int count = 0;
            // Each "%s" becomes the next numbered placeholder: "Hi %s, at %s" gives "Hi {0}, at
            // {1}" with a count of 2.
            string message = "Hi %s, at %s";
            Assert.True(StringManipulation.ConvertMsgAnsiToNetStrings(ref message, ref format, new[] { "%s" }, ref count).Success);
            Assert.Equal("Hi {0}, at {1}", format);
            Assert.Equal(2, count);

            // A string holding a tab is reported (found becomes true) and emptied entirely, not
            // just stripped of the tab.
            string text = "a\tb";
            bool found = false;
            Assert.True(StringManipulation.CheckForStringControlCharactersUsingString(ref text, ref found).Success);
            Assert.True(found);
            Assert.Equal(string.Empty, text);

            // The array is cleaned in place: "bad\n" becomes empty, while "ok" and the empty
            // string stay, so joining with "," gives "ok,,".
            string[] values = { "ok", "bad\n", "" };
            Assert.True(StringManipulation.CheckForStringControlCharactersUsingStringArray(values, "Section", "Field").Success);
            Assert.Equal("ok,,", StringManipulation.StringArrayToString(values, ","));
        }

        /// <summary>
        /// Covers the kinds of members the section cleaner meets: a public string field, a
        /// protected string field, a string-array field, and a property that exposes the protected
        /// field.
        /// </summary>
        private class Section
        {
            public string Name = "disk\u0001";
            protected string Vendor = "acme";
            public string[] Tags = { "a", "b\r" };
            public string VendorValue { get { return Vendor; } }
        }

        [Fact]
        public void XmlAndSectionsAreCleanedOfControlChars()
        {
            // Two instances check that the cleaner walks every element of the array, not just the
            // first.
            Section[] sections = { new Section(), new Section() };
            Assert.True(XmlHelper.FixInventorySectionWithArraysStrings(sections).Success);
            Assert.Equal("", sections[1].Name);
            Assert.Equal("acme", sections[1].VendorValue);
            Assert.Equal(new[] { "a", "" }, sections[0].Tags);

            // &#9; and &#1; put control characters into an attribute value and an element's text.
            byte[] buffer = Encoding.UTF8.GetBytes("<r a=\"x&#9;y\" b=\"ok\"><t>fine</t><u>bad&#1;</u></r>");
            Assert.True(XmlHelper.CleanXmlFromControlChars(ref buffer).Success);
            // The cleaned buffer comes back as UTF-16 (Encoding.Unicode) even though UTF-8 went
            // in. Values holding control characters are emptied; the others are kept as they were.
            Assert.Equal("<r a=\"\" b=\"ok\"><t>fine</t><u></u></r>", Encoding.Unicode.GetString(buffer));

            // Unclosed XML makes the call fail and sets the buffer to null.
            buffer = Encoding.UTF8.GetBytes("<r>");
            Assert.False(XmlHelper.CleanXmlFromControlChars(ref buffer).Success);
            Assert.Null(buffer);
        }

        [Fact]
        public void TimerSettingsChangeOnlyOnALiveTimerWithValidTimes()
        {
            using (ManualResetEvent fired = new ManualResetEvent(false))
            {
                // The timer starts disarmed (Infinite due time and period), so only the change
                // below can make it fire.
                Timer timer = new Timer(s => fired.Set(), null, Timeout.Infinite, Timeout.Infinite);
                // A due time of 10 ms with a period of -1 ms fires the timer once.
                Assert.True(TimerWarpper.TimerChangeSetting(timer, TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(-1)));
                Assert.True(fired.WaitOne(5000));
                // A negative due time other than -1 is refused with false instead of an exception.
                Assert.False(TimerWarpper.TimerChangeSetting(timer, TimeSpan.FromMilliseconds(-5), TimeSpan.Zero));
                timer.Dispose();
                // Changing a disposed timer also returns false rather than throwing.
                Assert.False(TimerWarpper.TimerChangeSetting(timer, TimeSpan.Zero, TimeSpan.Zero));
            }
        }

        [Fact]
        public void FirstErrorWinsUntilReset()
        {
            // A fresh error counts as success and reports the success text.
            ZError error = new ZError();
            Assert.Equal("The operation completed successfully", error.BuildErrorReport());
            // Only the first SetError is kept: the later exception changes neither the description
            // nor the reported code, until Reset clears both.
            error.SetError(eSAEnumerationsError.SAHW_ERR_CANT_FIND_HANDLER, "first");
            error.SetError(new IOException("second"));
            Assert.False(error.Success);
            Assert.Equal("first", error.FenbeRexErrorDescription);
            Assert.Contains("SAHW_ERR_CANT_FIND_HANDLER", error.BuildErrorReport());
            error.Reset();
            Assert.True(error.Success);
        }

        /// <summary>
        /// The private constructor shows that CSingleton can create a type with no public
        /// constructor.
        /// </summary>
        private class Counter
        {
            private Counter() { }
        }

        public class Product
        {
        }

        [Fact]
        public void SingletonsAndFactoriesHandOutInstances()
        {
            // CSingleton hands out one instance per type, so both calls return the same object.
            Assert.Same(CSingleton<Counter>.CreateInstance(), CSingleton<Counter>.CreateInstance());
            IFactory shared = new Factory<Product>();
            IFactory fresh = new FactoryNoSingleton<Product>();
            // Factory<T> returns the CSingleton<T> instance, while FactoryNoSingleton<T> builds a
            // new object on each Create.
            Assert.Same(shared.Create(), shared.Create());
            Assert.Same(CSingleton<Product>.CreateInstance(), shared.Create());
            Assert.NotSame(fresh.Create(), fresh.Create());
            // Factory's static CreateInstance<T> returns the same object as CSingleton for that
            // type.
            Assert.Same(CSingleton<Factory<Product>>.CreateInstance(), Factory<Product>.CreateInstance<Factory<Product>>());
        }

        [Fact]
        public void ListenerCallsEveryConnectedHandler()
        {
            GlobalListener listener = new GlobalListener();
            // The slots are id, event and data; the data slot is passed by ref, and a handler's
            // write to it lands back in args[2].
            object[] args = { 5L, eSAHWEventID.SAHW_INVENTORY_GENERATION, null };
            // With no handler connected, Invoke returns false.
            Assert.False(listener.Invoke(args));

            List<long> calls = new List<long>();
            GlobalListener.StatusChangedSignature first = (long id, eSAHWEventID op, ref object data) => { calls.Add(id); return false; };
            GlobalListener.StatusChangedSignature second = (long id, eSAHWEventID op, ref object data) => { data = op.ToString(); return true; };
            // Each assignment to the connect property adds a handler rather than replacing the one
            // before, so both run.
            listener.DelegateConnectCallbackHw2Device = first;
            listener.DelegateConnectCallbackHw2Device = second;
            // The first handler returns false and the second true, and Invoke reports true.
            Assert.True(listener.Invoke(args));
            Assert.Equal("SAHW_INVENTORY_GENERATION", args[2]);

            // Assigning to the remove property unsubscribes that handler; only the first remains,
            // and Invoke then returns false.
            listener.DelegateRemoveCallbackHw2Device = second;
            Assert.False(listener.Invoke(args));
            // The first handler ran on both invokes, so it recorded 5 twice.
            Assert.Equal(new[] { 5L, 5L }, calls);
            // The property accepts any delegate type at compile time, but a delegate not matching
            // StatusChangedSignature fails with InvalidCastException.
            Assert.Throws<InvalidCastException>(() => listener.DelegateConnectCallbackHw2Device = new Action(() => { }));
        }

        [Fact]
        public void GuardedDictionaryWorksAsADictionary()
        {
            IDictionary<string, int> guarded = new DictionaryGuard<string, int>();
            guarded.Add("a", 1);
            guarded["b"] = 2;
            // A duplicate Add throws ArgumentException, as a plain Dictionary does.
            Assert.Throws<ArgumentException>(() => guarded.Add("a", 9));
            Assert.True(guarded.Remove("a"));
            int value;
            Assert.True(guarded.TryGetValue("b", out value));
            Assert.Equal(2, value);
            Assert.Equal(new[] { "b" }, guarded.Keys);

            // Keys, Values and the enumerator are snapshots: adding "c" afterwards leaves them
            // unchanged, and MoveNext does not throw the InvalidOperationException a Dictionary
            // enumerator would.
            ICollection<string> keys = guarded.Keys;
            ICollection<int> values = guarded.Values;
            IEnumerator<KeyValuePair<string, int>> entries = guarded.GetEnumerator();
            guarded.Add("c", 3);
            Assert.True(entries.MoveNext());
            Assert.Equal(new[] { "b" }, keys);
            Assert.Equal(new[] { 2 }, values);
        }
    }
}
