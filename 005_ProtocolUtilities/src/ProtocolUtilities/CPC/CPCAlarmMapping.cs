/*
 * Translates a numeric CPC alarm type into a RALVONOCore system event code and, through an out
 * flag named speech, tells the caller whether that event is spoken. The whole job is one switch
 * with no state, so the same input always yields the same code and flag. Several input numbers
 * share one event code, sometimes with opposite speech flags. Any number without a case becomes
 * CPC_UNKNOWN_MESSAGE, with speech left true. Supporting a new alarm type means adding a case
 * here; nothing else in the method has to change.
 */
namespace ProtocolUtilities.CPC
{
    /// <summary>
    /// Holds only the mapping method and no fields, so it is called without an instance.
    /// </summary>
    public static class CPCAlarmMapping
    {
        /// <summary>
        /// Returns the event code for iAlarmType and always assigns speech before returning, as an
        /// out parameter requires. Examples: 13 gives CPC_SOS with speech true, 11 gives
        /// CPC_LOW_BATTERY with speech false, and 3 gives CPC_UNKNOWN_MESSAGE with speech true.
        /// </summary>
        public static RALVONOCore.E_SYSTEM_EVENT_CODE MapCPCEventCode(int iAlarmType, out bool speech)
        {
            // AUTRE_EVENT is only a starting value. The switch has a default branch, so every path
            // overwrites it and this value is never returned.
            RALVONOCore.E_SYSTEM_EVENT_CODE eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.AUTRE_EVENT;
            // Speech starts true and each silent case sets it to false. A new case that leaves out
            // the assignment therefore comes out spoken.
            speech = true;
            // Inputs with no case here are 3, 4, 8, 23, 49, 50, 59, 60, 63 to 69, 71 to 79, 92 to
            // 94, 99, 119 to 121, 130 to 143, 146 to 160, 169, 170, every negative number and
            // anything above 178.
            switch (iAlarmType)
            {
                // 0 and 32 both map to FALL_DETECTED with speech true, so the result alone cannot
                // tell them apart.
                case 0:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FALL_DETECTED;
                    break;

                // CPC_MED_OUT from 1 is silent, while CPC_MED_IN from 2 keeps speech on.
                case 1:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_OUT;
                    speech = false;
                    break;

                case 2:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_IN;
                    break;

                // The timeout pair is the other way round from 1 and 2: 5 gives a silent
                // CPC_MED_IN_TIMEOUT, while 6 gives a spoken CPC_MED_OUT_TIMEOUT.
                case 5:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_IN_TIMEOUT;
                    speech = false;
                    break;

                // 6, 15, 46 and 85 all yield CPC_MED_OUT_TIMEOUT, and none of them clears speech.
                case 6:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_OUT_TIMEOUT;
                    break;

                // 7 and 9 are silent, and 8 between them has no case, so it falls to the default.
                case 7:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_SENSORS_FALSE_MEASURE;
                    speech = false;
                    break;

                case 9:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_GLUCOSE_LEVEL;
                    speech = false;
                    break;

                // 10, 55 and 86 all map to CPC_ACTIVATION_BIS with speech true.
                case 10:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_ACTIVATION_BIS;
                    break;

                // 11, 17 and 24 all map to CPC_LOW_BATTERY, each with speech false.
                case 11:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_LOW_BATTERY;
                    speech = false;
                    break;

                case 12:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_BAD_GPS_POSITION;
                    speech = false;
                    break;

                // In the run from 10 to 22, only 10, 13, 14, 15 and 19 keep speech true; every
                // other case in that stretch is silent.
                case 13:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_SOS;
                    break;

                // CPC_SESAME comes from 14 with speech true and from 87 with speech false. Only
                // the flag, not the event code, tells these two inputs apart.
                case 14:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_SESAME;
                    break;

                case 15:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_OUT_TIMEOUT;
                    break;

                case 16:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_PEE_PRESENCE;
                    speech = false;
                    break;

                case 17:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_LOW_BATTERY;
                    speech = false;
                    break;

                case 18:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_EXCRETION_DETECTED;
                    speech = false;
                    break;

                case 19:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_DEVICE_NOT_MOVED;
                    break;

                case 20:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_DEVICE_NOT_OUT_OF_HOME;
                    speech = false;
                    break;

                case 21:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_TEMP_HIGH;
                    speech = false;
                    break;

                case 22:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_OUT_OF_HOME_TIMEOUT;
                    speech = false;
                    break;

                case 24:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_LOW_BATTERY;
                    speech = false;
                    break;

                // 25 and 91 both give CPC_COMPILED_MESSAGE, and both are silent.
                case 25:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_COMPILED_MESSAGE;
                    speech = false;
                    break;

                case 26:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_ALIVE_ALERT;
                    speech = false;
                    break;

                case 27:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_GEOFENCE_EXIT;
                    break;

                // 28, 30 and 45 all give IN_HOME with speech true, while 29 gives TAG_OUT_HOME,
                // also spoken.
                case 28:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IN_HOME;
                    break;

                case 29:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.TAG_OUT_HOME;
                    break;

                case 30:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IN_HOME;
                    break;

                case 31:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_PERIODIC_STATUS_ACK;
                    speech = false;
                    break;

                case 32:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FALL_DETECTED;
                    break;

                // 33 to 36 each give a distinct silent acknowledgement code, and 95 repeats 33's
                // CPC_CALL_REQUEST_ACK.
                case 33:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CALL_REQUEST_ACK;
                    speech = false;
                    break;

                case 34:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CALL_TAG_REQUEST_ACK;
                    speech = false;
                    break;

                case 35:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CALL_AMBIANT_REQUEST_ACK;
                    speech = false;
                    break;

                case 36:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CALL_BIDIRECTIONAL_REQUEST_ACK;
                    speech = false;
                    break;

                case 37:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.TELEMONITORING_END;
                    speech = false;
                    break;

                // 38 keeps speech true although it sits between silent cases 37 and 39.
                case 38:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.BIRAVELO_STOP;
                    break;

                // 39 to 43 each map to a different pulse event, all with speech false.
                case 39:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PULSE_LOW_BEFORE_LOCAL;
                    speech = false;
                    break;

                case 40:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PULSE_LOW_BEFORE_REMOTE;
                    speech = false;
                    break;

                case 41:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PULSE_LOW_BEFORE_SERIOUS;
                    speech = false;
                    break;

                case 42:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PULSE_HIGH_BEFORE_LOCAL;
                    speech = false;
                    break;

                case 43:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PULSE_HIGH_BEFORE_REMOTE;
                    speech = false;
                    break;

                // Every case from 44 to 48 keeps speech true.
                case 44:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_INACTIVITY;
                    break;

                case 45:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IN_HOME;
                    break;

                case 46:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_OUT_TIMEOUT;
                    break;

                case 47:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.VOICE_ENGINE;
                    break;

                // 48 and 54 both produce GEOFENCE_WARNING with speech true.
                case 48:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOFENCE_WARNING;
                    break;

                // The stacked labels share one body, so 51 and 52 both give
                // SERIOUS_TO_REMOTE_ASSISTANT with speech false.
                case 51:
                case 52:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.SERIOUS_TO_REMOTE_ASSISTANT;
                    speech = false;
                    break;

                case 53:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FAINT_DETECTED;
                    break;

                case 54:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOFENCE_WARNING;
                    break;

                case 55:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_ACTIVATION_BIS;
                    break;

                // 56, 57 and 58 keep speech true. 61 and 62 reuse BATTERY_BAD and BATTERY_DEAD
                // with speech false, so only the flag separates 56 from 61 and 57 from 62.
                case 56:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.BATTERY_BAD;
                    break;

                case 57:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.BATTERY_DEAD;
                    break;

                case 58:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.SENSOR_DEAD;
                    break;

                case 61:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.BATTERY_BAD;
                    speech = false;
                    break;

                case 62:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.BATTERY_DEAD;
                    speech = false;
                    break;

                // 70 stands alone between the unmapped ranges 63 to 69 and 71 to 79.
                case 70:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.END_OF_FOLLOWING;
                    speech = false;
                    break;

                // 80 to 84 each map to their own code and all clear speech.
                case 80:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_COMMAND_ACK;
                    speech = false;
                    break;

                case 81:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CONFIG_POSITION_ACK;
                    speech = false;
                    break;

                case 82:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CONFIG_SENSORS_ACK;
                    speech = false;
                    break;

                case 83:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MICRO_CONFIG_IGNORED;
                    speech = false;
                    break;

                case 84:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MICRO_CONFIG_TIMEOUT;
                    speech = false;
                    break;

                case 85:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_MED_OUT_TIMEOUT;
                    break;

                case 86:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_ACTIVATION_BIS;
                    break;

                case 87:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_SESAME;
                    speech = false;
                    break;

                // 88 and 90 keep speech true, with 89 silent between them. 90 and 96 both give
                // MEDICATION_FROM_REMOTE_ASSISTANT, spoken.
                case 88:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.HOLD_AS_BACKUP;
                    break;

                case 89:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PLUGGED_FOR_SYNC;
                    speech = false;
                    break;

                case 90:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.MEDICATION_FROM_REMOTE_ASSISTANT;
                    break;

                case 91:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_COMPILED_MESSAGE;
                    speech = false;
                    break;

                case 95:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_CALL_REQUEST_ACK;
                    speech = false;
                    break;

                case 96:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.MEDICATION_FROM_REMOTE_ASSISTANT;
                    break;

                // From 97 upward every case clears speech, so the only spoken result for an input
                // of 97 or more is the unknown default.
                case 97:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.ACTIVITY_MODE_INACTIVE;
                    speech = false;
                    break;

                case 98:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.ACTIVITY_MODE_ACTIVE;
                    speech = false;
                    break;

                // 100 to 105 map in order to the NERVY state events, all silent.
                case 100:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.NEW_NERVY_STATE;
                    speech = false;
                    break;

                case 101:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.NEW_NERVY_STATE_START;
                    speech = false;
                    break;

                case 102:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.NEW_NERVY_STATE_STOP;
                    speech = false;
                    break;

                case 103:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.NEW_NERVY_STATE_RESTART;
                    speech = false;
                    break;

                case 104:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.NERVY_STATE_CHANGED;
                    speech = false;
                    break;

                case 105:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.NERVY_STATE_CHANGED_RESTART;
                    speech = false;
                    break;

                case 106:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PERPLEX_MODE_RECEIVED;
                    speech = false;
                    break;

                case 107:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.OUT_OF_IRVEA;
                    speech = false;
                    break;

                case 108:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IN_IRVEA;
                    speech = false;
                    break;

                case 109:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GOOD_LUCK_FOLLOW;
                    speech = false;
                    break;

                // 110 to 117 map in order to the GEOMODE events, all silent.
                case 110:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_ACTIVE;
                    speech = false;
                    break;

                case 111:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_INACTIVE;
                    speech = false;
                    break;

                case 112:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_SELECTED;
                    speech = false;
                    break;

                case 113:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_UNSELECTED;
                    speech = false;
                    break;

                case 114:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_INCOMING_WITH_APP;
                    speech = false;
                    break;

                case 115:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_INCOMING_WITHOUT_APP;
                    speech = false;
                    break;

                case 116:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_WARNING_INCOMING_WITH_APP;
                    speech = false;
                    break;

                case 117:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.GEOMODE_WARNING_INCOMING_WITHOUT_APP;
                    speech = false;
                    break;

                case 118:
                    // 118 is the last case of its run; 119 to 121 fall to the default.
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.TRACEUR_TAG_3G_RECONSTRUIT;
                    speech = false;
                    break;

                // 127, 128 and 129 repeat the events of 122, 123 and 124 through stacked labels,
                // while 125 and 126 stand alone.
                case 122:
                case 127:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_ABSENCE_ON;
                    speech = false;
                    break;

                case 123:
                case 128:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.DOOR_OPENING_ON;
                    speech = false;
                    break;

                case 124:
                case 129:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.UNUSUAL_ACTIVITY;
                    speech = false;
                    break;

                case 125:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FIDGETING_ON;
                    speech = false;
                    break;

                case 126:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IRREGULAR_NIGHT_ACTIVITY_ON;
                    speech = false;
                    break;

                // 144 and 145 are the only mapped inputs between 130 and 160.
                case 144:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.EVENT_ENGRAISSE_CHUTE_IN;
                    speech = false;
                    break;

                case 145:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FALL_IN;
                    speech = false;
                    break;

                // 161 to 168 give the OFF events and 171 to 178 the ON_ACK events in the same
                // subject order. So input n in the first block pairs with n plus 10 in the second,
                // for example 161 with 171 for door opening.
                case 161:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.DOOR_OPENING_OFF;
                    speech = false;
                    break;

                case 162:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_ABSENCE_OFF;
                    speech = false;
                    break;

                case 163:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_WAKING_OFF;
                    speech = false;
                    break;

                case 164:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_STILL_OFF;
                    speech = false;
                    break;

                case 165:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IRREGULAR_ACTIVITY_OFF;
                    speech = false;
                    break;

                case 166:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.UNUSUAL_ACTIVITY_OFF;
                    speech = false;
                    break;

                case 167:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FIDGETING_OFF;
                    speech = false;
                    break;

                case 168:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IRREGULAR_NIGHT_ACTIVITY_OFF;
                    speech = false;
                    break;

                case 171:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.DOOR_OPENING_ON_ACK;
                    speech = false;
                    break;

                case 172:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_ABSENCE_ON_ACK;
                    speech = false;
                    break;

                case 173:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_WAKING_ON_ACK;
                    speech = false;
                    break;

                case 174:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.PROLONGED_STILL_ON_ACK;
                    speech = false;
                    break;

                case 175:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IRREGULAR_ACTIVITY_ON_ACK;
                    speech = false;
                    break;

                case 176:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.UNUSUAL_ACTIVITY_ON_ACK;
                    speech = false;
                    break;

                case 177:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.FIDGETING_ON_ACK;
                    speech = false;
                    break;

                case 178:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.IRREGULAR_NIGHT_ACTIVITY_ON_ACK;
                    speech = false;
                    break;

                // Any other value, negative ones included, yields CPC_UNKNOWN_MESSAGE and leaves
                // speech true, so unrecognised alarms are not silenced.
                default:
                    eventcode = RALVONOCore.E_SYSTEM_EVENT_CODE.CPC_UNKNOWN_MESSAGE;
                    break;
            }

            // Single exit: exactly one branch above has set eventcode.
            return eventcode;
        }
    }
}
