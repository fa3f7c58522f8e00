using System;
using System.Collections.Generic;
using System.IO;
using ProtocolUtilities.RB2000;
using ProtocolUtilities.common;
using System.Linq;

namespace HTS62_Programming_Tool
{
    public class HTSSettings
    {
        /// <summary>
        /// One value per step definition; AddValue throws if the same definition is added twice.
        /// </summary>
        Dictionary<StepSubStepDefinition, string> m_settings = new Dictionary<StepSubStepDefinition, string>();

        #region Constructor

        public HTSSettings()
        {
        }

        #endregion 

        public void AddValue(StepSubStepDefinition step, string value)
        {
            m_settings.Add(step, value);
        }

        public void Clear()
        {
            m_settings.Clear();
        }

        #region Import/Export

        /// <summary>
        /// Gets the cmi from a .hts file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static byte GetCMIFromFile(string filename)
        {
            List<string> content = new List<string>();

            using (StreamReader reader = new StreamReader(filename))
            {
                while (!reader.EndOfStream)
                {
                    content.Add(reader.ReadLine());
                }
            }

            return RB2000Parser.GetCMI(content);
        }

        /// <summary>
        /// Open a .hts file.
        /// </summary>
        /// <param name="filename"></param>
        public void OpenFile(string filename, ref HTSRepository repository)
        {
            using (StreamReader reader = new StreamReader(filename))
            {
                List<string> content = new List<string>();

                while (!reader.EndOfStream)
                {                    
                    content.Add(reader.ReadLine());
                }

                ReadFileContent(content, ref repository);
            }  
        }

        /// <summary>
        /// Splitting on '\n' alone leaves a trailing '\r' on Windows line endings, which Trim
        /// removes. A line holding only whitespace still survives as an empty string.
        /// </summary>
        public void ReadFileContent(string content, ref HTSRepository repository)
        {
            List<string> lines = new List<string>();

            // Get the different lines from content
            foreach (string line in content.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                lines.Add(line.Trim());
            }

            this.ReadFileContent(lines, ref repository);
        }

        /// <summary>
        /// This method is responsible for read the content and create a Settings.
        /// </summary>
        /// <param name="fileContent"></param>
        /// <param name="repository"></param>
        private void ReadFileContent(List<string> fileContent, ref HTSRepository repository)
        {
            // The current version is only reused when the repository and its carephone type are
            // both set. Otherwise the file is read with the carephone's default version.
            HTSVersion version = repository != null && repository.CarephoneType != null ? repository.CarephoneType.Version : null;
            RB2000Parser parser = null;

            // Get the carephone type according to the file content.
            byte cmiFromFile = RB2000Parser.GetCMI(fileContent);
            HTSCarephone carephoneFromFile = new HTSCarephone(cmiFromFile);

            // If the cmi read from the file is equal to the actual cmi, then use it to set it
            // because it is necessary to read properly some steps that have different concepts for each cmi.
            if (version != null && cmiFromFile == version.CMI)
            {
                carephoneFromFile.SetVersion(version);
            }           

            // An empty name means the file's CMI is not recognised. The throw happens before the
            // repository or m_settings change, so both keep their previous state.
            if (carephoneFromFile.Name != string.Empty)
            {
                // Through ref, the caller's repository is replaced by one built for the carephone
                // found in the file.
                repository = new HTSRepository(carephoneFromFile, Tools.GetLCIDFromCurrentCulture());

                parser = new RB2000Parser(cmiFromFile);
            }
            else
            {
                throw new Exception("Settings file not supported by this version.");
            }

            List<StepSubStepDefinition> allSteps = repository.GetSteps();

            foreach (StepSubStepDefinition step in allSteps)
            {
                // Every step type must be defined before Parse, so that values are read with the
                // right type.
                parser.DefineType(step.m_step, step.m_subStep, (int)step.m_type);
            }

            parser.Parse(fileContent.ToArray(), true, true);

            SortedList<StepSubStepPair, string> values = parser.GetValues();

            // Cleared only after a successful parse, so a parse failure keeps the previous
            // settings.
            m_settings.Clear();

            foreach (StepSubStepDefinition step in allSteps)
            {
                // A step missing from the file gets its default value. A file value for a step
                // unknown to the repository is dropped.
                string value = step.m_defaultValue;

                StepSubStepPair pair = new StepSubStepPair(step.m_step, step.m_subStep);

                if (values.ContainsKey(pair))
                {
                    value = values[pair];
                }

                m_settings.Add(step, value);
            }
        }

