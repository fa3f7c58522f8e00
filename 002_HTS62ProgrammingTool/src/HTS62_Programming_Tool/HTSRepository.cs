/*
 * Loads two semicolon-separated files, both read as code page 1252, that describe a carephone: one
 * holds the step/substep parameter definitions and the other holds the tab names. Only rows whose
 * language column matches the chosen LCID are kept. The constructor loads the definitions first,
 * because LoadDefinition may switch m_language to a fallback LCID, and the tab loader then uses
 * that same language. Tabs are reordered into a display order that depends on the carephone's CMI.
 * Callers receive copies of the steps, tabs and language list, or a per-tab step list sorted by
 * StepSubStepDefinition's ordering.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ProtocolUtilities.RB2000;
using System.Xml;
using ProtocolUtilities.common;
using System.Linq;
namespace HTS62_Programming_Tool
{
    public class HTSRepository
    {
        /// <summary>
        /// Every distinct LCID found in column 9 of definition rows that have at least 11 fields,
        /// in file order. It is filled whatever language is requested, so it lists every language
        /// the file offers.
        /// </summary>
        private List<int> m_availableLanguages = new List<int>();
        private List<StepSubStepDefinition> m_steps = new List<StepSubStepDefinition>();
        private Dictionary<int, string> m_tabs = new Dictionary<int, string>();
        /// <summary>
        /// Holds the LCID as text and is compared to column text as a string, so "2057" matches but
        /// "02057" would not; LoadDefinition may overwrite it with a fallback.
        /// </summary>
        private string m_language;
        private HTSCarephone m_carephone;

        #region Constructor

        public HTSCarephone CarephoneType
        {
            get { return this.m_carephone; }
            set { this.m_carephone = value; }
        }		

        /// <summary>
        /// Both files are read here, and read or parse errors propagate out of the constructor
        /// because the loaders rethrow them.
        /// </summary>
        public HTSRepository(HTSCarephone carephone, string language)
        {
            this.m_carephone = carephone;
            this.m_language = language;

            LoadDefinition(carephone.DataFile);
            this.LoadTabsDefinition(carephone.TabsDataFile);

        }

        /// <summary>
        /// Uses "2057" as the requested language.
        /// </summary>
        public HTSRepository(HTSCarephone type) : this(type, "2057") { }

        private void LoadDefinition(string file)
        {

            using (StreamReader reader = new StreamReader(file, Encoding.GetEncoding(1252)))
            {
                m_steps.Clear();
                this.m_availableLanguages.Clear();

                while (!reader.EndOfStream)
                {
                    try
                    {
                        string[] line = reader.ReadLine().Split(new string[] { ";" }, StringSplitOptions.None);

                        

                        // Rows with fewer than 11 fields are skipped; a non-numeric field in a
                        // longer row throws FormatException, which is rethrown and aborts the
                        // load.
                        if (line.Length >= 11)
                        {
                            if (!this.m_availableLanguages.Contains(int.Parse(line[9])))
                            {
                                this.m_availableLanguages.Add(int.Parse(line[9]));
                            }
                        }

                        if (line.Length >= 11 && line[9] == m_language)
                        {

                            StepSubStepDefinition step = new StepSubStepDefinition();
                            step.m_step = int.Parse(line[0]);
                            step.m_subStep = int.Parse(line[1]);
                            step.m_defaultValue = line[2];
                            step.m_type = (RB2000DeviceDriverEnum.StepType)(int.Parse(line[3]));
                            // Column 4 is never read.
                            step.m_label = line[5];
                            step.m_tabPos = int.Parse(line[6]);
                            step.m_pos = int.Parse(line[7]);
                            // The literal text NULL in the tooltip column becomes an empty
                            // tooltip.
                            step.m_tooltip = (line[8] == "NULL") ? "" : line[8];
                            step.m_xmlDefinition = line[10];


                            m_steps.Add(step);
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }

            // In case that the language file does not have any definition, will load the default one
			if (this.m_steps.Count == 0 && this.m_availableLanguages.Count > 0)
			{
                // Find returns 0, the default int, when 2057 is absent, which is what the check
                // below detects; for example, with languages [1036, 1031] it falls back to 1036.
                int lcidByDefault = this.m_availableLanguages.Find(x => x == 2057);

                if (lcidByDefault == 0)
                {
                    lcidByDefault = this.m_availableLanguages[0];
                }

                this.m_language = lcidByDefault.ToString();

                // Rereads the whole file from the start with the fallback LCID; the language list
                // is cleared and rebuilt on this pass.
                this.LoadDefinition(file);
            }
        }

        private void LoadTabsDefinition(string file)
        {
            using (StreamReader reader = new StreamReader(file, Encoding.GetEncoding(1252)))
            {
                this.m_tabs.Clear();

                while (!reader.EndOfStream)
                {
                    try
                    {
                        string[] line = reader.ReadLine().Split(new string[] { ";" }, StringSplitOptions.None);

                        // Rows with fewer than 3 fields are skipped; a repeated tab number makes
                        // Add throw ArgumentException, which is rethrown.
                        if (line.Length >= 3 && line[2] == m_language)
                        {
                            this.m_tabs.Add(int.Parse(line[0]), line[1]);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            // Must run after m_tabs is filled, since it rebuilds the dictionary from those
            // entries.
            ReorderTabsAccordingToRalvonoWebAdmin();
        }

        /// <summary>
        /// Reorder the Tabs dictionary according with the definition on RALVONO DB. 
        /// </summary>
        private void ReorderTabsAccordingToRalvonoWebAdmin()
        {
            Dictionary<int, string> sortedTabs = new Dictionary<int, string>();

            // Expects the loaded tab numbers to be exactly 1 to Count, because each mapped number
            // is looked up with the indexer. Tabs are inserted into the new dictionary in mapped
            // order.
            for (int i = 1; i <= this.m_tabs.Count; i++)
            {
                int tabNumber = GetRalvonoDbTabNumberByTabNumber(i);

                sortedTabs.Add(tabNumber, this.m_tabs[tabNumber]);
            }

            this.m_tabs = sortedTabs;
        }

        private int GetRalvonoDbTabNumberByTabNumber(int tabNumber)
        {
            // The remapping applies only when a version is known and its CMI is below 32;
            // otherwise, and for positions above 7, the position is returned unchanged. Example:
            // position 2 maps to tab 4, and position 3 maps to tab 2.
            if (this.m_carephone.Version != null && this.m_carephone.Version.CMI < 32)
            {
                switch (tabNumber)
                {
                    case 1:
                        return 1;
                    case 2:
                        return 4;
                    case 3:
                        return 2;
                    case 4:
                        return 5;
                    case 5:
                        return 7;
                    case 6:
                        return 3;
                    case 7:
                        return 6;
                    default:
                        return tabNumber;
                }
            }
            return tabNumber;
        }

        #endregion

        #region Get information

        /// <summary>
        /// Sort uses the IComparable implementation: ascending m_pos, with ties broken by
        /// descending m_step.
        /// </summary>
        public List<StepSubStepDefinition> GetStepsForTab(int tab)
        {
            List<StepSubStepDefinition> subSteps = new List<StepSubStepDefinition>();

            foreach (StepSubStepDefinition step in m_steps)
            {
                if (step.m_tabPos == tab)
                {
                    subSteps.Add(step);
                }
            }

            subSteps.Sort();

            return subSteps;
        }

        /// <summary>
        /// New list, but the StepSubStepDefinition objects are shared, so changing their fields
        /// affects the repository.
        /// </summary>
        public List<StepSubStepDefinition> GetSteps()
        {
            return new List<StepSubStepDefinition>(m_steps);
        }

        public Dictionary<int, string> GetTabs()
        {
            return new Dictionary<int, string>(this.m_tabs);
        }

        public List<int> GetAvailableLanguages()
        {
            

            return new List<int>(this.m_availableLanguages);
        }

        public bool IsLanguageAvailable(int lcid)
        {
            return this.m_availableLanguages.Contains(lcid);
        }

        #endregion
    }

    /// <summary>
    /// Equality and hashing use only m_step and m_subStep, which lets the settings dictionary key
    /// values by step identity. Ordering uses m_pos instead.
    /// </summary>
    public class StepSubStepDefinition : System.IComparable
    {
        public int m_step;
        public int m_subStep;
        public RB2000DeviceDriverEnum.StepType m_type;
        public string m_defaultValue;
        public string m_xmlDefinition;
        public string m_label;
        public string m_tooltip;
        public int m_tabPos;
        public int m_pos;

        #region IComparable Members

        public override bool Equals(object obj)
        {
            StepSubStepDefinition definition = obj as StepSubStepDefinition;

            if (definition == null)
            {
                return false;
            }

            return definition.m_step == this.m_step && definition.m_subStep == this.m_subStep;
        }

        public override int GetHashCode()
        {
            // Example: step 90, substep 2 gives 90002. A substep of 1000 or more can share a hash
            // with another step, but Equals still compares both fields.
            return (this.m_step * 1000 + this.m_subStep).GetHashCode();
        }

        /// <summary>
        /// A non-StepSubStepDefinition compares as smaller, so this instance sorts after it. For
        /// equal m_pos the higher step comes first: pos 3 step 10 sorts before pos 3 step 5.
        /// m_subStep is ignored, so equal pos and step give 0.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if ((obj is StepSubStepDefinition) == false)
            {
                return 1;
            }
            StepSubStepDefinition def = (StepSubStepDefinition)obj;
            if (this.m_pos > def.m_pos)
            {
                return 1;
            }
            if (this.m_pos < def.m_pos)
            {
                return -1;
            }
            else if (this.m_pos == def.m_pos)
            {
                if (this.m_step > def.m_step)
                {
                    return -1;
                }
                else if (this.m_step < def.m_step)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Reads m_xmlDefinition as a parameter element with option children holding name and
        /// value. type receives the parameter's type attribute, and sig receives the name of the
        /// last option whose value equals the input. sig is null when that name equals the value
        /// and stays empty when nothing matches. Any exception, such as bad XML or a matching
        /// option without a name, is swallowed and leaves the outputs as they were at that point.
        /// </summary>
        public void GetValueSignification(string value, out string type, out string sig)
        {
           
            type = "";
            sig = "";
            
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = m_xmlDefinition;
                
                foreach(XmlNode option in doc.SelectNodes("parameter/option") )
                {
                    XmlNode currentName = option.SelectSingleNode("name");
                    XmlNode currentValue = option.SelectSingleNode("value");
                    
                    // Read inside the loop, so type stays empty when the definition has no option
                    // elements.
                    XmlAttribute typeAtt = doc.SelectSingleNode("parameter").Attributes["type"];
                    
                    if (typeAtt != null)
                        type = typeAtt.InnerText;

                    if (currentValue != null && currentValue.InnerText == value)
                    {
                        sig = (currentName.InnerText != currentValue.InnerText) ? currentName.InnerText : null;
                    }
                }
            }
            catch
            { }
        }
    }
}
