/*
 * Validates, formats and maps values for the RB2000 device protocol. RB2000Data pairs a raw string
 * with a StepType. IsValid checks that raw string against the type's rule, and Format turns it
 * into the device form; each works through a static switch, so callers can use them without an
 * instance. Most digit-only checks go through RB2000DataHelpers.IsValueComposedOfDigits.
 * RB2000DeviceDriverEnum lists the step types and which of them may replace each other.
 * RB2000AlarmMapping turns an event log triple of type, address and additional bytes into a system
 * event code plus a supervision line flag. Format does not call IsValid, so it repairs or
 * substitutes input by itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALVONOCore;
using ProtocolUtilities.common;
using ProtocolUtilities.RB2000.StepTypes;

namespace ProtocolUtilities.RB2000
{
    // This class supply general helpers for RB2000
    public static class RB2000DataHelpers
    {
        /// <summary>
        /// When converting a value to RB200 format,
        /// we remove all non-digit characters.
        ///
        /// Unfortunately, sometimes a negative integer like "-324" is send and characters
        /// like '-', '(' or ')' are stripped off as a result, which  gives an erroneous "324".
        ///
        /// We need to preserve extra characters and need this function to make sure no error hapens on other part of the code.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxNumberOfDigits"></param>
        public static bool IsValueComposedOfDigits(string value, int maxNumberOfDigits)
        {
            // Empty input passes for any maxNumberOfDigits, even 0, before the length check runs,
            // so types validated through this helper accept a blank value.
            if (value == string.Empty) return true;

            // Common cases: check length of string and... that all digits are actually characters
            if (value.Length > maxNumberOfDigits) return false;

            long parsed;
            // long.TryParse is tried only below 19 characters, where any digit string still fits a
            // long; longer strings go straight to the character loop. TryParse accepts a sign or
            // surrounding spaces, so on its own it would pass "-324".
            if ((value.Length < 19) && (!long.TryParse(value, out parsed))) return false;

            foreach (char c in value)
            {
                // This per-character check is what rejects signs, spaces and other symbols: for
                // "-324" TryParse succeeds, but '-' fails here and the method returns false.
                if (!char.IsDigit(c)) return false;
            }

            return true;
        }
    }


    /// <summary>
    /// this class defines all the device driver step types
    /// and which step types are compatible with each other.
    /// </summary>
    public class RB2000DeviceDriverEnum
    {

        /// <summary>
        /// The numbers are the RB2000 step type codes; 10 is not defined, and Nothing (-1) marks no
        /// type. Format passes any type it does not list through unchanged, and IsValidIntern
        /// counts such a type as valid.
        /// </summary>
        public enum StepType
        {
            Nothing = -1,
            ST001_General = 1,
            ST002_PhoneNumer = 2,
            ST003_AudioMessage = 3,
            ST004_BCD = 4,
            ST005_BitField = 5,
            ST006_FufiCode = 6,
            ST007_6DigitsDeviceNumber = 7,
            ST008_12DigitsDeviceNumber = 8,
            ST009_32DigitsDeviceNumber_RBIP = 9,
            ST011_HTS5xAndHTS3100xxBCDFormat = 11,
            ST012_Step80_89SpecificHandling = 12,
            ST013_HTS3000PhoneNumber = 13,
            ST014_FufiCode5DigitsLimited = 14,
            ST015_PinCode = 15,
            ST016_IPAddress = 16,
            ST017_IPTestCall = 17,
            ST018_SIMPinCode = 18,
            ST019_OwnPhoneNumber = 19,
            ST020_ForceProtocolType2DigitsMediaTypeUsed = 20,
            // custom APN string, up to 40 printable characters
            ST021_CustomAPNTypes = 21,
            //Expects an int value (0 - 255)
            ST022_DIPSwitch = 22,
            //Expects an int value (0 - 255)
            ST023_SpecialValue = 23,
            //Expects a ping period in minutes (0 - 1440)
            ST024_ProvisionningServerPing = 24,
            //Expects a port number (1 - 65535)
            ST025_SIPProxyPort = 25,
            //Expects an int value (10-7200)
            ST026_SIPRegisterTimeInterval = 26,
        }

        /// <summary>
        /// The three device number step types that IsStepTypesCompatible lets replace one another.
        /// </summary>
        public static StepType[] DeviceNumberTypes = new RB2000DeviceDriverEnum.StepType[]
        {
            StepType.ST007_6DigitsDeviceNumber,
            StepType.ST008_12DigitsDeviceNumber, 
            StepType.ST009_32DigitsDeviceNumber_RBIP
        };

        /// <summary>
        /// Maps a step type to the types it may be swapped for. All three keys share the same
        /// DeviceNumberTypes array instance, so a change to that array affects every entry. Types
        /// absent from the table are compatible only with themselves.
        /// </summary>
        public static Dictionary<StepType, StepType[]> RelatedTypesTable = new Dictionary<StepType, StepType[]>
            {
                {StepType.ST007_6DigitsDeviceNumber, DeviceNumberTypes},
                {StepType.ST008_12DigitsDeviceNumber, DeviceNumberTypes},
                {StepType.ST009_32DigitsDeviceNumber_RBIP, DeviceNumberTypes}
            };


        /// <summary>
        /// Returns true for identical types. Otherwise it returns true only if originalType is a
        /// key and its array contains desiredType. Example: ST007 to ST009 gives true; ST002 to
        /// ST013 gives false because ST002 has no entry.
        /// </summary>
        public static bool IsStepTypesCompatible(StepType originalType, StepType desiredType)
        {
            if (originalType == desiredType)
            {
                return true;
            }
            else
            {
                return RelatedTypesTable.ContainsKey(originalType) && RelatedTypesTable[originalType].Contains(desiredType);
            }
        }
    }

    /// <summary>
    /// the class is able to convert RB2000 event log entries to system event codes
    /// </summary>
    public class RB2000AlarmMapping
    {
        /// <summary>
        /// RB2000 event log to system event code converter
        /// </summary>
        /// <param name="eType">Event Type</param>
        /// <param name="address">Address</param>
        /// <param name="additional">Additional information</param>
        /// <returns></returns>
        public static E_SYSTEM_EVENT_CODE ConvertToSEC(byte eType, byte address, byte additional)
        {
            // The supervision flag is discarded; the mapping is the same as in the four-argument
            // overload.
            bool notused;
            return ConvertToSEC(eType, address, additional, out notused);
        }

        /// <summary>
        /// RB2000 event log (including additional information) to SEC converter
        /// </summary>
        /// <param name="eType">Event Type</param>
        /// <param name="address">Address</param>
        /// <param name="additional">Additional information</param>
        /// <param name="withSL">SL (Supervision Line) mode active</param>
        /// <returns></returns>
        public static E_SYSTEM_EVENT_CODE ConvertToSEC(byte eType, byte address, byte additional, out bool withSL)
        {
            // Any eType not listed below, and sub-cases that match nothing, return this default
            // with withSL still true.
            E_SYSTEM_EVENT_CODE SEC = E_SYSTEM_EVENT_CODE.SEC_EMERGENCY_GENERAL;
            // withSL starts true; only the cases that set it to false report an event without
            // supervision line mode.
            withSL = true;

            switch (eType)
            {
                case 50:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_MAINS_FAILURE;
                    break;
                case 51:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_BATTERY_DEFECTIVE;
                    withSL = false;
                    if (address == (byte)2)
                    {
                        // At address 2 the low nibble of additional gives an index of 0 to 15.
                        // Additional 0x05 gives 850 + 5 + 10 * (2 & 1) = 855. A zero nibble falls
                        // to SEC_RADIO_BUTTON, with withSL set back to true.
                        int c = additional & 0x0F;
                        if (c > 0 && c <= 25)
                            SEC = (E_SYSTEM_EVENT_CODE)(850 + c + 10 * ((address & 3) & 1));
                        else
                        {
                            SEC = E_SYSTEM_EVENT_CODE.SEC_RADIO_BUTTON;
                            withSL = true;
                        }
                    }
                    break;
                case 53:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_PSTN_LINE_ERROR;
                    withSL = false;
                    break;
                case 54:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_PSTN_LINE_RESTORED;
                    withSL = false;
                    break;
                case 55:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_BATTERY_EMPTY_LAST;
                    withSL = false;
                    break;
                case 57:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_POWER_UP;
                    break;
                case 74:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_ACTIVITY_MONITOR;
                    break;
                case 75:
                    switch (address)
                    {
                        case 0x00:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_FIRE_ALARM;
                            break;
                        case 0x01:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_FIRE_EXTERNAL_INPUT;
                            break;
                        // Addresses other than 0 and 1 report the same fire alarm code as address
                        // 0.
                        default:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_FIRE_ALARM;
                            break;
                    }
                    break;
                case 76:
                    switch (address)
                    {
                        case 0x01:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_INTRUSION_EXTERNAL_INPUT;
                            break;
                        // Addresses 2 and 3 add the low nibble of additional to a base, with no
                        // range check. Additional 0x07 at address 3 gives 297; a zero nibble gives
                        // the bare base, 280 or 290.
                        case 0x02:
                            SEC = (E_SYSTEM_EVENT_CODE)(280 + (additional & 0x0F));
                            break;
                        case 0x03:
                            SEC = (E_SYSTEM_EVENT_CODE)(290 + (additional & 0x0F));
                            break;
                        default:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_INTRUSION_ALARM;
                            break;
                    }
                    break;
                case 73:
                    // Preset so that addresses 4 and above, which hit the empty default below,
                    // still report the emergency button.
                    SEC = E_SYSTEM_EVENT_CODE.SEC_EMERGENCY_BUTTON;
                    switch (address)
                    {
                        case 0x00:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_EMERGENCY_BUTTON;
                            break;
                        case 0x01:
                            SEC = E_SYSTEM_EVENT_CODE.SEC_EXTERNAL_ALARM_INPUT;
                            break;
                        case 0x02:
                        case 0x03:
                        {
                            int errorBase;
                            // The high nibble of additional picks the base code. 0x00 and every
                            // other unlisted nibble (0x10 to 0x30, 0x50 to 0x70, 0x90 and 0xD0 to
                            // 0xF0) use 130.
                            switch (additional & 0xF0)
                            {
                                case 0x40:
                                    errorBase = 230;
                                    break;
                                case 0x80:
                                    errorBase = 460;
                                    break;
                                case 0xC0:
                                    errorBase = 330;
                                    break;
                                default:
                                    errorBase = 130;
                                    break;
                            }
                            int errorCode = additional & 0x0F;
                            // Address 3 adds 10 through its low bit. Example: address 3 with
                            // additional 0x47 gives 230 + 7 + 10 = 247. A zero low nibble gives
                            // the bare base, for example 230.
                            if (errorCode > 0 && errorCode <= 25)
                                SEC = (E_SYSTEM_EVENT_CODE)(errorBase + errorCode + 10 * ((address & 3) & 1));
                            else
                                SEC = (E_SYSTEM_EVENT_CODE)errorBase;
                            break;
                        }
                        default:
                            break;
                    }
                    break;
                case 98:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_PERSONAL_SIGN_IN;
                    break;
                case 99:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_PERSONAL_SIGN_OUT;
                    break;
                case 103:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_MESSAGE_1;
                    break;
                case 104:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_MESSAGE_2;
                    break;
                case 105:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_TECHNICAL_FAULT;
                    withSL = false;
                    break;
                case 112:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_REMOTE_PROG_REQUEST;
                    break;
                case 113:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_SIGN_OUT;
                    break;
                case 114:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_SERVICE_CALL;
                    break;
                case 115:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_REPEATED_ALARM;
                    break;
                case 116:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_TECHNICAL_FAULT_RESOLVED;
                    withSL = false;
                    break;
                case 118:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_COMBINED_ALARM;
                    break;
                case 120:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_RF_ALIVE;
                    // Only address 2 with additional 1 to 10 maps into 1011 to 1020; additional 4
                    // gives 1014. Everything else stays SEC_RF_ALIVE.
                    if (address == 0x02 && additional > 0 && additional <= 10)
                        SEC = (E_SYSTEM_EVENT_CODE)(1010 + additional);
                    break;
                case 121:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_TEST_CALL;
                    withSL = false;
                    break;
                case 122:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_RADIO_JAMMING;
                    withSL = false;
                    break;
                case 123:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_RADIO_ALIVE;
                    withSL = false;
                    // The range test uses the whole additional byte, while the code adds only its
                    // low nibble. Additional 18 (0x12) passes and gives 810 + 2, plus 10 when
                    // address is odd. Additional 0 or above 25 stays SEC_RADIO_ALIVE.
                    if (additional > 0 && additional <= 25)
                        SEC = (E_SYSTEM_EVENT_CODE)(810 + (additional & 0x0F) + 10 * ((address & 3) & 1));
                    else
                        SEC = E_SYSTEM_EVENT_CODE.SEC_RADIO_ALIVE;
                    break;
                case 125:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_REGISTRATION_CALL;
                    withSL = false;
                    break;
                case 128:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_EMERGENCY_GENERAL;
                    withSL = true;
                    if (address == 0x02)  // with forward and reflected power
                    {
                        int statusBase;
                        switch (additional & 0xF0)
                        {
                            case 0x00:
                                statusBase = 1460;
                                break;
                            case 0x10:
                                statusBase = 1300;
                                break;
                            case 0x20:
                                statusBase = 1320;
                                break;
                            case 0x30:
                                statusBase = 1340;
                                break;
                            case 0x40:
                                statusBase = 403;
                                break;
                            case 0x50:
                                statusBase = 1360;
                                break;
                            case 0x60:
                                statusBase = 1380;
                                break;
                            case 0x70:
                                statusBase = 1400;
                                break;
                            case 0x80:
                                statusBase = 1420;
                                break;
                            case 0x90:
                                statusBase = 1440;
                                break;
                            case 0xA0:
                                statusBase = 116;
                                break;
                            default:
                                statusBase = -1;
                                break;
                        }
                        int statusCode = additional & 0x0F;
                        // The high nibble selects a base and a low nibble of 1 to 10 an offset
                        // from it: additional 0x13 gives 1300 + 3 - 1 = 1302. High nibbles 0xB0 to
                        // 0xF0 set the base to -1. That, or a low nibble of 0 or above 10, leaves
                        // SEC_EMERGENCY_GENERAL.
                        if (statusBase >= 0 && statusCode > 0 && statusCode <= 10)
                            SEC = (E_SYSTEM_EVENT_CODE)(statusBase + statusCode - 1);
                    }
                    break;
                case 144:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_TECHNICAL_ALARM;
                    withSL = false;
                    break;
                case 145:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_RESET_ALARM;
                    withSL = false;
                    break;
                case 146:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_GSM_LINE_ERROR;
                    withSL = false;
                    break;
                case 147:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_GSM_LINE_RESTORED;
                    withSL = false;
                    break;
                case 148:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_IP_LINE_ERROR;
                    withSL = false;
                    break;
                case 149:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_IP_LINE_RESTORED;
                    withSL = false;
                    break;
                case 178:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_MAINS_RESTORED;
                    withSL = false;
                    break;
                case 241:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_SIGN_IN;
                    break;
                case 243:
                    SEC = E_SYSTEM_EVENT_CODE.SEC_CONFIRMATION_CALL;
                    break;
                default:
                    break;
            }
            return SEC;
        }
    }


    /// <summary>
    /// a helper class used to handle RB2000 input data. This class gather all the RB2000 data validation and formatting methodes.
    /// </summary>
    public class RB2000Data
    {
        /// <summary>
        /// The same letter that Format returns for several step types when nothing usable remains,
        /// such as an empty phone number or a zero bit field.
        /// </summary>
        public const string UnPairTransmitterCode = "A";

        /// <summary>
        /// value formated properly as a string
        /// </summary>
        private string m_value;
        /// <summary>
        /// Returns the string exactly as passed to the constructor; the device form comes from
        /// Format().
        /// </summary>
        public string Value
        {
            get { return m_value; }
        }

        /// <summary>
        /// the step type of the value
        /// </summary>
        private RB2000DeviceDriverEnum.StepType _type;
        public RB2000DeviceDriverEnum.StepType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Stores value and type without checking or formatting them. value must not be null,
        /// because Format calls string members on it.
        /// </summary>
        public RB2000Data(string value, RB2000DeviceDriverEnum.StepType type)
        {
            m_value = value;
            _type = type;
        }

        /// <summary>
        /// Format value for RB2000
        /// </summary>
        /// <returns>formated string</returns>
        public string Format()
        {
            return Format(this.m_value, this._type);
        }
        /// <summary>
        /// Turns a raw value into the RB2000 form for the given step type. Most cases parse
        /// leniently and fall back to 0, "A" or an empty string on unusable input. ST006 and ST014
        /// instead use Int32.Parse, which throws FormatException on non-numeric text.
        /// </summary>
        public static string Format(string value, RB2000DeviceDriverEnum.StepType type)
        {
            // Angle brackets are removed from every value before any type-specific rule runs, so
            // "<12>" is handled as "12".
            value = value.Replace("<", "");
            value = value.Replace(">", "");
            string ret = "";
            switch (type)
            {
                case RB2000DeviceDriverEnum.StepType.ST001_General:
                    // Blank becomes "0"; any other text passes unchanged.
                    ret = (value == "" ? "0" : value);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST002_PhoneNumer:
                    int length = value.Length;
                    // Keeps digits and B or D in either case, turns '#' into 'E' and drops
                    // everything else, so "+41 (22) #5" becomes "4122E5".
                    for (int i = 0; i < length; ++i)
                    {
                        switch (value[i])
                        {
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                            case 'B':
                            case 'D':
                            case 'b':
                            case 'd':
                                ret += value[i].ToString();
                                break;
                            case '#':
                                ret += "E";
                                break;
                            default:
                                break;
                        }
                    }
                    // Capped at 22 characters through Tools.StringMaxSize; an empty result is sent
                    // as "A".
                    ret = Tools.StringMaxSize(ret, 22);
                    ret = (ret == "" ? "A" : ret);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST003_AudioMessage:
                    ret = value;
                    break;

                case RB2000DeviceDriverEnum.StepType.ST004_BCD:
                    short bcdValue = 0;
                    // A failed parse leaves 0. The "00" format gives at least two digits, and
                    // Substring keeps the first two: "7" becomes "07" and "123" becomes "12".
                    short.TryParse(value, out bcdValue);
                    ret = bcdValue.ToString("00").Substring(0, 2);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST005_BitField:
                    long bitField = 0;
                    long.TryParse(value, out bitField);
                    // Zero, or text that does not parse as a long, yields "A".
                    if (bitField == 0)
                    {
                        ret = "A";
                    }
                    else
                    {
                        // Bits 0 to 9 each add one digit in ascending order: bit j adds j + 1, and
                        // bit 9 adds "0". Higher bits are ignored. Example: 5 (binary 101) gives
                        // "13", and 513 gives "10".
                        for (byte j = 0; j <= 9; j++)
                        {
                            if ((bitField & (1 << j)) != 0)
                            {
                                if (10 == (j + 1)) ret += "0";
                                else ret += (j + 1).ToString();
                            }
                        }
                    }
                    break;

                case RB2000DeviceDriverEnum.StepType.ST006_FufiCode:
                    // The five-digit and eight-digit all-zero forms are kept verbatim, so their
                    // width survives. Blank input, "A" or "a" becomes "A".
                    if (value == "00000" || value == "00000000") ret = value;
                    else if (value == string.Empty || value.Equals("A", System.StringComparison.OrdinalIgnoreCase)) ret = "A";
                    else
                    {
                        value = Tools.StringMaxSize(value, 8);
                        // Int32.Parse allows only leading spaces, so any other non-digit character
                        // raises FormatException here.
                        int fufiCode = Int32.Parse(value, System.Globalization.NumberStyles.AllowLeadingWhite);
                        ret = value;
                        // Non-zero codes are left-padded to 5 digits, or to 8 if longer than 5:
                        // "123" becomes "00123" and "123456" becomes "00123456". Other zero
                        // values, such as "000", pass unpadded.
                        if (fufiCode != 0)
                        {
                            if (ret.Length > 5)
                            {
                                ret = ret.PadLeft(8, '0');
                            }
                            else
                            {
                                ret = ret.PadLeft(5, '0');
                            }
                        }
                        ret = Tools.StringMaxSize(ret, 8);
                    }
                    break;

                case RB2000DeviceDriverEnum.StepType.ST007_6DigitsDeviceNumber:
                    // Capped at 6 characters, parsed and zero-padded to six digits: "42" becomes
                    // "000042", and unparsable text becomes "000000".
                    value = Tools.StringMaxSize(value, 6);
                    int deviceNumber = 0;
                    Int32.TryParse(value, out deviceNumber);
                    ret = deviceNumber.ToString("000000");
                    break;

                case RB2000DeviceDriverEnum.StepType.ST008_12DigitsDeviceNumber:
                    // Capped at 12 characters and reparsed, which drops leading zeros without
                    // padding: "000123" becomes "123", and unparsable text becomes "0".
                    value = Tools.StringMaxSize(value, 12);
                    long longDeviceNumber = 0;
                    long.TryParse(value, out longDeviceNumber);
                    ret = longDeviceNumber.ToString();
                    break;

                case RB2000DeviceDriverEnum.StepType.ST009_32DigitsDeviceNumber_RBIP:
                    // Formatting for this type is delegated to
                    // Type09DeviceNumberLength32Constraints, as its validation is in
                    // IsValidIntern.
                    ret = Type09DeviceNumberLength32Constraints.Format(value);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST011_HTS5xAndHTS3100xxBCDFormat:
                    // Same two-character rule as ST004, but parsed as int. "40000" therefore gives
                    // "40", where the short parse in ST004 fails and gives "00".
                    int bcdValue5x = 0;
                    Int32.TryParse(value, out bcdValue5x);
                    ret = bcdValue5x.ToString("00").Substring(0, 2);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST012_Step80_89SpecificHandling:
                    ret = (value == "" ? "0" : value);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST013_HTS3000PhoneNumber:
                    // Same character filter and 22-character cap as ST002, but an empty result
                    // stays empty instead of becoming "A".
                    for (int i = 0; i < value.Length; ++i)
                    {
                        switch (value[i])
                        {
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                            case 'B':
                            case 'D':
                            case 'b':
                            case 'd':
                                ret += value[i].ToString();
                                break;
                            case '#':
                                ret += "E";
                                break;
                            default:
                                break;
                        }
                    }
                    ret = Tools.StringMaxSize(ret, 22);
                    break;

                case RB2000DeviceDriverEnum.StepType.ST014_FufiCode5DigitsLimited:
                    // Five-digit variant of ST006. Only "00000" is kept verbatim, and blank input
                    // becomes "A". Unlike ST006, the letter "A" is not special-cased.
                    if (value == "00000") ret = value;
                    else if (value == string.Empty) ret = "A";
                    else
                    {
                        value = Tools.StringMaxSize(value, 5);
                        int limitedFufiCode = Int32.Parse(value, System.Globalization.NumberStyles.AllowLeadingWhite);
                        ret = value;
                        if (limitedFufiCode != 0)
                        {
                            // Non-zero values are padded to five digits, so "42" becomes "00042".
                            ret = ret.PadLeft(5, '0');
                        }
                        ret = Tools.StringMaxSize(ret, 5);
                    }
                    break;

                case RB2000DeviceDriverEnum.StepType.ST015_PinCode:
                    value = Tools.StringMaxSize(value, 6);
                    int pin;
                    // A parse that succeeds is zero-padded to six digits ("123" becomes "000123");
                    // one that fails yields an empty string, not a default.
                    if (int.TryParse(value, out pin))
                    {
                        ret = pin.ToString("000000");
                    }
                    else
                    {
                        ret = string.Empty;
                    }
                    break;

                case RB2000DeviceDriverEnum.StepType.ST016_IPAddress:
                    value = Tools.StringMaxSize(value, 12);
                    long ip = 0;
                    long.TryParse(value, out ip);
                    // Twelve-digit decimal form with zero padding: "1" becomes "000000000001", and
                    // unparsable text becomes all zeros.
                    ret = ip.ToString("000000000000");
                    break;

                case RB2000DeviceDriverEnum.StepType.ST017_IPTestCall:
                    value = Tools.StringMaxSize(value, 3);
                    int itc = 0;
                    int.TryParse(value, out itc);
                    // Three digits, zero-padded: "5" becomes "005".
                    ret = itc.ToString("000");
                    break;

                case RB2000DeviceDriverEnum.StepType.ST018_SIMPinCode:
                    ret = Tools.keepOnlyDigits(value);
                    ret = Tools.StringMaxSize(ret, 8);
                    if (ret != string.Empty)
                    {
                        // Padded to at least four characters, so "12" becomes "0012"; an empty
                        // result becomes "A" on the next line.
                        ret = ret.PadLeft(4, '0');
                    }
                    ret = (ret == string.Empty) ? "A" : ret;
                    break;

                case RB2000DeviceDriverEnum.StepType.ST019_OwnPhoneNumber:
                    ret = Tools.keepOnlyDigits(value);
                    ret = Tools.StringMaxSize(ret, 22);
                    // An empty result becomes "A". Unlike ST002, this case has no mapping of '#'
                    // to 'E'.
                    ret = (ret == string.Empty) ? "A" : ret;
                    break;

                // media type, 2 digits
                case RB2000DeviceDriverEnum.StepType.ST020_ForceProtocolType2DigitsMediaTypeUsed:
                    ret = Tools.keepOnlyDigits(value);
                    ret = Tools.StringMaxSize(ret, 2);
                    int mediaType = 0;
                    Int32.TryParse(ret, out mediaType);
                    // The parsed number is written with at least two digits: "7" becomes "07", and
                    // nothing usable becomes "00".
                    ret = mediaType.ToString("00");
                    break;

                case RB2000DeviceDriverEnum.StepType.ST021_CustomAPNTypes:

                    if (value.Length > 40) // only 40 characters are allowed
                    {
                        value = value.Substring(0, 40);
                    }

                    foreach (char c in value)
                    {
                        // Each printable ASCII character becomes its three-digit decimal code, and
                        // other characters are dropped, so "ab" becomes "097098". Forty characters
                        // produce up to 120 digits; nothing left gives "A".
                        if (c >= 32 && c <= 126)  //Fully allowed Chars
                        {
                            ret += ((int)c).ToString("000");
                        }                       
                    }

                    ret = (ret == "") ? "A" : ret;
                    break;

                // DIP SWITCH config values (0-255)
                case RB2000DeviceDriverEnum.StepType.ST022_DIPSwitch:
                    // Blank becomes "0"; other text passes unchanged, and the range is checked
                    // only in IsValidIntern.
                    ret = (value == "") ? "0" : value;
                    break;

                // Special behavior config (0-255)
                case RB2000DeviceDriverEnum.StepType.ST023_SpecialValue:
                    ret = (value == "") ? "0" : value;
                    break;

                case RB2000DeviceDriverEnum.StepType.ST024_ProvisionningServerPing:
                {
                    int parsedPing = 0;
                    int.TryParse(value, out parsedPing);
                    // Out-of-range or unparsable input is sent as "0"; valid minutes pass as plain
                    // decimal.
                    ret = (parsedPing > 1440 || parsedPing < 0) ? "0" : parsedPing.ToString();
                    break;
                }

                case RB2000DeviceDriverEnum.StepType.ST025_SIPProxyPort:
                {
                    int parsedPort = 0;
                    int.TryParse(value, out parsedPort);
                    // Out-of-range or unparsable ports give an empty string, since a failed parse
                    // leaves 0, which is below the minimum of 1.
                    ret = (parsedPort > 65535 || parsedPort < 1) ? "" : parsedPort.ToString();
                    break;
                }

                case RB2000DeviceDriverEnum.StepType.ST026_SIPRegisterTimeInterval:
                {
                    int parsedRegInterval = 0;
                    int.TryParse(value, out parsedRegInterval);
                    // Values outside 10 to 7200, including unparsable ones that leave 0, give an
                    // empty string.
                    ret = (parsedRegInterval > 7200 || parsedRegInterval < 10) ? "" : parsedRegInterval.ToString();
                    break;
                }

                default:
                    // Nothing and any step type without its own case pass unchanged.
                    ret = value;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// some values are forbiden to be sent to RB2000
        /// </summary>
        /// <returns>true if the value can be sent to RB2000, else false</returns>
        public bool IsValid()
        {
            // Checks the raw stored value, not the result of Format.
            return IsValidIntern(m_value, _type);
        }

        /// <summary>
        /// Each rule is checked on the raw string before any of Format's filtering. So "+41 22"
        /// fails for ST002, even though Format would produce "4122". ST003, Nothing and types
        /// without a case return true.
        /// </summary>
        private static bool IsValidIntern(string value, RB2000DeviceDriverEnum.StepType type)
        {
            switch (type)
            {
                case RB2000DeviceDriverEnum.StepType.ST001_General:
                    // Blank or a single digit.
                    return IsValueComposedOfDigits(value, 1);

                case RB2000DeviceDriverEnum.StepType.ST002_PhoneNumer:
                case RB2000DeviceDriverEnum.StepType.ST013_HTS3000PhoneNumber:
                    // Up to 22 characters made of digits, B and D in either case, and '#'; blank
                    // is valid.
                    if (value.Length > 22) return false;
                    foreach (char c in value)
                    {
                        if (!Char.IsDigit(c) &&
                            c != 'b' && c != 'B' && c != 'd' && c != 'D' && c != '#')
                        {
                            return false;
                        }
                    }
                    return true;
                case RB2000DeviceDriverEnum.StepType.ST003_AudioMessage:
                    return true;
                case RB2000DeviceDriverEnum.StepType.ST004_BCD:
                    return IsValueComposedOfDigits(value, 2);
                case RB2000DeviceDriverEnum.StepType.ST005_BitField:
                    return IsValueComposedOfDigits(value, 10);
                case RB2000DeviceDriverEnum.StepType.ST006_FufiCode:
                    // Up to 8 digits, or the letter A in either case, which Format sends as "A".
                    return IsValueComposedOfDigits(value, 8) || value.Equals("A", System.StringComparison.OrdinalIgnoreCase);
                case RB2000DeviceDriverEnum.StepType.ST007_6DigitsDeviceNumber:
                    return IsValueComposedOfDigits(value, 6);
                case RB2000DeviceDriverEnum.StepType.ST008_12DigitsDeviceNumber:
                    return IsValueComposedOfDigits(value, 12);
                case RB2000DeviceDriverEnum.StepType.ST009_32DigitsDeviceNumber_RBIP:
                    return Type09DeviceNumberLength32Constraints.IsValid(value);
                case RB2000DeviceDriverEnum.StepType.ST011_HTS5xAndHTS3100xxBCDFormat:
                    return IsValueComposedOfDigits(value, 2);
                case RB2000DeviceDriverEnum.StepType.ST012_Step80_89SpecificHandling:
                    // Blank, a single digit, or one of the letters b, B, d or D.
                    return (IsValueComposedOfDigits(value, 1) || value == "d" || value == "D" || value == "b" || value == "B");
                case RB2000DeviceDriverEnum.StepType.ST014_FufiCode5DigitsLimited:
                    return IsValueComposedOfDigits(value, 5);
                case RB2000DeviceDriverEnum.StepType.ST015_PinCode:
                    return IsValueComposedOfDigits(value, 6);
                case RB2000DeviceDriverEnum.StepType.ST016_IPAddress:
                    return IsValueComposedOfDigits(value, 12);
                case RB2000DeviceDriverEnum.StepType.ST017_IPTestCall:
                    return IsValueComposedOfDigits(value, 3);
                case RB2000DeviceDriverEnum.StepType.ST018_SIMPinCode:
                    return IsValueComposedOfDigits(value, 8);
                case RB2000DeviceDriverEnum.StepType.ST019_OwnPhoneNumber:
                    // Digits only, up to 22 characters; blank is valid, and Format turns it into
                    // "A".
                    if (value.Length > 22) return false;
                    foreach (char c in value)
                    {
                        if (!Char.IsDigit(c))
                        {
                            return false;
                        }
                    }
                    return true;
                case RB2000DeviceDriverEnum.StepType.ST020_ForceProtocolType2DigitsMediaTypeUsed:
                    return IsValueComposedOfDigits(value, 2);
                case RB2000DeviceDriverEnum.StepType.ST021_CustomAPNTypes:
                    // Over-long or non-printable input is rejected here, whereas Format truncates
                    // and filters it.
                    if (value.Length > 40) return false;
                    bool ret = true;
                    foreach (char c in value)
                    {
                        ret &= (c >= 32 && c <= 126); // 32-126 are the ascii values of fully allowed chars
                    }
                    return ret;
                
                case RB2000DeviceDriverEnum.StepType.ST022_DIPSwitch:
                    //Value must be Comprised of between 0 and 255
                    int dip = -1;
                    // int.Parse throws on blank or non-numeric text, and the empty catch leaves
                    // the sentinel -1, which lies outside the range and gives false. int.Parse
                    // still accepts surrounding spaces and a sign.
                    try
                    {
                        dip = int.Parse(value);
                    }
                    catch { }
                    return dip >= 0 && dip <= 255;
                
                case RB2000DeviceDriverEnum.StepType.ST023_SpecialValue:
                    // Same parse-with-sentinel pattern as the DIP switch, with the range 0 to 255.
                    int special = -1;
                    try
                    {
                        special = int.Parse(value);
                    }
                    catch { }
                    return special >= 0 && special <= 255;
                
                case RB2000DeviceDriverEnum.StepType.ST024_ProvisionningServerPing:
                    // The sentinel -1 fails the lower bound, so blank input is invalid here even
                    // though Format sends it as "0".
                    int pingTime = -1;
                    try
                    {
                        pingTime = int.Parse(value);
                    }
                    catch { }
                    return pingTime <= 1440 && pingTime >= 0;
                
                case RB2000DeviceDriverEnum.StepType.ST025_SIPProxyPort:
                    // Range 1 to 65535; the sentinel also fails the lower bound.
                    int port = -1;
                    try
                    {
                        port = int.Parse(value);
                    }
                    catch { }
                    return  port <= 65535 && port >= 1;
                
                case RB2000DeviceDriverEnum.StepType.ST026_SIPRegisterTimeInterval:
                    // Range 10 to 7200, with the same sentinel pattern.
                    int registerTime = -1;
                    try
                    {
                        registerTime = int.Parse(value);
                    }
                    catch { }
                    return registerTime <= 7200 && registerTime >= 10;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Static entry point for validating a value without building an RB2000Data.
        /// </summary>
        public static bool IsValid(string value, RB2000DeviceDriverEnum.StepType type)
        {
            return IsValidIntern(value, type);
        }

        /// <summary>
        /// When converting a value to RB200 format,
        /// we remove all non-digit characters.
        /// 
        /// Unfortunately, sometimes a negative integer like "-324" is send and characters
        /// like '-', '(' or ')' are stripped off as a result, which  gives an erroneous "324".
        /// 
        /// We need to preserve extra characters and need this function to make sure no error hapens on other part of the code.
        /// </summary>
        /// <param name="maxNumberOfDigits"></param>
        public bool IsValueComposedOfDigits(int maxNumberOfDigits)
        {
            // Applies the shared digit rule to the stored raw value.
            return IsValueComposedOfDigits(m_value, maxNumberOfDigits);
        }

        public static bool IsValueComposedOfDigits(string value, int maxNumberOfDigits)
        {
            // Forwards to RB2000DataHelpers, so both classes apply one rule.
            return RB2000DataHelpers.IsValueComposedOfDigits(value, maxNumberOfDigits);
        }
    }

    /// <summary>
    /// Carries no message or inner exception; only the parameterless constructor is declared.
    /// </summary>
    public class IncorrectRB2000FormatException : System.Exception
    {
        public IncorrectRB2000FormatException() { }

    }
}
