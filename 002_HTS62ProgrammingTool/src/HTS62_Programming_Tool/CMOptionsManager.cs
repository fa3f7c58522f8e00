/*
 * Exposes feature switches for the tool. Each switch is true only when a fixed key string appears
 * in the application-scoped Options collection of the ConfigurationManager settings. Every getter
 * calls CheckKey on each read, so nothing is cached.
 */
using System;
using System.Linq;

namespace HTS62_Programming_Tool
{
    public class CMOptionsManager
    {
        /// <summary>
        /// The keys are opaque markers. StringCollection.Contains compares them exactly, so any
        /// change here stops matching existing configuration.
        /// </summary>
        const string ByPassReflashCheckMajorVersionKey = "beBgDBvZwQaRg1";
        const string ByPassReflashFileChecksumVerificationKey = "2F4vsa4P3DqJ83"; 
        const string IsSimCardPinCodeChangeEnabledKey = "iowlDKJskdKl2d";
        const string IsSaveHistoryEventToEnabledKey = "Midlk23emcdDj3";

        public bool ByPassReflashCheckMajorVersion
        {
            get 
            {
                return CheckKey(ByPassReflashCheckMajorVersionKey);
            }
        }

        public bool ByPassReflashFileChecksumVerification
        {
            get 
            {
                return CheckKey(ByPassReflashFileChecksumVerificationKey);
            }
        }

        /// <summary>
        /// This is the inverse of the bypass switch, so it is true whenever that key is absent,
        /// including when Options is null.
        /// </summary>
        public bool AllowflashFileChecksumVerification
        {
            get
            {
                return !ByPassReflashFileChecksumVerification;
            }
        }

        public bool IsSimCardPinCodeChangeEnabled
        {
            get
            {
                return CheckKey(IsSimCardPinCodeChangeEnabledKey);
            }
        }

        public bool IsSaveHistoryEventToEnabled
        {
            get
            {
                return CheckKey(IsSaveHistoryEventToEnabledKey);
            }
        }

        public CMOptionsManager()
        {

        }

        bool CheckKey(string _key)
        {
            // A null Options collection counts as no keys present, so every switch reads false.
            return ConfigurationManager.Properties.Settings.Default.Options != null
                    && ConfigurationManager.Properties.Settings.Default.Options.Contains(_key);
        }

    }
}
