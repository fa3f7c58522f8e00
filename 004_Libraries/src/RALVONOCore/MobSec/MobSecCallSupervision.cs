/*
 * Tracks mobile-security alarms by phone number until the device's voice call arrives.
 * StartSupervision parks each alarm in a TemporaryEventHolder whose one-shot timer waits
 * MobSecVoiceConnectionTimeout seconds. If NotifyIncomingMobSecCall comes first, the holder adds
 * its detail code to the call's history event and stops. If the timer fires first, the holder
 * writes its own history details and has the IMobSecProxy create an event, chosen by how many
 * subscribers the number maps to. A second map records answered calls so that IsActiveMobSecCall
 * and IsRecentMobSecCall can give a number's event ID, and NotifyEndCall clears the active flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace RALVONOCore.MobSec
{
    public class MobSecCallSupervision
    {
        static MobSecCallSupervision s_instance = null;
        static Object s_sync = new Object();

        public static MobSecCallSupervision Instance
        {
            get
            {
                // The lock makes concurrent first accesses create only one instance.
                lock (s_sync)
                {
                    if (s_instance == null)
                        s_instance = new MobSecCallSupervision();
                }
                return s_instance;
            }
        }

        //map CLI <-> created event
        Dictionary<string, TemporaryEventHolder> m_temporaryEventsByCLI = new Dictionary<string, TemporaryEventHolder>();

        /// <summary>
        /// Answered calls per CLI, overwritten on each NotifyIncomingMobSecCall for that CLI. Both
        /// maps are guarded by locking the dictionary itself.
        /// </summary>
        Dictionary<string, MobSecCallInfo> m_activeMobSecCallsByCLI = new Dictionary<string, MobSecCallInfo>();

        /// <summary>
        /// Taken from the first StartSupervision call that passes a non-null proxy; proxies passed
        /// later are ignored, and this one is shared by every new holder.
        /// </summary>
        IMobSecProxy m_proxy;

        MobSecCallSupervision()
        {
        }

        public Guid IsActiveMobSecCall(string cli)
        {
            lock (m_activeMobSecCallsByCLI)
            {
                if (m_activeMobSecCallsByCLI.ContainsKey(cli)
                    && m_activeMobSecCallsByCLI[cli].IsInPI)
                {
                    // Returns the ID only while IsInPI is true, that is, from
                    // NotifyIncomingMobSecCall until NotifyEndCall clears the flag for that event.
                    return m_activeMobSecCallsByCLI[cli].EventID;
                }
            }
            return Guid.Empty;
        }

        public Guid IsRecentMobSecCall(string cli)
        {
            lock (m_activeMobSecCallsByCLI)
            {
                if (m_activeMobSecCallsByCLI.ContainsKey(cli))
                {
                    // Counts from VoiceConnectionTime and ignores IsInPI, so an ended call is
                    // still reported. For example, a call connected 59 minutes ago returns its
                    // event ID, and one connected 60 or more minutes ago returns Guid.Empty.
                    if (DateTime.UtcNow.Subtract(m_activeMobSecCallsByCLI[cli].VoiceConnectionTime).TotalMinutes < 60)
                    {
                        return m_activeMobSecCallsByCLI[cli].EventID;
                    }
                }
            }
            return Guid.Empty;
        }

        //first function called when a mobsec event is received
        public void StartSupervision(string cli, IMobSecProxy proxy, E_SYSTEM_EVENT_CODE mainSec, E_SYSTEM_EVENT_CODE detailSec, string detailPayload, 
            bool createNormalWithoutSpeakListenEventIfTimeout=false)
        {
            if (m_proxy == null)
            {
                m_proxy = proxy;
            }

            lock (m_temporaryEventsByCLI)
            {
                if (!m_temporaryEventsByCLI.ContainsKey(cli))
                {
                    //start supervising and create a new temporary event
                    m_temporaryEventsByCLI.Add(cli, new TemporaryEventHolder(m_proxy, cli, mainSec, detailSec, detailPayload, createNormalWithoutSpeakListenEventIfTimeout));
                }
                else
                {
                    // A holder whose supervision has stopped stays in the map, so a new alarm for
                    // the same CLI replaces it here.
                    if (!m_temporaryEventsByCLI[cli].SupervisionRunning)
                    {
                        //restart a new supervision
                        m_temporaryEventsByCLI[cli] = new TemporaryEventHolder(m_proxy, cli, mainSec, detailSec, detailPayload, createNormalWithoutSpeakListenEventIfTimeout);
                    }
                    else
                    {
                        // A running supervision is left untouched unless the new alarm asks for a
                        // normal event on timeout. In that case the old alarm is finalised at once
                        // through TerminateSupervision, which creates its event, before the new
                        // holder starts. Otherwise the new alarm's codes and payload are dropped.
                        if (createNormalWithoutSpeakListenEventIfTimeout)
                        {
                            //terminate the existing supervision and create a new one
                            m_temporaryEventsByCLI[cli].TerminateSupervision();
                            m_temporaryEventsByCLI[cli] = new TemporaryEventHolder(m_proxy, cli, mainSec, detailSec, detailPayload, createNormalWithoutSpeakListenEventIfTimeout);
                        }
                    }
                }
            }
        }

        public bool IsTemporaryEventWaitingIncomingMobsecCall(string cli)
        {
            lock (m_temporaryEventsByCLI)
            {
                return m_temporaryEventsByCLI.ContainsKey(cli);
            }
        }

        public int NotifyIncomingMobSecCall(string cli, Guid eventGuid)
        {
            lock (m_activeMobSecCallsByCLI)
            {
                // Recorded before the holder is checked, so the call is known as active even when
                // no alarm was waiting.
                m_activeMobSecCallsByCLI[cli] = new MobSecCallInfo(eventGuid);
            }

            E_SYSTEM_EVENT_CODE createdEvent = E_SYSTEM_EVENT_CODE.SEC_MOBSEC;

            lock (m_temporaryEventsByCLI)
            {
                if (m_temporaryEventsByCLI.ContainsKey(cli))
                {
                    TemporaryEventHolder holder = m_temporaryEventsByCLI[cli];
                    // A holder whose timer already fired has created its own event, so the call
                    // then gets the plain SEC_MOBSEC code and no detail is written.
                    if (holder.SupervisionRunning)
                    {
                        createdEvent = holder.MainSec;
                        holder.StoreHistoryDetails(eventGuid);
                    }
                    holder.StopSupervision();
                }
            }

            return (int)createdEvent;
        }

        public void NotifyEndCall(Guid eventGuid)
        {
            try
            {
                KeyValuePair<string, MobSecCallInfo> callInfo;
                lock (m_activeMobSecCallsByCLI)
                {
                    // FirstOrDefault yields a default pair with a null key and null value when no
                    // call has this event ID; the comparison below detects that case.
                    callInfo = m_activeMobSecCallsByCLI.FirstOrDefault(kvp => kvp.Value.EventID == eventGuid);
                }

                if (!callInfo.Equals(new KeyValuePair<string, MobSecCallInfo>()))
                {
                    // Clears IsInPI only. The entry stays, so IsRecentMobSecCall keeps returning
                    // the event ID for up to 60 minutes after the connection.
                    callInfo.Value.IsInPI = false;
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Container to remember the call active on PI for long time
    /// </summary>
    class MobSecCallInfo
    {
        public Guid EventID { get; private set; }

        public bool IsInPI { get; set; }

        public DateTime VoiceConnectionTime { get; private set; }

        public MobSecCallInfo(Guid eventID)
        {
            this.EventID = eventID;
            // Stored in UTC to match the DateTime.UtcNow comparison in IsRecentMobSecCall.
            this.VoiceConnectionTime = DateTime.UtcNow;
            this.IsInPI = true;
        }
    }

    /// <summary>
    /// Container to remember temporary a blind event 
    /// </summary>
    public class TemporaryEventHolder
    {
        System.Timers.Timer m_timer;
        public bool SupervisionRunning { get; private set; }

        E_SYSTEM_EVENT_CODE m_mainSec = E_SYSTEM_EVENT_CODE.SEC_UNDEFINED_ALARM;
        E_SYSTEM_EVENT_CODE m_detailSec = E_SYSTEM_EVENT_CODE.SEC_UNDEFINED_ALARM;
        string m_detailPayload = String.Empty;
        string m_cli = String.Empty;

        IMobSecProxy m_proxy;

        bool m_createNormalWithoutSpeakListenEventIfTimeout;

        public E_SYSTEM_EVENT_CODE MainSec { get { return m_mainSec; } }

        public TemporaryEventHolder(IMobSecProxy proxy, string cli, E_SYSTEM_EVENT_CODE mainSec, E_SYSTEM_EVENT_CODE detailSec, string detailPayload,
            bool createNormalWithoutSpeakListenEventIfTimeout)
        {
            this.SupervisionRunning = true;
            this.m_createNormalWithoutSpeakListenEventIfTimeout = createNormalWithoutSpeakListenEventIfTimeout;

            m_mainSec = mainSec;
            m_detailSec = detailSec;
            m_detailPayload = detailPayload;
            m_cli = cli;
            m_proxy = proxy;

            // The configured timeout is in seconds and Timer takes milliseconds, so 30 gives 30000
            // ms. The timer starts in the constructor, so creating a holder starts the wait.
            m_timer = new System.Timers.Timer(CTIServerConfig.CTIConfiguration.Instance.MobSecVoiceConnectionTimeout * 1000);
            m_timer.Elapsed += new ElapsedEventHandler(tm_Elapsed);
            m_timer.AutoReset = false; //only one time
            m_timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires, or synchronously from
        /// TerminateSupervision. The handler never reads e1, which lets that caller pass null.
        /// </summary>
        void tm_Elapsed(object sender, ElapsedEventArgs e1)
        {
            try
            {
                // Stopping first marks the holder as finished, so a later NotifyIncomingMobSecCall
                // no longer writes details or takes MainSec.
                StopSupervision();
                List<Guid> subsIds = RALVONOCore.DB.RalvonoDB.GetMobSecRelatedSubscribers(m_cli);
                Guid historyEventID = Guid.NewGuid();
                // A fresh history event receives the main code with an empty payload, then the
                // detail code with its payload.
                m_proxy.WriteHistoryDetail(historyEventID, (int)m_mainSec, "");
                m_proxy.WriteHistoryDetail(historyEventID, (int)m_detailSec, m_detailPayload);

                E_SYSTEM_EVENT_CODE indicatedModesMainSec = m_mainSec;
                // Unless a normal event was requested, the event is raised as a missing phone
                // call, and the last argument asks for speak-and-listen mode.
                if (!m_createNormalWithoutSpeakListenEventIfTimeout)
                    indicatedModesMainSec = E_SYSTEM_EVENT_CODE.SEC_MOBSEC_MISSING_PHONE_CALL;

                // Zero subscribers creates an event keyed by number only, one subscriber creates
                // it for that subscriber, and two or more create a multiple-subscriber event.
                switch (subsIds.Count)
                {
                    case 0: //anonymous or unkown in RALVONO: we must check
                        m_proxy.CreateEventOnPI(historyEventID, (int)indicatedModesMainSec, m_cli, RALVONOCore.DB.RalvonoDB.GetDBFormattedCLI(m_cli),
                            !m_createNormalWithoutSpeakListenEventIfTimeout /* mode 1 = speak & listen */ );
                        break;
                    case 1: //normal case: 1 phone related to 1 subscriber
                        m_proxy.CreateEventOnPI(historyEventID, subsIds[0], (int)indicatedModesMainSec, RALVONOCore.DB.RalvonoDB.GetDBFormattedCLI(m_cli), m_cli,
                            !m_createNormalWithoutSpeakListenEventIfTimeout /* mode 1 = speak & listen */ );
                        break;
                    default: //2 or more subscriber: multiple risk
                        m_proxy.CreateMultipleSubscriberEventOnPI(historyEventID, (int)indicatedModesMainSec, RALVONOCore.DB.RalvonoDB.GetDBFormattedCLI(m_cli),
                            m_cli, !m_createNormalWithoutSpeakListenEventIfTimeout /* mode 1 = speak & listen */ );
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
        }

        public void StopSupervision()
        {
            m_timer.Stop();
            SupervisionRunning = false;
        }

        /// <summary>
        /// Runs the full timeout handling now on the caller's thread, so the event is created even
        /// though the timer has not elapsed.
        /// </summary>
        public void TerminateSupervision()
        {
            tm_Elapsed(this, null);
        }

        public void StoreHistoryDetails(Guid eventGuid)
        {
            // Adds only the detail code to the call's existing history event; the main code is
            // returned to the caller of NotifyIncomingMobSecCall instead.
            m_proxy.WriteHistoryDetail(eventGuid, (int)m_detailSec, m_detailPayload);
        }
    }
}
