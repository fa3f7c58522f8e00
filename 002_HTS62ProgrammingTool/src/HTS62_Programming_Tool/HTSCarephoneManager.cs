/*
 * Front for one selected carephone. An HTSRepository built from the carephone and a language
 * supplies tabs, steps and languages, while an HTSSettings holds the entered values and reads and
 * writes settings files. Changing the language rebuilds the repository for the same carephone, and
 * file loading passes the repository by reference so the settings code can replace it. The static
 * methods find supported carephones by scanning the data directory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace HTS62_Programming_Tool
{
    public class HTSCarephoneManager
    {
        #region Public Properties
        private HTSRepository m_repository;
        private HTSSettings m_settings;

        #endregion

        #region Constructor
        public HTSCarephoneManager(HTSCarephone htsCarephone, String lang)
        {
            m_repository = new HTSRepository(htsCarephone, lang);
            m_settings = new HTSSettings();
        }
        #endregion

        #region Repository methods
        public HTSSettings Settings { get { return m_settings; } }
        public String GenericCarephoneName { get { return m_repository.CarephoneType.Name; } }
        public HTSCarephone Carephone
        {
            get { return m_repository.CarephoneType; }
            set { m_repository.CarephoneType = value; }
        }

        public void ChangeRepositoryLanguage(String lcid)
        {
            // Builds a new repository for the current carephone in the given language; the
            // settings object is kept as it is.
            m_repository = new HTSRepository(m_repository.CarephoneType, lcid);
        }

        public static List<HTSCarephone> GetAvailableCarephones()
        {
            List<HTSCarephone> carephones = new List<HTSCarephone>();
            List<string> files = new List<string>(Directory.GetFiles(Tools.GetDataDirectory(), "*.dat"));
            // Files are processed in the reverse of the order GetFiles returns, and that sets the
            // order of the returned list.
            files.Reverse();
            foreach (string file in files)
            {
                if (!file.Contains("tabs"))
                {
                    byte cmi;
                    // The CMI comes from the file name: "CMI05.dat" gives 5, while a name such as
                    // "Discovery.dat" fails to parse and is skipped. A model is listed only if its
                    // tabs file exists too.
                    if (byte.TryParse(new FileInfo(file).Name.Replace(".dat", "").Replace("CMI", ""), out cmi))
                    {
                        HTSCarephone carephone = new HTSCarephone(cmi);
                        if (File.Exists(carephone.TabsDataFile))
                        {
                            carephones.Add(carephone);
                        }
                    }
                }
            }
            return carephones;
        }

        public static bool IsCarephoneSupported(byte cmi)
        {
            // Rescans the data directory on every call.
            return (GetAvailableCarephones().Find(carephone => carephone.Version.CMI == cmi) != null);
        }

        public Dictionary<int, string> GetTabs()
        {
            return m_repository.GetTabs();
        }

        public List<StepSubStepDefinition> GetStepsForTab(int tabNumber)
        {
            return m_repository.GetStepsForTab(tabNumber);
        }

        public List<int> GetAvailableLanguages()
        {
            return m_repository.GetAvailableLanguages();
        }



        #endregion


        #region Settings methods

        public string GetValue(StepSubStepDefinition stepSubStepDefinition)
        {
            return m_settings.GetValue(stepSubStepDefinition);
        }

        public string GetValue(Int32 step, Int32 substep)
        {
            return m_settings.GetValue(step, substep);
        }

        public void ClearSettings()
        {
            m_settings.Clear();
        }

        public void OpenFile(string file)
        {
            // The repository is passed by reference, so whatever the settings code assigns to it
            // becomes this manager's repository.
            m_settings.OpenFile(file, ref m_repository);
        }

        public void SaveFile(String fileName)
        {
            m_settings.SaveFile(fileName, Carephone);
        }

        public void AddSetting(StepSubStepDefinition stepSubStepDefinition, string value)

        {
            m_settings.AddValue(stepSubStepDefinition, value);
        }

        public void ReadFileContent(string content)
        {
            // Same by-reference handover as OpenFile, but the settings text is given directly
            // instead of a file path.
            m_settings.ReadFileContent(content, ref m_repository);
        }

        public String[] GetFileContent()
        {            
            return m_settings.GetFileContent(Carephone);
        }
      
        #endregion

    }
}
