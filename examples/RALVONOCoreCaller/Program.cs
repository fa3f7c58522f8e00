/*
 * Drives MobSecCallSupervision with a console proxy. One supervised number gets its incoming call
 * reported. Another never calls, and the program blocks until a create-event callback reaches the
 * proxy or 60 seconds pass. Then it prints how several caller IDs are rewritten for the database
 * and for SIP trunks. Each create-event callback prints its arguments and sets EventCreated, which
 * is what ends the wait.
 */
using System;
using System.Threading;
using RALVONOCore;
using RALVONOCore.DB;
using RALVONOCore.MobSec;

namespace RALVONOCoreCaller
{
    // The caller's MobSec proxy: prints what RALVONOCore asks it to do.
    class PrintingMobSecProxy : IMobSecProxy
    {
        /// <summary>
        /// Starts unset; all three CreateEvent methods set it and nothing resets it, so the first
        /// such callback ends the wait.
        /// </summary>
        public readonly ManualResetEvent EventCreated = new ManualResetEvent(false);

        public bool IsOnline() { return true; }

        public void CreateEventOnPI(Guid eventGuid, Guid subscriberGuid, int SEC, string dbFormattedCLI, string simPhoneNumber, bool forceSL)
        {
            Console.WriteLine("CreateEventOnPI subscriber {0}: {1} cli {2} speak&listen {3}", subscriberGuid, (E_SYSTEM_EVENT_CODE)SEC, dbFormattedCLI, forceSL);
            EventCreated.Set();
        }

        public void CreateEventOnPI(Guid eventGuid, int SEC, string columnInfo, string dbFormattedCLI, bool forceSL)
        {
            Console.WriteLine("CreateEventOnPI: {0} for {1} cli {2} speak&listen {3}", (E_SYSTEM_EVENT_CODE)SEC, columnInfo, dbFormattedCLI, forceSL);
            EventCreated.Set();
        }

        public void CreateMultipleSubscriberEventOnPI(Guid eventGuid, int SEC, string dbFormattedCLI, string receivedCLI, bool forceSL)
        {
            Console.WriteLine("CreateMultipleSubscriberEventOnPI: {0} cli {1}", (E_SYSTEM_EVENT_CODE)SEC, dbFormattedCLI);
            EventCreated.Set();
        }

        /// <summary>
        /// Only prints and does not set EventCreated, so a history write alone does not end the
        /// wait.
        /// </summary>
        public void WriteHistoryDetail(Guid eventGuid, int SEC, string payload)
        {
            Console.WriteLine("WriteHistoryDetail {0}: {1} '{2}'", eventGuid, (E_SYSTEM_EVENT_CODE)SEC, payload);
        }

        /// <summary>
        /// A fixed answer, like IsOnline's fixed true.
        /// </summary>
        public bool IsEventInUpperList(Guid eventGuid) { return false; }
    }

    static class Program
    {
        static void Main()
        {
            PrintingMobSecProxy proxy = new PrintingMobSecProxy();
            Console.WriteLine("voice connection timeout: {0} s", CTIServerConfig.CTIConfiguration.Instance.MobSecVoiceConnectionTimeout);

            // a MobSec alarm whose phone call comes in
            MobSecCallSupervision.Instance.StartSupervision("+491701111111", proxy, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, "alarm data 1");
            Guid callEvent = Guid.NewGuid();
            // The int returned by NotifyIncomingMobSecCall is cast to the enum only to print its
            // name.
            Console.WriteLine("incoming call {0}: event {1}", callEvent, (E_SYSTEM_EVENT_CODE)MobSecCallSupervision.Instance.NotifyIncomingMobSecCall("+491701111111", callEvent));
            Console.WriteLine("active call: {0}", MobSecCallSupervision.Instance.IsActiveMobSecCall("+491701111111"));

            // a MobSec alarm whose phone call never comes
            MobSecCallSupervision.Instance.StartSupervision("+491702222222", proxy, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, E_SYSTEM_EVENT_CODE.SEC_MOBSEC, "alarm data 2");
            Console.WriteLine("waiting for the call from +491702222222...");
            // after the timeout RALVONOCore looks the number up in the database (no server here: it waits for the connection timeout)
            proxy.EventCreated.WaitOne(TimeSpan.FromSeconds(60));

            foreach (string cli in new[] { "+49 30 1234-567", "0049301234567", "+41 44 123 45 67", "030/1234567" })
            {
                // {0,-18} and {1,-15} left-align the first two columns in 18 and 15 characters.
                Console.WriteLine("{0,-18} -> unified {1,-15} -> SIP trunk {2}", cli, PhoneNumberHelpers.GetUnifiedCliForDb(cli), RalvonoDB.GetDBFormattedCliForSipTrunks(cli));
            }
        }
    }
}
