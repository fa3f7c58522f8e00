using System;
using System.Collections.Generic;
using System.Linq;

namespace HTS62_Programming_Tool.Helpers
{
    /// <summary>
    ///  This class allows to get access to all features of the sofware (ie what is missing on a TA70 compared to TA72).
    /// </summary>
    public static class CapabilitiesHelper
    {
        /// <summary>
        /// Device supported by this software
        /// </summary>
        public enum DeviceTypeEnum
        {
            /// <summary>
            /// Undefined device, used with caution (do not check for features)
            /// </summary>
            UNDEFINED = -1,
            /// <summary>
            /// TA-30-41-30
            /// </summary>
            TA72,
            /// <summary>
            /// TA74 independant receiving unit type 41
            /// </summary>
            TA74,
            /// <summary>
            /// TA74 independant receiving unit type 41 with GSM Communication
            /// </summary>
            TA74GSM,
            /// <summary>
            /// TA74 independant receiving unit type 41 with GSM Communication and IO Boards
            /// </summary>
            TA74GSMIO,
            /// <summary>
            /// TA74PLUS independant receiving unit type 45
            /// </summary>
            TA74PLUS,
            /// <summary>
            /// TA70 receiving unit type 40
            /// </summary>
            TA70,
            /// <summary>
            /// TA74 independant receiving unit type 42 with IO
            /// </summary>
            TA74IO,
            /// <summary>
            /// TA744G independant receiving unit type 47
            /// </summary>
            TA744G,
            /// <summary>
            /// TA744G independant receiving unit type 48 with IOs
            /// </summary>
            TA744GIO,
            /// <summary>
            /// TA744GT independant receiving unit type 49 with IOs
            /// </summary>
            TA744GT,
        }

        /// <summary>
        /// Item menu that can be de/activated
        /// </summary>
        public enum ItemMenuEnum
        {
            /// <summary>
            /// Item menu Read Parameters
            /// </summary>
            ReadParameters = 0,
            /// <summary>
            /// Item menu Write Parameters
            /// </summary>
            WriteParameters = 1,
            /// <summary>
            /// Item menu ReadFactory
            /// </summary>
            ReadFactory = 2,
            /// <summary>
            /// Item menu WriteFactory
            /// </summary>
            WriteFactory = 3,
            /// <summary>
            /// Item menu SetDateAndTime
            /// </summary>
            SetDateAndTime = 4,
            /// <summary>
            /// Item menu SaveEventHistoryAs
            /// </summary>
            SaveEventHistoryAs = 5,
            /// <summary>
            /// Item menu CommandLine
            /// </summary>
            CommandLine = 6,
            /// <summary>
            /// Item menu FirmwareReflash
            /// </summary>
            FirmwareReflash = 7,
            /// <summary>
            /// Item menu LocalVoiceAnnouncement
            /// </summary>
            LocalVoiceAnnouncement = 8,
            /// <summary>
            /// Item menu ReminderMessages
            /// </summary>
            ReminderMessages = 9,
            /// <summary>
            /// Item menu ResetToDefaultParameters
            /// </summary>
            ResetToDefaultParameters = 10,
            /// <summary>
            /// Item menu AlarmTestMode
            /// </summary>
            AlarmTestMode = 11,
            /// <summary>
            /// Item menu WirelessRangeTest
            /// </summary>
            WirelessRangeTest = 12,
            /// <summary>
            /// Item menu GSMSignalLevelTest
            /// </summary>
            GSMSignalLevelTest = 13,
            /// <summary>
            /// Item menu ChangePINCode
            /// </summary>
            ChangePINCode = 14
        }

        /// <summary>
        /// Built once, when the class is first used. UNDEFINED gets no entry, so no item is ever
        /// compatible with it. If a type is added twice, Dictionary.Add throws and the class fails
        /// to initialize.
        /// </summary>
        private static readonly Dictionary<DeviceTypeEnum, IEnumerable<ItemMenuEnum>> DictionaryFeatures = InitializeDevicesFeatures();

