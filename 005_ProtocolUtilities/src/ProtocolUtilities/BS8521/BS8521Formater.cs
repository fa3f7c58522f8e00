using System;
using System.Text;
using System.Collections.Generic;

using ProtocolUtilities.common;

namespace ProtocolUtilities.BS8521
{
    /// <summary>
    /// BS8521Formater will handle all BS8521 specific stuffs
    /// </summary>
    public class BS8521Formater : ProtocolTool
    {
        /// <summary>
        /// Maps each step/substep pair to its StepType. ToXML only emits values whose pair has a
        /// type defined here; values without one are skipped.
        /// </summary>
        private Dictionary<StepSubStepPair, BS8521DeviceDriverEnum.StepType> _types = new Dictionary<StepSubStepPair, BS8521DeviceDriverEnum.StepType>();

        /// <summary>
        /// Sorted with StepSubStepPairComparer, so ToXML emits nodes in that comparer's order
        /// rather than plain numeric order. For example, step 10 sorts as 19.5, which places it
        /// after step 19.
        /// </summary>
        private SortedList<StepSubStepPair, string> _values = new SortedList<StepSubStepPair, string>(new StepSubStepPairComparer<StepSubStepPair>());

        public BS8521Formater()
        {
        }

        /// <summary>
        /// Function to add a new step - substep - value to the formater,
        /// if the step-substep was formateld yet, then the value will be updated.
        /// </summary>
        public void Add(int step, int subStep, string value)
        {
            // A SortedList finds keys through its comparer, so a new pair with the same step and
            // substep matches the stored key and its value is replaced.
            StepSubStepPair pair = new StepSubStepPair(step, subStep);
            if (_values.ContainsKey(pair))
                _values[pair] = value;
            else
                _values.Add(pair, value);
        }

        /// <summary>
        /// Function to add a new step - substep - type to the addressing table,
        /// if the step-substep was defined yet, then the type will be updated.
        /// </summary>
        public void DefineType(int step, int subStep, int type)
        {
            StepSubStepPair pair = new StepSubStepPair(step, subStep);
            // The Dictionary matches keys through StepSubStepPair.Equals and GetHashCode. The int
            // is cast with no range check, so an unknown type makes FormatValue throw later.
            if (_types.ContainsKey(pair))
                _types[pair] = (BS8521DeviceDriverEnum.StepType)type;
            else
                _types.Add(pair, (BS8521DeviceDriverEnum.StepType)type);
        }

        /// <summary>
        /// Clear the XML generated but not sent to the device
        /// </summary>
        public void Clear()
        {
            _values.Clear();
            _types.Clear();
        }

        public void SetValues(SortedList<StepSubStepPair, string> values)
        {
            // This replaces the list reference rather than copying entries. Ordering then follows
            // whatever comparer the caller's list was built with.
            _values = values;
        }

        /// <summary>
        /// Function to generate a XML message to send to the device.
        /// Return the empty XML message (only the node)! 
        /// </summary>
        public string ToEmptyXML()
        {
            //create the output string from the sb object
            StringBuilder sb = new StringBuilder();
            foreach (StepSubStepPair pair in _types.Keys)
            {
                try
                {
                    // Step 18 never gets an empty node.
                    if (pair.Step == 18)
                    {
                        continue;
                    }
                    // The step is passed as the substep with step 0, giving an address such as
                    // "0x0005" for step 5. The pair's SubStep is ignored, and order follows
                    // Dictionary enumeration, not sorting.
                    Tools.AddXmlValue(0, pair.Step, "", sb);
                }
                catch (Exception)
                {
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Function to generate a XML message to send to the device.
        /// </summary>
        public string ToXML()
        {
            //create the output string from the sb object
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<StepSubStepPair, string> kvp in _values)
            {
                int step = kvp.Key.Step;
                // A null value throws here, outside the try, which ends the whole ToXML call.
                string value     = kvp.Value.Trim();

                BS8521DeviceDriverEnum.StepType type = BS8521DeviceDriverEnum.StepType.Nothing;
                if (_types.ContainsKey(kvp.Key))
                {
                    try
                    {
                        type = _types[kvp.Key];

                        // Step 18 is left out only when its value is empty; a non-empty step 18 is
                        // still sent.
                        if ((step == 18) && (value == string.Empty))
                        {
                            continue;
                        }

                        // If FormatValue throws, for example on an unknown type, the empty catch
                        // drops only this entry and the loop goes on.
                        string formatedvalue = FormatValue(value.Trim(), type);
                        Tools.AddXmlValue(0, step, formatedvalue, sb);

                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Format the value depending on the type
        /// Return a string
        /// </summary>
        /// <returns>string</returns>
        private string FormatValue(string value, BS8521DeviceDriverEnum.StepType type)
        {
            string formatedValue = "";

            // Each type keeps only allowed characters and limits the length. Any type not listed,
            // including Nothing, throws.
            switch (type)
            {
                case BS8521DeviceDriverEnum.StepType.ST001_PhoneNumber:
                    {
                        // Phone numbers keep the digits and '*', with everything else dropped,
                        // then are cut to 20 characters. For example, "+33 (1) 23*4" becomes
                        // "33123*4".
                        for (int i = 0, n = value.Length; i < n; ++i)
                        {
                            char c = value[i];
                            if ('0' != c &&
                                '1' != c &&
                                '2' != c &&
                                '3' != c &&
                                '4' != c &&
                                '5' != c &&
                                '6' != c &&
                                '7' != c &&
                                '8' != c &&
                                '9' != c &&
                                '*' != c) continue;
                            formatedValue += c;
                        }

                        formatedValue = Tools.StringMaxSize(formatedValue, 20);
                        break;
                    }
                case BS8521DeviceDriverEnum.StepType.ST002_CallSequence:
                    {
                        formatedValue = Tools.StringMaxSize(Tools.keepOnlyDigits(value), 8);
                        break;
                    }
                case BS8521DeviceDriverEnum.StepType.ST003_2DigitsNumber:
                    {
                        // Digits are cut to two, then left-padded with zeros: "7" becomes "07",
                        // "123" becomes "12", and "" becomes "00".
                        formatedValue = Tools.StringMinSize(Tools.StringMaxSize(Tools.keepOnlyDigits(value), 2), 2);
                        break;
                    }
                case BS8521DeviceDriverEnum.StepType.ST004_DeviceId:
                    {
                        formatedValue = Tools.StringMaxSize(Tools.keepOnlyDigits(value), 20);
                        break;
                    }
                case BS8521DeviceDriverEnum.StepType.ST005_PinCode:
                    {
                        // Same as the two-digit rule with width 4: "12a" becomes "0012" and
                        // "12345" becomes "1234".
                        formatedValue = Tools.StringMinSize(Tools.StringMaxSize(Tools.keepOnlyDigits(value), 4), 4);
                        break;
                    }
                case BS8521DeviceDriverEnum.StepType.ST006_Bool:
                    {
                        // Only the exact string "1" gives "01"; "01", "true" and "" all give "00".
                        if (value == "1")
                            formatedValue = "01";
                        else
                            formatedValue = "00";
                        break;
                    }
                default:
                    {
                        throw new Exception("BS8521 Unknown type :" + type);
                    }
            }

            return formatedValue;
        }
    }
}
