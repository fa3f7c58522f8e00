/*
 * Formats step and substep numbers into XML value elements, and offers small string helpers.
 * AddXmlValue and AddEEXmlValue use the shared generic config and append to a StringBuilder. The
 * WithConfig variants take any XmlNodeValueConfig, build an address with GetAddr or GetEEAddr, and
 * wrap the value with GetXml followed by a separator that defaults to a newline.
 */
using System.Text;
using ProtocolUtilities.common.Xml;

namespace ProtocolUtilities.common
{
    public class Tools
    {
        /// <summary>
        /// Add new line at the end of string
        /// </summary>
        /// <value>string</value>
        public const string DEFAULT_XML_SEPARATOR = "\n";
        /// <summary>
        /// Used by the overloads that take no config; it is never reassigned, so they always write
        /// the generic names and the 0x prefix.
        /// </summary>
        private static XmlNodeValueConfig NodeValueConfig = new GenericXmlNodeValueConfig();
        
        private Tools()
        {
        }

        #region Formatting functions
        /// <summary>
        /// Returns a string at max size
        /// Cut the string at the max and keep the maxsize first chars of it.
        /// </summary>           
        /// <returns>string</returns>
        public static string StringMaxSize(string str, int maxsize)
        {
            // A null str throws; a maxsize at or above the length returns str unchanged.
            if (str.Length > maxsize)
                return str.Substring(0, maxsize);
            else
                return str;
        }

        /// <summary>
        /// Returns a string at min size
        /// </summary>           
        /// <returns>string</returns>
        public static string StringMinSize(string str, int minsize)
        {
            string result = str;

            // Left-pads with '0' up to minsize, so "7" with 3 gives "007"; strings already long
            // enough come back as they are.
            for (int i = result.Length; i < minsize; i++)
                result = "0" + result;

            return result;
        }

        /// <summary>
        /// Add the value to the StringBuilder in xml format
        /// </summary>
        /// <example>AddXmlValue(02, 09, "1", sb);</example>
        public static void AddXmlValue(int step, int substep, string value, StringBuilder sb)
        {
            AddXmlValue(step, substep, value, sb, false);
        }

        public static void AddXmlValue(int step, int substep, string value, StringBuilder sb, bool shortFormat)
        {
            AddXmlValueWithConfig(step, substep, value, sb, shortFormat, NodeValueConfig);
        }

        public static void AddEEXmlValue(int substep, string value, StringBuilder sb)
        {
            AddEEXmlValueWithConfig(substep, value, sb, NodeValueConfig);
        }

        public static void AddXmlValueWithConfig(int step, int substep, string value, StringBuilder sb, bool shortFormat, XmlNodeValueConfig config, string separator = DEFAULT_XML_SEPARATOR)
        {
            string xmlvalue = GetXmlValueWithConfig(step, substep, value, shortFormat, config, separator);
            sb.Append(xmlvalue);
        }

        public static void AddEEXmlValueWithConfig(int substep, string value, StringBuilder sb, XmlNodeValueConfig config, string separator = DEFAULT_XML_SEPARATOR)
        {
            sb.Append(GetEEXmlValueWithConfig(substep, value, config, separator));
        }
        
        public static string GetXmlValueWithConfig(int step, int substep, string value, bool shortFormat, XmlNodeValueConfig config, string separator = DEFAULT_XML_SEPARATOR)
        {
            var addr = GetAddr(step, substep, shortFormat, config);
            return GetXml(addr, value, config, separator);
        }

        public static string GetEEXmlValueWithConfig(int substep, string value, XmlNodeValueConfig config, string separator = DEFAULT_XML_SEPARATOR)
        {
            var addr = GetEEAddr(substep, config);
            return GetXml(addr, value, config, separator);
        }

        public static string GetEEAddr(int substep, XmlNodeValueConfig config)
        {
            // The substep is padded to two digits and cut to two. With the generic config, 9 gives
            // "0xEE09" and 123 gives "0xEE12".
            return config.AddrValuePrefix + "EE" + StringMaxSize("" + substep.ToString("00"), 2);
        }

        public static string GetAddr(int step, int substep, bool shortFormat, XmlNodeValueConfig config)
        {
            string addr = config.AddrValuePrefix;
            // Steps of 100 and above get an 'A' and three digits. Step 105 with substep 3 gives
            // "0xA10503", or "0xA105" in short format; shortFormat drops the substep only for
            // these steps.
            if (step >= 100)
            {
                addr = addr + "A" + StringMaxSize("" + step.ToString("000"), 3);
            }
            else
            {
                // Below 100 the step takes two digits, so step 2 with substep 9 gives "0x0209".
                addr += StringMaxSize("" + step.ToString("00"), 2);
            }
            if (!(step >= 100 && shortFormat))
            {
                addr += StringMaxSize("" + substep.ToString("00"), 2);
            }
            return addr;        
        }

        public static string GetXml(string addr, string value, XmlNodeValueConfig config, string separator)
        {
            // With the generic config, step 2, substep 9 and value "1" yield a "value" element
            // with addr="0x0209" around "1", then the separator. The value is inserted as given,
            // so any XML escaping is up to the caller.
            return string.Format("<{0} {1}=\"{2}\">{3}</{0}>{4}", config.ValueNode, config.AddrAttribute, addr, value, separator);
        }
        #endregion

        /// <summary>
        /// Keeps only the ASCII digits 0 to 9, in order, so "+33 (1) 45" gives "33145"; empty or
        /// digit-free input gives an empty string.
        /// </summary>
        public static string keepOnlyDigits(string value)
        {
            string val = "";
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
                    '9' != c) continue;
                val += c;
            }
            return val;
        }
    }
}
