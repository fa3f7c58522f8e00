/*
 * Tests the MobSec call supervision singleton and the unifying of phone numbers for the database.
 * A recording proxy takes the place of IMobSecProxy, logs each call it receives as a string, and
 * signals when an event-creating method runs, so timeout tests can wait for it. Supervision state
 * and CTIConfiguration are process-wide singletons, so each test sets the configuration it relies
 * on and uses its own phone numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CTIServerConfig;
using RALVONOCore;
using RALVONOCore.DB;
using RALVONOCore.MobSec;
using Xunit;

namespace CarePhone.Tests
{
    public class RALVONOCoreTests
    {
        private class RecordingProxy : IMobSecProxy
        {
            /// <summary>
            /// The supervision thread writes this list and the test thread reads it, so Record adds
            /// entries under a lock on the list.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// The three event-creating methods set this event and WriteHistoryDetail does not, so
            /// waiting on it waits for an actual event.
            /// </summary>
            public readonly ManualResetEvent EventCreated = new ManualResetEvent(false);
            public bool IsOnline() { return true; }
            public void CreateEventOnPI(Guid eventGuid, Guid subscriberGuid, int SEC, string dbFormattedCLI, string simPhoneNumber, bool forceSL) { Record("subscriber " + (E_SYSTEM_EVENT_CODE)SEC); EventCreated.Set(); }
            public void CreateEventOnPI(Guid eventGuid, int SEC, string columnInfo, string dbFormattedCLI, bool forceSL) { Record("anonymous " + (E_SYSTEM_EVENT_CODE)SEC + " " + dbFormattedCLI + " " + forceSL); EventCreated.Set(); }
            public void CreateMultipleSubscriberEventOnPI(Guid eventGuid, int SEC, string dbFormattedCLI, string receivedCLI, bool forceSL) { Record("multiple " + (E_SYSTEM_EVENT_CODE)SEC); EventCreated.Set(); }
            public void WriteHistoryDetail(Guid eventGuid, int SEC, string payload) { Record("detail " + (E_SYSTEM_EVENT_CODE)SEC + " " + payload); }
            public bool IsEventInUpperList(Guid eventGuid) { return false; }
            private void Record(string call) { lock (Calls) Calls.Add(call); }
        }

        [Fact]
        public void MobSecSupervisionCreatesAMissingCallEventAfterTheTimeout()
        {
            CTIConfiguration.Instance.MobSecVoiceConnectionTimeout = 1;
            CTIConfiguration.Instance.SQLServerInstance = "localhost,1";
            RecordingProxy proxy = new RecordingProxy();

            MobSecCallSupervision.Instance.StartSupervision("+4917011", proxy, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, "payload");
            Assert.True(MobSecCallSupervision.Instance.IsTemporaryEventWaitingIncomingMobsecCall("+4917011"));

            // The wait allows up to 60 seconds for the one-unit timeout set above to fire.
            Assert.True(proxy.EventCreated.WaitOne(TimeSpan.FromSeconds(60)));
            // The expected order is a detail with an empty payload, then a detail with the
            // payload, then an anonymous missing-call event with the number stripped of its plus
            // and forceSL true.
            Assert.Equal(new[] { "detail SEC_MOBSEC ", "detail SEC_MOBSEC payload", "anonymous SEC_MOBSEC_MISSING_PHONE_CALL 4917011 True" }, proxy.Calls);
        }

        [Fact]
        public void IncomingMobSecCallStopsTheSupervision()
        {
            CTIConfiguration.Instance.MobSecVoiceConnectionTimeout = 1;
            RecordingProxy proxy = new RecordingProxy();
            Guid callEvent = Guid.NewGuid();

            MobSecCallSupervision.Instance.StartSupervision("+4917022", proxy, E_SYSTEM_EVENT_CODE.SEC_MOBSEC_MISSING_PHONE_CALL, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, "payload");
            int sec = MobSecCallSupervision.Instance.NotifyIncomingMobSecCall("+4917022", callEvent);

            Assert.Equal((int)E_SYSTEM_EVENT_CODE.SEC_MOBSEC_MISSING_PHONE_CALL, sec);
            Assert.Equal(callEvent, MobSecCallSupervision.Instance.IsActiveMobSecCall("+4917022"));
            // No event arrives within two seconds, although the timeout is one, so the incoming
            // call stopped the pending event.
            Assert.False(proxy.EventCreated.WaitOne(TimeSpan.FromSeconds(2)));

            MobSecCallSupervision.Instance.NotifyEndCall(callEvent);
            // After NotifyEndCall the call is no longer active, but it is still reported as
            // recent.
            Assert.Equal(Guid.Empty, MobSecCallSupervision.Instance.IsActiveMobSecCall("+4917022"));
            Assert.Equal(callEvent, MobSecCallSupervision.Instance.IsRecentMobSecCall("+4917022"));
            Assert.Equal((int)E_SYSTEM_EVENT_CODE.SEC_MOBSEC, MobSecCallSupervision.Instance.NotifyIncomingMobSecCall("+4917033", Guid.NewGuid()));
        }

        [Fact]
        public void CallsNotifiedFromSeveralThreadsAreAllKept()
        {
            Dictionary<string, Guid> calls = Enumerable.Range(0, 5000).ToDictionary(i => "+4917" + i, i => Guid.NewGuid());

            calls.AsParallel().WithDegreeOfParallelism(4).ForAll(call =>
            {
                MobSecCallSupervision.Instance.NotifyIncomingMobSecCall(call.Key, call.Value);
                // Ending a random unknown GUID must leave every call registered in parallel
                // untouched.
                MobSecCallSupervision.Instance.NotifyEndCall(Guid.NewGuid());
            });

            // Each number must still map to its own GUID, so no registration was lost while
            // threads ran at the same time.
            Assert.All(calls, call => Assert.Equal(call.Value, MobSecCallSupervision.Instance.IsActiveMobSecCall(call.Key)));
        }

        [Fact]
        public void PhoneNumbersAreUnifiedWithTheConfiguredCountryCode()
        {
            CTIConfiguration.Instance.SMSCountryCode = "+49";
            CTIConfiguration.Instance.SMSIsIPModem = true;
            // With country code +49 and the IP modem on, national numbers get a 0 prefix and
            // foreign numbers get 00. The SIP trunk helper also strips spaces, slashes and dashes.
            Assert.Equal("0301234567", PhoneNumberHelpers.GetUnifiedCliForDb("+49301234567"));
            Assert.Equal("0301234567", PhoneNumberHelpers.GetUnifiedCliForDb("0049301234567"));
            Assert.Equal("0041441234567", PhoneNumberHelpers.GetUnifiedCliForDb("+41441234567"));
            Assert.Equal("0301234567", RalvonoDB.GetDBFormattedCliForSipTrunks("+49 30/123-4567"));

            CTIConfiguration.Instance.SMSIsIPModem = false;
            // With the IP modem off, the same national number keeps its country code as 0049.
            Assert.Equal("0049301234567", PhoneNumberHelpers.GetUnifiedCliForDb("+49301234567"));
        }
    }
}
