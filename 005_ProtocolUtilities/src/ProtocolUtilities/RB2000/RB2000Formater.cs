/*
 * Collects RB2000 values keyed by step and substep, plus a step type for each key, and turns them
 * into output strings in several formats. Callers fill the data with Add and DefineType (or
 * SetValues). Every output method starts from CreateXMLData, which walks the sorted values,
 * applies per-step rules and writes each kept value as an XML value node. ToRB2000 either returns
 * that XML as is or reparses it into a stream of 4-bit digits with C and CE delimiters. It packs
 * those digits two per byte into packets and wraps each packet in a record header and a 68…16
 * frame with a checksum. ToXmlRB2000LimitedPackets and ToTAFPPRaw split the same XML by size
 * without breaking a step apart, and CreatePinCodeDatagram builds a standalone framed PIN message.
 */
using ProtocolUtilities.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace ProtocolUtilities.RB2000
{
    /// <summary>
    /// _values and _types accumulate until Clear, so one instance can produce several output
    /// formats from the same data. Flags set by constructors and setters are read on every output
    /// call.
    /// </summary>
    public class RB2000Formater : ProtocolTool
    {
        /// <summary>
        /// Supplies the value-node settings passed when writing each value, the address prefix and
        /// attribute used to parse addresses, and the XPath used to read the generated XML back, so
        /// replacing it affects both writing and reading.
        /// </summary>
        private RB2000XmlConfig _xmlConfig;
        /// <summary>
        /// When true, ToRB2000 returns the XML fragment instead of framed byte packets.
        /// </summary>
        private bool _xmlBased;
        /// <summary>
        /// When true, every stored value is formatted as ST003_AudioMessage, and entries need no
        /// type from DefineType.
        /// </summary>
        private bool _forceTypeAsItIs;
        /// <summary>
        /// Selects record codes 0x80/0x81 instead of 0x70/0x71 and allows the compatibility record;
        /// only the byte constructors set it.
        /// </summary>
        private bool _forSDCardOutputOfHTS62_2AndAbove;
        /// <summary>
        /// In SD card mode a non-zero value adds a leading 01 85 &lt;id&gt; record before the data
        /// packets; zero adds none.
        /// </summary>
        private byte _compatibilityModeIdentifier;
        /// <summary>
        /// Together with the next flag, this decides whether empty, "A" or "a" values of fufi-code
        /// steps 90-99 and 130-139 are dropped or emitted; see CreateXMLData.
        /// </summary>
        private bool _allowRFPendantsDeletionUsingEmptyString;
        private bool _allowRFPendantsDeletionUsingA;
        /// <summary>
        /// Entries with no type here are skipped by CreateXMLData unless _forceTypeAsItIs is set.
        /// </summary>
        private Dictionary<StepSubStepPair, RB2000DeviceDriverEnum.StepType> _types = new Dictionary<StepSubStepPair, RB2000DeviceDriverEnum.StepType>();
        /// <summary>
        /// Ordered by StepSubStepPairComparer; CreateXMLData looks ahead to the next key by index,
        /// so its rules depend on this ordering.
        /// </summary>
        private SortedList<StepSubStepPair, string> _values = new SortedList<StepSubStepPair, string>(new StepSubStepPairComparer<StepSubStepPair>());

        public RB2000Formater(bool xmlBased)
        {
            _xmlBased = xmlBased;
            _compatibilityModeIdentifier = 0x00;
            _forSDCardOutputOfHTS62_2AndAbove = false;
            // The default config stays in use until UseShortConfig or SetXmlConfig replaces it.
            _xmlConfig = new RB2000XmlDefaultConfig();
        }

        public RB2000Formater(bool xmlBased, bool allowRfPendantsDeletionUsingEmptyString)
            : this(xmlBased)
        {
            _allowRFPendantsDeletionUsingEmptyString = allowRfPendantsDeletionUsingEmptyString;
        }

        public RB2000Formater(bool xmlBased, bool allowRfPendantsDeletionUsingEmptyString, bool allowRfPendantsDeletionUsingA)
            : this(xmlBased)
        {
            _allowRFPendantsDeletionUsingEmptyString = allowRfPendantsDeletionUsingEmptyString;
            _allowRFPendantsDeletionUsingA = allowRfPendantsDeletionUsingA;
        }

        /// <summary>
        /// The byte-based constructors always produce the non-XML format and mark output as SD card
        /// output, even when the identifier is zero; zero only suppresses the compatibility record.
        /// </summary>
        public RB2000Formater(byte compatibilityModeIdentifier)
            :this(false)
        {
            _forSDCardOutputOfHTS62_2AndAbove = true;
            _compatibilityModeIdentifier = compatibilityModeIdentifier;
        }

        public RB2000Formater(byte compatibilityModeIdentifier, bool allowRfPendantsDeletionUsingEmptyString)
            : this(compatibilityModeIdentifier)
        {
            _allowRFPendantsDeletionUsingEmptyString = allowRfPendantsDeletionUsingEmptyString;
        }

        public RB2000Formater(byte compatibilityModeIdentifier, bool allowRfPendantsDeletionUsingEmptyString, bool allowRfPendantsDeletionUsingA)
            : this(compatibilityModeIdentifier)
        {
            _allowRFPendantsDeletionUsingEmptyString = allowRfPendantsDeletionUsingEmptyString;
            _allowRFPendantsDeletionUsingA = allowRfPendantsDeletionUsingA;
        }

        public void SetXmlConfig(RB2000XmlConfig config)
        {
            _xmlConfig = config;
        }

        public RB2000XmlConfig GetXmlConfig()
        {
            return _xmlConfig;
        }

        /// <summary>
        /// Method used to modify <seealso cref="RB2000Formater"/> object _xmlConfig parameter. When called,
        /// method uses short address based XML format.
        /// </summary>
        public void UseShortConfig()
        {
            _xmlConfig = new RB2000XmlShortConfig();
        }

        public void ForceTypeAsItIs(bool val)
        {
            _forceTypeAsItIs = val;
        }

        /// <summary>
        /// A repeated step/substep overwrites the earlier value, so the last call wins.
        /// </summary>
        public void Add(int step, int subStep, string value)
        {
            StepSubStepPair key = new StepSubStepPair(step, subStep);
            if (_values.ContainsKey(key))
            {
                _values[key] = value;
            }
            else
            {
                _values.Add(key, value);
            }
        }

        /// <summary>
        /// The int is cast to StepType without a range check; a later call for the same key
        /// replaces the type.
        /// </summary>
        public void DefineType(int step, int subStep, int type)
        {
            StepSubStepPair key = new StepSubStepPair(step, subStep);
            if (_types.ContainsKey(key))
            {
                _types[key] = (RB2000DeviceDriverEnum.StepType)type;
            }
            else
            {
                _types.Add(key, (RB2000DeviceDriverEnum.StepType)type);
            }
        }

        /// <summary>
        /// Only the data is reset; the config, the flags and the deletion options stay as they
        /// were.
        /// </summary>
        public void Clear()
        {
            _values.Clear();
            _types.Clear();
        }

        /// <summary>
        /// The passed list becomes the live store rather than a copy, so its own comparer decides
        /// the order CreateXMLData walks.
        /// </summary>
        public void SetValues(SortedList<StepSubStepPair, string> values)
        {
            _values = values;
        }

        /// <summary>
        /// In non-XML mode the XML is converted to one digit per byte, then packed two digits per
        /// byte into packets. A new packet starts only at a step boundary, and only if the next
        /// step would bring the current packet to 108 bytes or more.
        /// </summary>
        public string[] ToRB2000()
        {
            string xmlData = CreateXMLData();
            if (_xmlBased) //in case when output RB2000 format is XML based, output is just XmlData string
            {
                return new string[] { xmlData };
            }
            //else go for the older, non XML based format
            List<byte> byteArray = ToByteArray(xmlData);
            List<List<byte>> packets = new List<List<byte>>();
            List<byte> packet = new List<byte>();
            // upperNibble true means the next digit goes into the low half of a fresh byte; nibble
            // starts as 0xFF so an unpaired digit is padded with F.
            bool upperNibble = true;
            byte nibble = 0xFF;
            for (int i = 0; i < byteArray.Count; i++)
            {
                // Fires on the first digit after a CE pair, i.e. at the start of a new step.
                if (i > 2 && byteArray[i - 2] == 0x0C && byteArray[i - 1] == 0x0E)
                {
                    int nextIndex = GetNextCE(byteArray, i);
                    // Estimates the next step's size in bytes from its digit count up to its CE.
                    // Example: 100 bytes already in the packet and the next CE 14 digits ahead
                    // gives 100 + 16/2 = 108, so a new packet starts. When no CE follows,
                    // nextIndex is -1, the estimate is negative, and no split happens.
                    if (packet.Count + (nextIndex - i + 2) / 2 >= 108)
                    {
                        // A pending half byte is closed with F in its high half before the packet
                        // is stored, so no digit carries over into the next packet.
                        if (!upperNibble)
                        {
                            packet.Add(nibble);
                            nibble = 0xFF;
                            upperNibble = true;
                        }
                        packets.Add(packet);
                        packet = new List<byte>();
                    }
                }

                byte b = byteArray[i];

                // The first digit of a pair lands in the low nibble and the second in the high
                // nibble: digits 1 then 2 give 0x21.
                if (upperNibble)
                {
                    nibble = (byte)(nibble & 0xF0 | (b & 0x0F));
                }
                else
                {
                    nibble = (byte)(nibble & 0x0F | ((b & 0x0F) << 4));
                    packet.Add(nibble);
                    nibble = 0xFF;
                }
                upperNibble = !upperNibble;
            }

            // An odd digit count leaves one digit pending; it is stored with an F high nibble,
            // e.g. a final 0x0E becomes 0xFE.
            if (!upperNibble)
            {
                packet.Add(nibble);
            }

            packets.Add(packet);

            return FinalizeOutputFormat(packets).ToArray();
        }

        /// <summary>
        /// Each packet gets a record header and then the outer frame, and is rendered as a
        /// space-separated hex string, one string per packet.
        /// </summary>
        private List<string> FinalizeOutputFormat(List<List<byte>> packets)
        {
            List<string> result = new List<string>();
            if (_forSDCardOutputOfHTS62_2AndAbove)
            {
                // The compatibility record is framed but gets no record header, and it precedes
                // all data packets.
                if (_compatibilityModeIdentifier > 0 )
                {
                    List<byte> packet = CreateRB2000CMIRecord(_compatibilityModeIdentifier);
                    AddRB2000HeaderAndFooter(packet);
                    result.Add(ByteArrayToString(packet));
                }                
            }

            for (int i = 0; i < packets.Count; i++)
            {
                List<byte> packet = packets[i];
                // Only the final packet is flagged as last, which selects 0x71 or 0x81 in its
                // header.
                AddRecordHeader(packet, i == packets.Count - 1);
                AddRB2000HeaderAndFooter(packet);
                result.Add(ByteArrayToString(packet));
            }
            return result;
        }

        /// <summary>
        /// Prepends three bytes: the data length plus one, a record code, and 0x01. Example: 5 data
        /// bytes in the last non-SD packet give 06 71 01 followed by the data.
        /// </summary>
        private void AddRecordHeader(List<byte> packet, bool lastPacket)
        {
            int packetSize = packet.Count;
            packet.Insert(0, (byte)(packetSize + 1));
            if(_forSDCardOutputOfHTS62_2AndAbove) //when out RB2000 file is for SD card
            {
                if (lastPacket)
                {
                    packet.Insert(1, 0x81);
                }
                else
                {
                    packet.Insert(1, 0x80);
                }
            }
            else
            {
                if (lastPacket)
                {
                    packet.Insert(1, 0x71);
                }
                else
                {
                    packet.Insert(1, 0x70);
                }
            }
            
            packet.Insert(2, 0x01);
        }

        /// <summary>
        /// Builds the three payload bytes 01 85 &lt;id&gt;, which are later framed like any packet.
        /// </summary>
        private List<byte> CreateRB2000CMIRecord(byte compatibilityModeIdentifier)
        {
            List<byte> packet = new List<byte>();
            packet.Insert(0, 0x01);
            packet.Insert(1, 0x85);
            packet.Insert(2, compatibilityModeIdentifier);
            return packet;
        }

        /// <summary>
        /// Turns each XML value node into digit bytes: the step digits (for substep 00 only), the
        /// value digits, then C after a value that is followed by another substep of the same step,
        /// or C E otherwise. A single E ends the stream.
        /// </summary>
        private List<byte> ToByteArray(string xmlData)
        {
            List<byte> byteArray = new List<byte>();
            
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null; //this is to avoid automatically urls to be parsed as xml urls. if this is not included, error is generated if xml data contan urls.
            // The generated XML is a sequence of sibling nodes, so it is wrapped in one root
            // element to form a valid document.
            doc.InnerXml = "<root>" + xmlData + "</root>";
            XmlNodeList listOfNodes = doc.SelectNodes(_xmlConfig.GenerateValuePath());
            foreach (XmlNode node in listOfNodes)
            {
                string strAddress = node.Attributes[_xmlConfig.ValueNode.AddrAttribute].Value;
                string strValue = node.InnerText;

                string strStep = "";
                string strSubStep = "";
                ExtractStepSubStep(strAddress, ref strStep, ref strSubStep);

                // True when the next sibling belongs to the same step with a non-00 substep, so
                // only C is written and the step stays open.
                bool substepZeroEnder = false;

                if (node.NextSibling != null)
                {
                    //check if next node belongs to the same step with substep other than 00
                    string nextAddress = node.NextSibling.Attributes[_xmlConfig.ValueNode.AddrAttribute].Value;
                    string strNextStep = "";
                    string strNextSubStep = "";
                    ExtractStepSubStep(nextAddress, ref strNextStep, ref strNextSubStep);

                    if (strNextStep == strStep && strNextSubStep != "00")
                        substepZeroEnder = true;
                }

                // The exact address string 0x0400 writes a single 0x04 digit in place of the two
                // step digits; its value follows as usual.
                if (strAddress == "0x0400") //step 4 1st don't care
                {
                    byteArray.Add(0x04);
                }
                else if (strSubStep == "00")
                {
                    AddValue(byteArray, strStep);
                }
                AddValue(byteArray, strValue);

                // Example: nodes 1200=3, 1201=5, 1300=7 give digits 1 2 3 C 5 C E 1 3 7 C E, then
                // the final E.
                if (substepZeroEnder)
                {
                    byteArray.Add(0x0C);
                }
                else
                {
                    byteArray.Add(0x0C);
                    byteArray.Add(0x0E);
                }
                    
            }
            // The terminator becomes the last digit packed by ToRB2000.
            byteArray.Add(0x0E); //termination
            return byteArray;
        }

        /// <summary>
        /// Strips the configured prefix when present, then splits the rest. An address containing A
        /// or a has a 4-character step (e.g. 00A101 gives step 00A1, substep 01); otherwise the
        /// step is 2 characters (0401 gives 04 and 01). Shorter addresses throw from the indexing.
        /// </summary>
        protected void ExtractStepSubStep(string address, ref string step, ref string subStep)
        {
            if (address.StartsWith(_xmlConfig.ValueNode.AddrValuePrefix))
            {
                address = address.Remove(0, _xmlConfig.ValueNode.AddrValuePrefix.Length);
            }

            if (address.Contains("A") || address.Contains("a"))
            {
                step = address.Substring(0, 4);     //eg. 00A1
                subStep = address[4].ToString() + address[5].ToString();
            }
            else
            {
                step = address[0].ToString() + address[1].ToString();
                subStep = address[2].ToString() + address[3].ToString();
            }
        }

        /// <summary>
        /// Frames a payload as 68 L L 68 08 04 payload CS 16. L counts 08, 04 and the payload, and
        /// CS is the byte sum from 08 onward. Example: payload 01 85 02 gives L = 05 and CS =
        /// 08+04+01+85+02 = 0x94.
        /// </summary>
        private void AddRB2000HeaderAndFooter(List<byte> packet)
        {
            int packetSize = packet.Count;
            packet.Insert(0, 0x68);
            packet.Insert(1, (byte)(packetSize+2));
            packet.Insert(2, (byte)(packetSize + 2));
            packet.Insert(3, 0x68);

            packet.Insert(4, 0x08);
            packet.Insert(5, 0x04);

            // Byte addition wraps, so the checksum is the sum modulo 256.
            byte checksum = 0;
            for (int i = 4; i < packet.Count; i++)
            {
                checksum += packet[i];
            }
            packet.Add(checksum);

            packet.Add(0x16);
        }

        /// <summary>
        /// Returns the index of the 0x0C of the first C E pair at or after pos, or -1 when none
        /// follows.
        /// </summary>
        private int GetNextCE(List<byte> byteArray, int pos)
        {
            for (int i = pos; i < byteArray.Count-1; i++)
            {
                if (byteArray[i] == 0x0C && byteArray[i + 1] == 0x0E)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Walks the values in sorted order and applies step-specific rules: skip, rewrite, merge
        /// with the next entry, or format normally. Each kept value is appended as an XML value
        /// node through Tools.AddXmlValueWithConfig.
        /// </summary>
        private string CreateXMLData()
        {
            StringBuilder xmlData = new StringBuilder();
            // Once set, the contact flag stays set for the rest of this call; the fufi-off flag is
            // reset at step 4 and at step 40, substep 0.
            bool specialCaseContactFufiFormat = false;
            bool specialCaseFufiOff = false;

            // Remembers the last pendant step (10-19) whose substep 0 was empty, so that step's
            // later substeps are dropped.
            int lastPendantStep = -1;

            foreach (KeyValuePair<StepSubStepPair, string > entry in _values)
            {
                int step = entry.Key.Step;
                int subStep = entry.Key.SubStep;
                // Null values are treated as empty, and surrounding spaces are removed before any
                // comparison.
                string dataValue = (entry.Value != null) ? entry.Value.Trim() : string.Empty;

                int nextStep = -1;
                int nextSubStep = -1;
                RB2000DeviceDriverEnum.StepType nextType = RB2000DeviceDriverEnum.StepType.Nothing;
                string nextDataValue = "";

                // Looks up the following key, value and type so a substep 0 entry can absorb its
                // substep 1. nextDataValue is null when the next stored value is null.
                int index = _values.IndexOfKey(entry.Key);
                if (_values.Count > index + 1)
                {
                    StepSubStepPair nextKey = _values.Keys[index + 1];  //this only works if SortedList has IComparable as parameter passed by constructor.
                    nextStep = nextKey.Step;
                    nextSubStep = nextKey.SubStep;
                    nextDataValue = (_values[nextKey] != null) ? _values[nextKey].Trim() : null;
                    if(_types.ContainsKey(nextKey))
                        nextType = _types[nextKey];
                }


                try
                {
                    RB2000DeviceDriverEnum.StepType type = RB2000DeviceDriverEnum.StepType.Nothing;
                    // Without forcing, any entry lacking a type from DefineType is skipped
                    // entirely.
                    if (_forceTypeAsItIs)
                    {
                        type = RB2000DeviceDriverEnum.StepType.ST003_AudioMessage;
                    }
                    else
                    {
                        if (!_types.ContainsKey(entry.Key))
                            continue;
                        type = _types[entry.Key];
                    }
                    
                    // A step 4 ST011 value other than 99 makes step 4 substeps 2 to 5 drop out
                    // below.
                    if (step == 4 && subStep == 0 && type == RB2000DeviceDriverEnum.StepType.ST011_HTS5xAndHTS3100xxBCDFormat && dataValue != "99") //not fufi off, encode and pad
                    {
                        specialCaseContactFufiFormat = true;
                    }

                    if ((step == 4 || step == 40) && subStep == 0)
                    {
                        specialCaseFufiOff = false; //each of steps 4 and 40 has its own fufi off
                    }

                    // Value 99 at substep 0 of step 4 or 40 with type ST011 marks fufi off for
                    // that step.
                    if (step == 4 && subStep == 0 && type == RB2000DeviceDriverEnum.StepType.ST011_HTS5xAndHTS3100xxBCDFormat && dataValue == "99" //Fufi off,encode and pad
                        || step == 40 && subStep == 0 && type == RB2000DeviceDriverEnum.StepType.ST011_HTS5xAndHTS3100xxBCDFormat && dataValue == "99") //Fufi off, encode and pad
                    {
                        specialCaseFufiOff = true;
                    }


                    if (specialCaseContactFufiFormat && step == 4)
                    {
                        if (subStep == 2 || subStep == 3 || subStep == 4 || subStep == 5)
                        {
                            continue;
                        }
                    }

                    // With fufi off, substep 1 of the same step is written as 0 whatever its
                    // stored value, e.g. 0401=5 becomes 0.
                    if (specialCaseFufiOff && step == 4 && subStep == 1 ||
                        specialCaseFufiOff && step == 40 && subStep == 1)
                    {
                        dataValue = "0";
                    }

                   

                    if (step >= 10 && step <= 19 && subStep == 0 && dataValue == string.Empty)
                    {
                        lastPendantStep = step;
                    }

                    // Example: 1200 empty causes 1201 and 1202 to be skipped, while 1200 itself is
                    // still written.
                    if (step >= 10 && step <= 19 && subStep > 0 && lastPendantStep == step)
                    {
                        continue;
                    }

                    // Any empty value in step 75 is skipped, whatever its substep.
                    if (step == 75 && dataValue == string.Empty)
                    {
                        continue;
                    }


                    // A substep 0 value of 7 with type ST012 in steps 80-89 or 150-159 absorbs the
                    // following substep 1. For example, 8000=7 and 8001=X become one node at 8000
                    // holding 7A plus X formatted with substep 1's type.
                    if (step >= 80 && step <= 89 && subStep == 0 && type == RB2000DeviceDriverEnum.StepType.ST012_Step80_89SpecificHandling && dataValue == "7"
                        || step >= 150 && step <= 159 && subStep == 0 && type == RB2000DeviceDriverEnum.StepType.ST012_Step80_89SpecificHandling && dataValue == "7")
                    {                        
                        // If substep 1 does not follow, the 7 falls through and is formatted
                        // normally.
                        if (nextStep == step && nextSubStep == 1)  
                        {
                            string strCSM = RB2000Data.Format(nextDataValue, nextType);
                            Tools.AddXmlValueWithConfig(step, subStep, "7A" + strCSM, xmlData, false, _xmlConfig.ValueNode, "\n");
                            continue;

                        }
                    }
                    
                    // Substep 1 in these ranges is never written on its own, whether or not it was
                    // merged.
                    if (step >= 80 && step <= 89 && subStep == 1)
                    {
                        continue;
                    }

                    if (step >= 150 && step <= 159 && subStep == 1)
                    {
                        continue;
                    }

                    bool specialCaseFufiCodeFormatsStandby = false;

                    if (step >= 90 && step <= 99 && type == RB2000DeviceDriverEnum.StepType.ST006_FufiCode ||
                        step >= 90 && step <= 99 && type == RB2000DeviceDriverEnum.StepType.ST014_FufiCode5DigitsLimited)
                    {
                        specialCaseFufiCodeFormatsStandby = true;
                    }

                    
                    if (step >= 130 && step <= 139 && type == RB2000DeviceDriverEnum.StepType.ST006_FufiCode || 
                        step >= 130 && step <= 139 && type == RB2000DeviceDriverEnum.StepType.ST014_FufiCode5DigitsLimited)
                    {
                        specialCaseFufiCodeFormatsStandby = true;
                    }


                    // For empty, A or a values: with neither deletion flag set, the entry is
                    // skipped. With the A flag set, empty is skipped and A or a is written as an
                    // empty value. With only the empty-string flag set, the value is written
                    // unchanged.
                    if (specialCaseFufiCodeFormatsStandby)
                    {
                        if (dataValue == string.Empty || dataValue == "A" || dataValue == "a")
                        {
                            if (!_allowRFPendantsDeletionUsingEmptyString && !_allowRFPendantsDeletionUsingA)
                            {
                                continue;
                            }
                            else
                            {
                                if (_allowRFPendantsDeletionUsingA && dataValue == string.Empty)
                                {
                                    continue;
                                }
                                if(_allowRFPendantsDeletionUsingA)
                                {
                                    if (dataValue == "A" || dataValue == "a")
                                    {
                                        dataValue = string.Empty;
                                    }
                                }
                            }
                        }
                    }

                    
                    string formattedValue = RB2000Data.Format(dataValue, type);
                    Tools.AddXmlValueWithConfig(step, subStep, formattedValue, xmlData, false, _xmlConfig.ValueNode, "\n");
                }
                catch (Exception)
                {
                    // Any exception while formatting or adding one entry drops just that entry and
                    // moves on.
                    continue;
                }
            }

            return xmlData.ToString();
        }
        
        /// <summary>
        /// Renders bytes as uppercase two-digit hex separated by single spaces, e.g. 68 05 05 68.
        /// </summary>
        private string ByteArrayToString(List<byte> byteArray)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in byteArray)
            {
                sb.Append(b.ToString("X2"));
                sb.Append(" ");
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Writes one digit byte per character: A-F in either case map to 0x0A-0x0F and 0-9 map to
        /// 0-9.
        /// </summary>
        private void AddValue(List<byte> byteArray, string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                switch (ch) 
                {
                    case 'A':
                    case 'a':
                        byteArray.Add(0x0A);
                        break;
                    case 'B':
                    case 'b':
                        byteArray.Add(0x0B);
                        break;
                    case 'C':
                    case 'c':
                        byteArray.Add(0x0C);
                        break;
                    case 'D':
                    case 'd':
                        byteArray.Add(0x0D);
                        break;
                    case 'E':
                    case 'e':
                        byteArray.Add(0x0E);
                        break;
                    case 'F':
                    case 'f':
                        byteArray.Add(0x0F);
                        break;
                    default:
                        byteArray.Add((byte)(ch - 48));
                        break;
                }
            }
        }

        /// <summary>
        /// Splits the XML into chunks of whole value nodes, counting only inner-text length. A
        /// chunk is closed only when it has reached the recommended size and the next node starts a
        /// new step, so chunks may exceed the size, and one step is never split.
        /// </summary>
        public string[] ToXmlRB2000LimitedPackets(int recommendedPacketSize)
        {
            string xmlData = CreateXMLData();

            List<string> result = new List<string>();

            StringBuilder dataPacket = new StringBuilder();

            int currentPacketSize = 0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null; //this is to avoid automatically urls to be parsed as xml urls. if this is not included, error is generated if xml data contan urls.
            doc.InnerXml = "<root>" + xmlData + "</root>";
            XmlNodeList listOfNodes = doc.SelectNodes(_xmlConfig.GenerateValuePath());
            foreach (XmlNode node in listOfNodes)
            {
                string strAddress = node.Attributes[_xmlConfig.ValueNode.AddrAttribute].Value;

                string strStep = "";
                string strSubStep = "";

                ExtractStepSubStep(strAddress, ref strStep, ref strSubStep);

                bool sameStepAsPrevious = false;

                if (node.PreviousSibling != null)
                {
                    //check if previous node belongs to the same step
                    string nextAddress = node.PreviousSibling.Attributes[_xmlConfig.ValueNode.AddrAttribute].Value;
                    string strNextStep = "";
                    string strNextSubStep = "";
                    ExtractStepSubStep(nextAddress, ref strNextStep, ref strNextSubStep);

                    if (strNextStep == strStep)
                    {
                        sameStepAsPrevious = true;
                    }
                }

                if (currentPacketSize >= recommendedPacketSize && !sameStepAsPrevious)
                {
                    result.Add(dataPacket.ToString());
                    dataPacket.Length = 0;
                    currentPacketSize = 0;
                }


                dataPacket.Append(node.OuterXml);
                // Only the value text counts toward the size; tags and attributes are ignored.
                currentPacketSize += node.InnerText.Length;
            }
            // The last chunk is always added, so no value nodes yields one empty string.
            result.Add(dataPacket.ToString());
            return result.ToArray();
        }

        /// <summary>
        /// Builds plain digit strings: for each step, the step digits, then each substep value
        /// followed by C, and E after the step's last value. Messages are cut after a whole step
        /// once they reach the recommended length. Example: 0400=1, 0401=2, 0500=3 gives
        /// 041C2CE053CE.
        /// </summary>
        public string[] ToTAFPPRaw(int recommendedMessageSize)
        {
            //1. create xml data
            string xmlData = CreateXMLData();

            List<string> result = new List<string>();

            StringBuilder dataPacket = new StringBuilder();
            
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null; //this is to avoid automatically urls to be parsed as xml urls. if this is not included, error is generated if xml data contan urls.
            doc.InnerXml = "<root>" + xmlData + "</root>";
            XmlNodeList listOfNodes = doc.SelectNodes(_xmlConfig.GenerateValuePath());
            foreach (XmlNode node in listOfNodes)
            {
                string strAddress = node.Attributes[_xmlConfig.ValueNode.AddrAttribute].Value;
                string strValue = node.InnerText;

                string strStep = "";
                string strSubStep = "";

                ExtractStepSubStep(strAddress, ref strStep, ref strSubStep);

                // Only substep 00 nodes start output; the following substeps are written by the
                // inner loop, so the outer loop ignores them.
                if (strSubStep == "00")
                {
                    dataPacket.Append(strStep);
                    dataPacket.Append(strValue + "C");  //"C" iefuncode delimiter

                    string strThisStep = strStep;

                    XmlNode prevNode = node;

                    // Advances through siblings until the step changes or the siblings run out;
                    // both cases append E and end the loop.
                    while (strThisStep == strStep)
                    {
                        if (node.NextSibling != null && prevNode.NextSibling != null)
                        {
                            string nextAddress = prevNode.NextSibling.Attributes[_xmlConfig.ValueNode.AddrAttribute].Value;
                            string nextValue = prevNode.NextSibling.InnerText;
                            string strNextSubStep = "";

                            ExtractStepSubStep(nextAddress, ref strThisStep, ref strNextSubStep);
                            if (strThisStep == strStep)
                            {
                                dataPacket.Append(nextValue + "C");
                            }
                            else
                            {
                                dataPacket.Append("E"); //step end delimiter
                            }

                            prevNode = prevNode.NextSibling;
                        }
                        else
                        {
                            strThisStep = "";
                            dataPacket.Append("E"); //write E at the end
                        }
                    }

                    // The check runs only after a whole step, so a message can exceed
                    // recommendedMessageSize.
                    if (dataPacket.Length >= recommendedMessageSize)
                    {
                        result.Add(dataPacket.ToString());
                        dataPacket.Length = 0;
                    }
                }
            }

            if (dataPacket.Length > 0)
            {
                result.Add(dataPacket.ToString());
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds the payload 04 70 00 followed by three bytes of PIN digits, then frames it with
        /// the same header, footer and checksum as the data packets.
        /// </summary>
        public string CreatePinCodeDatagram(string pin)
        {
            List<byte> byteArray = new List<byte>();

            byteArray.Add(0x04);
            byteArray.Add(0x70);

            byteArray.Add(0x00);

            // Short PINs are left-padded with zeros to six digits; only the first six characters
            // of a longer PIN are used.
            while (pin.Length < 6)
                pin = "0" + pin;

            char[] chars = pin.ToCharArray();
            for (int i = 0; i < 6; i += 2)
            {
                // Each pair puts the second digit in the high nibble: 001234 gives 00, 21, 43.
                byte b = (byte)(((byte)((chars[i + 1] - 48) << 4)) | (byte)(chars[i] - 48));
                byteArray.Add(b);
            }

            AddRB2000HeaderAndFooter(byteArray);
            return ByteArrayToString(byteArray);
        }
    }
}