        internal static bool IsCompatible(DeviceTypeEnum deviceType, ItemMenuEnum itemMenu)
        {
            // A type with no entry, such as UNDEFINED, gives false instead of a
            // KeyNotFoundException.
            return DictionaryFeatures.ContainsKey(deviceType) && DictionaryFeatures[deviceType].Contains(itemMenu);
        }

        /// <summary>
        /// Feature sets are cumulative: each family gets the TA70 base plus the sets of the
        /// families above it. IO variants get the same items as their plain counterparts, and every
        /// GSM-capable type gets all four sets. Example: TA70 has 7 items, TA72 has 12, TA74 and
        /// TA74IO have 13, and the GSM types have all 15.
        /// </summary>
        internal static Dictionary<DeviceTypeEnum, IEnumerable<ItemMenuEnum>> InitializeDevicesFeatures()
        {
            ItemMenuEnum[] ta72 = new ItemMenuEnum[] {
                ItemMenuEnum.LocalVoiceAnnouncement,
                ItemMenuEnum.SaveEventHistoryAs,
                ItemMenuEnum.AlarmTestMode,
                ItemMenuEnum.WirelessRangeTest,
                ItemMenuEnum.SetDateAndTime
            };

            ItemMenuEnum[] ta70 = new ItemMenuEnum[]
            {
                ItemMenuEnum.ReadParameters,
                ItemMenuEnum.WriteParameters,
                ItemMenuEnum.ReadFactory,
                ItemMenuEnum.WriteFactory,
                ItemMenuEnum.FirmwareReflash,
                ItemMenuEnum.ResetToDefaultParameters,
                ItemMenuEnum.CommandLine
            };

            ItemMenuEnum[] ta74 = new ItemMenuEnum[] {
                ItemMenuEnum.ReminderMessages,
            };

            ItemMenuEnum[] ta74gsm = new ItemMenuEnum[] {
                ItemMenuEnum.GSMSignalLevelTest,
                ItemMenuEnum.ChangePINCode,
            };

            // A new DeviceTypeEnum value needs its own line here. Without one, IsCompatible gives
            // false for every item of that type.
            Dictionary<DeviceTypeEnum, IEnumerable<ItemMenuEnum>> dict = new Dictionary<DeviceTypeEnum, IEnumerable<ItemMenuEnum>>();
            dict.Add(DeviceTypeEnum.TA70, GetFeatures(ta70));
            dict.Add(DeviceTypeEnum.TA72, GetFeatures(ta70, ta72));
            dict.Add(DeviceTypeEnum.TA74, GetFeatures(ta70, ta72, ta74));
            dict.Add(DeviceTypeEnum.TA74IO, GetFeatures(ta70, ta72, ta74));
            dict.Add(DeviceTypeEnum.TA74GSM, GetFeatures(ta70, ta72, ta74, ta74gsm));
            dict.Add(DeviceTypeEnum.TA74GSMIO, GetFeatures(ta70, ta72, ta74, ta74gsm));
            dict.Add(DeviceTypeEnum.TA744GT, GetFeatures(ta70, ta72, ta74, ta74gsm));
            dict.Add(DeviceTypeEnum.TA74PLUS, GetFeatures(ta70, ta72, ta74, ta74gsm));
            dict.Add(DeviceTypeEnum.TA744G, GetFeatures(ta70, ta72, ta74, ta74gsm));
            dict.Add(DeviceTypeEnum.TA744GIO, GetFeatures(ta70, ta72, ta74, ta74gsm));
            return dict;
        }

        /// <summary>
        /// Union of the given arrays, with duplicates removed. With no argument, Aggregate without
        /// a seed throws InvalidOperationException. The result is a lazy query, evaluated again on
        /// each Contains call.
        /// </summary>
        private static IEnumerable<ItemMenuEnum> GetFeatures(params ItemMenuEnum[][] features)
        {
            return features.Aggregate<IEnumerable<ItemMenuEnum>>((a, b) => a.Union(b)).Distinct();
        }
    }
}
