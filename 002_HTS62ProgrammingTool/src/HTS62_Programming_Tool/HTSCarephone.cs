/*
 * Describes one carephone model: its display name, the paths of its settings data file and tabs
 * file, and its HTSVersion. Both constructors derive the name and paths from the CMI through
 * InitCarephoneData. SetVersion later replaces the version only while it is still undetermined.
 */
using System;

namespace HTS62_Programming_Tool
{
    public class HTSCarephone
    {
        private string m_carephoneName;
        private string m_fileName;
        private string m_tabDataFile;

        public string Name
        {
            get { return m_carephoneName; }
            set { m_carephoneName = value; }
        }

        public HTSVersion Version { get; private set; }

        public String DataFile
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        public String TabsDataFile
        {
            get { return m_tabDataFile; }
            set { m_tabDataFile = value; }
        }

        public HTSCarephone(byte cmi)
        {
            InitCarephoneData(cmi);
            Version = new HTSVersion() { CMI = cmi };
        }

        public HTSCarephone(HTSVersion version)
        {
            // A null version becomes an empty HTSVersion, whose CMI is 0, so the name and paths
            // are built for CMI 0.
            Version = version ?? new HTSVersion();
            InitCarephoneData(Version.CMI);
        }

        private void InitCarephoneData(byte cmi)
        {
            m_carephoneName = GetCarephoneNameFromCMI(cmi);
            // CMI 5 gives "CMI05.dat" and "CMI05 tabs.dat". The file name is appended straight to
            // the data directory string.
            m_fileName = Tools.GetDataDirectory() + @"CMI" + cmi.ToString("00") + ".dat";
            m_tabDataFile = Tools.GetDataDirectory() + @"CMI" + cmi.ToString("00") + " tabs.dat";
        }

        private static String GetCarephoneNameFromCMI(byte cmi)
        {
            CarephoneRepository.DevInfo info = CarephoneRepository.GetDeviceInfo(cmi);
            if (info != null)
            {
                return info.GetDeviceName();
            }
            return String.Empty;
        }

        public override bool Equals(object obj)
        {
            bool vRet = true;
            HTSCarephone c = obj as HTSCarephone;
            if (c == null) return false;

            vRet = vRet && (DataFile == c.DataFile);
            vRet = vRet && (TabsDataFile == c.TabsDataFile);
            vRet = vRet && (Name == c.Name);
            vRet = vRet && Version.Equals(c.Version);

            return vRet;
        }

        public void SetVersion(HTSVersion ver)
        {
            // The version is replaced only when none is set or when its DeviceType is UNDEFINED,
            // which happens when it has no serial number. A null replacement keeps the current CMI
            // in a new empty version.
            if (Version == null || Version.DeviceType == Helpers.CapabilitiesHelper.DeviceTypeEnum.UNDEFINED)
            {
                if (ver == null && Version != null)
                {
                    ver = new HTSVersion
                    {
                        CMI = Version.CMI
                    };
                }

                Version = ver;
            }
        }
    }
}