        /// <summary>
        /// Get the hts file content according to the carephone specified
        /// </summary>
        /// <param name="carephoneType"></param>
        public string[] GetFileContent(HTSCarephone carephoneType)
        {
            RB2000Formater form = null;

            // The CMI 9 is still uses the header cmi09 in the file.  
            // This change is needed because some carephones HCT or HPT are based on the cmi 12 
            // and in the file they use the cmi 09 (they softwares arequite similar)
            // this is necessary to define that this file must be considered as a cmi 09 file.
            if (carephoneType.Version.CMI == 9)
            {
                form = new RB2000Formater(false, true);
            }
            else
            {
                form = new RB2000Formater(carephoneType.Version.CMI, true);
            }
            
            // Each step's type is defined before its value is added.
            foreach (StepSubStepDefinition step in m_settings.Keys)
            {
                string value = m_settings[step];

                form.DefineType(step.m_step, step.m_subStep, (int)step.m_type);
                form.Add(step.m_step, step.m_subStep, value);
            }

            return form.ToRB2000();
        }

        public void SaveFile(string filename, HTSCarephone carephoneType)
        {
            string[] content = GetFileContent(carephoneType);

            using (StreamWriter file = new StreamWriter(filename))
            {
                foreach (string line in content)
                {
                    file.WriteLine(line);
                }                
               
                file.Close();
            }
        }

        #endregion

        public string GetValue(StepSubStepDefinition step)
        {
            if(m_settings.ContainsKey(step))
            {
                return m_settings[step];
            }
            // Returns null when the step is absent, while the overload below returns "".
            return null;
        }

        public string GetValue(int step, int substep)
        {
            // Linear scan matching on step and substep only; the first match wins.
            foreach (KeyValuePair<StepSubStepDefinition, string> setting in m_settings)
            {
                if (setting.Key.m_step == step && setting.Key.m_subStep == substep)
                {
                    return setting.Value;
                }
            }

            return "";
        }

        /// <summary>
        /// Checks steps 90–99 and 130–139 with substep 0, skipping empty values. Returns only the
        /// first group found sharing one value, or null when none repeat. For example, if steps 92
        /// and 131 both hold "A1", the result holds those two entries.
        /// </summary>
        public Dictionary<StepSubStepDefinition, string> IsDuplicatedWirelessTransmitters()
        {
            List<KeyValuePair<StepSubStepDefinition, string>> wirelessTransmitters =
                this.m_settings.Where(setting =>
                    {
                        return !string.IsNullOrEmpty(setting.Value) &&
                            ((setting.Key.m_step >= 90 && setting.Key.m_step <= 99 && setting.Key.m_subStep == 0) ||
                            (setting.Key.m_step >= 130 && setting.Key.m_step <= 139 && setting.Key.m_subStep == 0));
                    }).ToList();

            foreach (KeyValuePair<StepSubStepDefinition, string> wirelessTransmitter in wirelessTransmitters)
            {
                bool isDuplicate =
                    wirelessTransmitters.Exists(wt => !Object.Equals(wt.Key, wirelessTransmitter.Key) && wt.Value == wirelessTransmitter.Value);
                
                if (isDuplicate)
                {
                    return wirelessTransmitters.Where(wt => wt.Value == wirelessTransmitter.Value).ToDictionary(p => p.Key, v => v.Value);
                }
            }

            return null;
        }
    }
}
