namespace ProtocolUtilities.RB2000
  
  {
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using ProtocolUtilities.common;
  using ProtocolUtilities.common.Xml;
  using ProtocolUtilities.RB2000.StepTypes;
   
  public class RB2000Parser:ProtocolUtilities.common.ProtocolTool
    {

    #region Definitions
     private RB2000XmlConfig m_xmlConfig;
     
      private bool m_xmlBased;
     private bool m_forceTypeAsItIs;
     private byte m_compatibilityModeIdentifier;
     private enum PARSESTATE{
        ST_IDLE=0,
         ST_READ_STEP=1,
         ST_READ_VALUE=2
       };
     private PARSESTATE m_eParseState;
     private string m_step;
     private int m_subStep;
     private string m_sParseTemp;
     private bool m_extendedStep; 
     #endregion
      public bool IgnoreCompatibilityMode { get; set; }

      public byte DecodedCompatibilityModeIdentifier { get; private set; }

      private Dictionary<common.StepSubStepPair, RB2000DeviceDriverEnum.StepType> _types = new Dictionary<common.StepSubStepPair, RB2000DeviceDriverEnum.StepType>();
        private SortedList<common.StepSubStepPair, string> _values = new SortedList<common.StepSubStepPair, string>(new common.StepSubStepPairComparer<StepSubStepPair>());

        #region Constructor Part
        private RB2000Parser()
      {
        IgnoreCompatibilityMode = false;
        m_xmlConfig = new RB2000XmlDefaultConfig();
      }

      public RB2000Parser(bool xmlBased): this()
      {
          this.m_xmlBased = xmlBased;
      }
      public RB2000Parser(byte compatibilityModeIdentifier): this()
      {
        this.m_xmlBased = false;
        this.m_compatibilityModeIdentifier = compatibilityModeIdentifier;
      }
      #endregion

      public void SetXmlConfig(RB2000XmlConfig config)
      {
        this.m_xmlConfig = config;
      }
    public void ForceTypeAsItIs(bool val)
    {
        this.m_forceTypeAsItIs = val;
    }
    public void DefineType(int step, int subStep, int type)
    {
        common.StepSubStepPair stepSubStep = new common.StepSubStepPair(step, subStep);

        if (this._types.ContainsKey(stepSubStep))
        {
            _types[stepSubStep] = (RB2000DeviceDriverEnum.StepType)type;
        }
        else
        {
            this._types.Add(stepSubStep, (RB2000DeviceDriverEnum.StepType)type);
        }
    }
    public void Clear()
    {
        _values.Clear();
        _types.Clear();
    }
    public static bool IsValidRB2000Frame(string strValidate)
    {
        bool isValid = true;  
        List<byte> bytes = new List<byte>();
        try
        {
            foreach (string s in strValidate.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                byte b = byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
                bytes.Add(b);
            }
        }
        catch 
        {
            return false;
        }
        if(7 > bytes.Count )
        {
            return false;
        }
        if(104 != bytes[0] || 104 != bytes[3] || 22 != bytes[bytes.Count-1] )
        {
            return false;
        }
        if(bytes[1] != bytes[2] || bytes[1] != (bytes.Count - 6))
        {
            return false;
        }
        byte sum = 0;
        for (int i = 4; i < bytes.Count - 2; i++)
        {
            sum += bytes[i];
        }
        if(sum != bytes[bytes.Count-2]) 
        {
            isValid = false;
        }
        return isValid;
    }
      public void Parse(string[] RB2000Messages,bool hasStep40, bool RPFormat)
      {
          foreach (string message in RB2000Messages)
          {
              if (m_xmlBased)
              {
                  ParseXML(message);
              }
              else
                  ParseRB2000(message,hasStep40,RPFormat);
          }
      }
    
      private void ParseXML(string xmlData)
      {
          System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
          doc.XmlResolver = null;
          doc.InnerXml = "<root>"+xmlData+"</root>";

          m_xmlConfig = RB2000XmlConfigHelper.DetectConfig(doc);

          System.Xml.XmlNodeList nodes = doc.SelectNodes(m_xmlConfig.GenerateValuePath());
          foreach (System.Xml.XmlNode n in nodes)
          {
              try
              {
                 string address = n.Attributes[m_xmlConfig.ValueNode.AddrAttribute].Value;
                  int step = ParseStepNumber(address);
                  int subStep = ParseSubStepNumber(address);
                  string value = n.InnerText;
                  common.StepSubStepPair stepSubStep = new common.StepSubStepPair(step, subStep);
                  RB2000DeviceDriverEnum.StepType type = RB2000DeviceDriverEnum.StepType.ST003_AudioMessage;
                  if (!m_forceTypeAsItIs)
                  {
                      type = this._types[stepSubStep];
                  }
                  this.AddValue(step, subStep, type, value);
              }
              catch (Exception)
              {
                  continue;
              }
          }
          
      }

      protected int ParseStepNumber(string address)
      {
          if (address.StartsWith(m_xmlConfig.ValueNode.AddrValuePrefix))
          {
              address = address.Remove(0, m_xmlConfig.ValueNode.AddrValuePrefix.Length);
          }
          if (address.Contains("EE"))
              return 238;
          else if (address.Contains("A") || address.Contains("a"))
          {
              return int.Parse(address.Substring(1, 3));
          }
          else
              return int.Parse(address.Substring(0, 2));
      }

      protected int ParseSubStepNumber(string address)
      {
          return int.Parse(address[address.Length - 2].ToString() + address[address.Length - 1].ToString());
      }
      
      private void AddValue(int step, int substep, RB2000DeviceDriverEnum.StepType type, string value)
      {
          string realValue = string.Empty;
          switch (type)
          {
              case RB2000DeviceDriverEnum.StepType.ST001_General:
                  realValue = value;
                  break;
              case RB2000DeviceDriverEnum.StepType.ST002_PhoneNumer:
                  realValue = value;
                  realValue = realValue.Replace("e", "#");
                  realValue = realValue.Replace("E", "#");
                  if (realValue == "A")
                  {
                      realValue = "";
                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST003_AudioMessage:
                  realValue = value;
                  break;
              case RB2000DeviceDriverEnum.StepType.ST004_BCD:
                  realValue = Int32.Parse(value).ToString();
                  break;
              case RB2000DeviceDriverEnum.StepType.ST005_BitField:
                  if (value != string.Empty)
                  {
                      ulong val = 0;
                      for (byte j = 0; j < value.Length; j++)
                      {
                          char digit = value[j];
                          switch (digit)
                          {
                              case '1':
                                  val |= (1 << 0);
                                  break;
                              case '2':
                                  val |= (1 << 1);
                                  break;
                              case '3':
                                  val |= (1 << 2);
                                  break;
                              case '4':
                                  val |= (1 << 3);
                                  break;
                              case '5':
                                  val |= (1 << 4);
                                  break;
                              case '6':
                                  val |= (1 << 5);
                                  break;
                              case '7':
                                  val |= (1 << 6);
                                  break;
                              case '8':
                                  val |= (1 << 7);
                                  break;
                              case '9':
                                  val |= (1 << 8);
                                  break;
                              case '0':
                                  val |= (1 << 9);
                                  break;
                          }
                      }
                      realValue = val.ToString();
                  }
                  else
                  {
                      realValue = "1023";
                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST006_FufiCode:
                  realValue = value;
                  if (realValue == "A")
                  {
                      realValue = "";
                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST007_6DigitsDeviceNumber:
                  realValue = Tools.StringMaxSize(value, 6);
                  break;
              case RB2000DeviceDriverEnum.StepType.ST008_12DigitsDeviceNumber:
                  realValue = Tools.StringMaxSize(value, 12);
                  break;
              case RB2000DeviceDriverEnum.StepType.ST009_32DigitsDeviceNumber_RBIP:
                  realValue = Type09DeviceNumberLength32Constraints.Parse(value);
                  break;
              case RB2000DeviceDriverEnum.StepType.ST011_HTS5xAndHTS3100xxBCDFormat:
                  realValue = Int32.Parse(value).ToString();
                  break;
              case RB2000DeviceDriverEnum.StepType.ST012_Step80_89SpecificHandling:
                  if (value.StartsWith("7A"))
                  {
                      realValue = "7";
                      if (value.Length > 2)
                      {
                          StepSubStepPair pairOfSubStep1 = new StepSubStepPair(step, 1);
                          RB2000DeviceDriverEnum.StepType typeOfSubStep1 = this._types[pairOfSubStep1];
                          this.AddValue(step, 1, typeOfSubStep1, value.Substring(2, value.Length - 2));
                      }
                  }
                  else
                  {
                      realValue = value;
                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST015_PinCode:
                  realValue = value;
                  break;
              case RB2000DeviceDriverEnum.StepType.ST016_IPAddress:
                  realValue = value;
                  break;
              case RB2000DeviceDriverEnum.StepType.ST017_IPTestCall:
                  realValue = value;
                  break;
              case RB2000DeviceDriverEnum.StepType.ST018_SIMPinCode:
                  realValue = value;
                  if (realValue == "A")
                  {
                      realValue = "";
                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST019_OwnPhoneNumber:
                  realValue = value;
                  if (realValue == "A")
                  {
                      realValue = "";
                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST020_ForceProtocolType2DigitsMediaTypeUsed:
                  int intValue = 0;
                  int.TryParse(value, out intValue);
                  realValue = intValue.ToString();
                  break;
              case RB2000DeviceDriverEnum.StepType.ST021_CustomAPNTypes:
                  for (int i = 0; i <= value.Length - 3; i += 3)
                  {
                      string currentValue = value.Substring(i, 3);
                      try
                      {
                          char c = (char)(int.Parse(currentValue));
                          realValue += c.ToString();
                      }
                      catch 
                      {
                      }

                  }
                  break;
              case RB2000DeviceDriverEnum.StepType.ST022_DIPSwitch:
                    realValue = value;
                    break;
              case RB2000DeviceDriverEnum.StepType.ST023_SpecialValue:
                    realValue = value;
                    break;
              default:
                  realValue = value;
                  break;
          }

          StepSubStepPair stepSubStep = new StepSubStepPair(step, substep);
          if (this._values.ContainsKey(stepSubStep))
          {
              _values[stepSubStep] = realValue;
          }
          else
          {
              this._values.Add(stepSubStep, realValue);
          }
      }

       public void Add(int step, int subStep, string value)
      {
          StepSubStepPair pair = new StepSubStepPair(step, subStep);
          if (this._values.ContainsKey(pair))
          {
              this._values[pair] = value;
          }
          else
          {
              this._values.Add(pair, value);
          }

      }
      
      public SortedList<common.StepSubStepPair, string> GetValues()
      {
          return this._values;
      }

      private void ParseRB2000(string RB2000Message,bool hasStep40, bool RPFormat)
      {
          if (RB2000Message.Length > 12)
          {
              if (!RB2000Parser.IsValidRB2000Frame(RB2000Message))
              {
                  throw new IncorrectRB2000FormatException();
              }
              List<byte> byteArray = StringToByteArray(RB2000Message);
              List<byte> nibbles = new List<byte>();
              foreach (byte b in byteArray)
              {
                  nibbles.Add((byte)(b & 0xf));
                  nibbles.Add((byte)(b >> 4));
              }
              if (byteArray.Count >= 7)
              {
                  byte sum = 0;
                  for (int i = 4; i < byteArray.Count - 2; i++)
                  {
                      sum += byteArray[i];
                  }
                  if (sum != byteArray[byteArray.Count - 2])
                  {
                      throw new IncorrectRB2000FormatException();
                  }
                  this.m_eParseState = PARSESTATE.ST_IDLE;
                  m_sParseTemp = "";
                  byte recordType = byteArray[7];

                  //Start off by identifying the type
                  ParseRecord(hasStep40,  RPFormat, nibbles, byteArray, recordType);

              
              }
          }
      }

      private static List<byte> StringToByteArray(string RB2000Message)
      {
          List<byte> byteArray = new List<byte>();
          foreach (string s in RB2000Message.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
          {
              byte b = byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
              byteArray.Add(b);
          }
          return byteArray;
      }

      private void ParseRecord(bool hasStep40, bool RPFormat, List<byte> nibbles, List<byte> byteArray,byte recordType)
      {
          switch (recordType)
          {
              case 0x51:
                  ParseDeviceData(nibbles);
                  break;
              case 0x52:
                  ParseDeviceDataEx(nibbles);
                  break;
              case 0x85:
                  byte cmi = byteArray[8];
                  DecodedCompatibilityModeIdentifier = cmi;
                  if (IgnoreCompatibilityMode || CheckCMICompatibility(cmi, m_compatibilityModeIdentifier)==true)
                      ParseDeviceParameters(hasStep40, RPFormat, nibbles);
                  else 
                      throw new IncorrectRB2000FormatException();
                  break;
              case 0x70:
              case 0x71:
                  ParseDeviceParameters(hasStep40, RPFormat, nibbles);
                  break;
              case 0x80:
              case 0x81:
                  if (m_compatibilityModeIdentifier < 10)
                  {
                      throw new IncorrectRB2000FormatException();
                  }
                  else
                  {
                      ParseDeviceParameters(hasStep40, RPFormat, nibbles);
                  }
                  break;

              default:
                  break;
          }
      }

      private bool CheckCMICompatibility(byte cmi, byte compatibilityModeIdentifier)
      {
          if (cmi == 0)
          {
              return true;
          }
          else if (cmi < 9)
          {
              return false;
          }
          if (compatibilityModeIdentifier == 11)
          {
                if (cmi == 9 || cmi == 10)
            {
              return false;
            }     
          }
        if (cmi <=  compatibilityModeIdentifier)
            {
                return true;
            }
          return false;
      }

      private void ParseDeviceData(List<byte> nibbles)
      {
          int i = 16;
          string version;  
          string mcendVersion;
          string data = "";

          version = nibbles[i + 1].ToString("X") + nibbles[i + 0].ToString("X") + "." + nibbles[i + 3].ToString("X") + nibbles[i + 2].ToString("X");
          mcendVersion = nibbles[i + 5].ToString("X") + nibbles[i + 4].ToString("X") + "." + nibbles[i + 7].ToString("X") + nibbles[i + 6].ToString("X");
          for (int j = 10; j < 20; j++)
              data += nibbles[i + j].ToString("X");
          this._values.Add(new StepSubStepPair(0xee, 1), version);
          this._values.Add(new StepSubStepPair(0xee, 2), mcendVersion);
          this._values.Add(new StepSubStepPair(0xee, 4), data);
      }
      private void ParseDeviceDataEx(List<byte> nibbles)
      {
          int i = 16;
          string version;
          string mcendVersion;
          string arm9Version;
          string arm7Version;
          string data = "";
          version = nibbles[i + 1].ToString("X") + nibbles[i + 0].ToString("X") + "." + nibbles[i + 3].ToString("X") + nibbles[i + 2].ToString("X");
          mcendVersion = nibbles[i + 5].ToString("X") + nibbles[i + 4].ToString("X") + "." + nibbles[i + 7].ToString("X") + nibbles[i + 6].ToString("X");
          arm9Version = nibbles[i + 9].ToString("X") + nibbles[i + 8].ToString("X") + "." + nibbles[i + 11].ToString("X") + nibbles[i + 10].ToString("X");
          arm7Version = nibbles[i + 13].ToString("X") + nibbles[i + 12].ToString("X") + "." + nibbles[i + 15].ToString("X") + nibbles[i + 14].ToString("X");
          for (int j = 18; j < 36; j++)
          {
              data += nibbles[i + j].ToString("X");
          }
          this._values.Add(new StepSubStepPair(0xee, 1), version);
          this._values.Add(new StepSubStepPair(0xee, 2), mcendVersion);
          this._values.Add(new StepSubStepPair(0xee, 4), data);
          this._values.Add(new StepSubStepPair(0xee, 5), arm9Version);
          this._values.Add(new StepSubStepPair(0xee, 6), arm7Version);
      }
    
      private void ParseDeviceParameters(bool hasStep40, bool RPFormat, List<byte> nibbles)
      {
          int i = 16;
          if (RPFormat)
              i += 2;
          int dataEnd = nibbles.Count - 4;
          for (int dataIndex = i; dataIndex < dataEnd; dataIndex++)
          {
              byte bNibble = nibbles[dataIndex];
              int previous = -1;
              if (dataIndex > 0)
                  previous = nibbles[dataIndex - 1];

              if ((bNibble != (byte)0xf) || (dataIndex != (nibbles.Count - 5)))
              {
                  ParseByte(bNibble, previous, hasStep40);
              }
          }

      }
       
      private void ParseByte(byte bNibble,int previous, bool hasStep40)
      {
          switch (m_eParseState)
          {
              case PARSESTATE.ST_IDLE:
                  m_sParseTemp = "";
                  this.m_eParseState = PARSESTATE.ST_READ_STEP;
                  m_step = "0";
                  m_subStep = 0;
                  this.ParseByte(bNibble, previous, hasStep40);
                  break;
              case PARSESTATE.ST_READ_STEP:
                  if (bNibble == 0xA && m_sParseTemp == string.Empty)
                  {
                      this.m_extendedStep = true;
                  }
                  else if(m_sParseTemp == string.Empty)
                  {
                      this.m_extendedStep = false;
                  }

                  if (!hasStep40 && bNibble == 4 && m_sParseTemp == string.Empty)
                  {
                      this.m_step = "4";
                      this.m_subStep = 0;
                      this.m_sParseTemp = "";
                      this.m_eParseState = PARSESTATE.ST_READ_VALUE;
                  }
                  else
                  {
                      this.m_sParseTemp += bNibble.ToString("X");
                  }
                  
                  
                  if(!this.m_extendedStep && this.m_sParseTemp.Length == 2 ||this.m_extendedStep&& this.m_sParseTemp.Length==4)
                  {
                      this.m_step = m_sParseTemp;

                      this.m_subStep = 0;
                      this.m_sParseTemp = "";
                      this.m_eParseState = PARSESTATE.ST_READ_VALUE;
                  }
                          
                  break;

              case PARSESTATE.ST_READ_VALUE:
                  if (bNibble == 0xC)
                  {
                      int step= int.Parse(this.m_step.Replace("A", ""));
                      common.StepSubStepPair stepSubStep = new common.StepSubStepPair(step, this.m_subStep);
                      try
                      {
                          if (m_forceTypeAsItIs)
                          {
                              this.AddValue(step, this.m_subStep, RB2000DeviceDriverEnum.StepType.ST003_AudioMessage, this.m_sParseTemp);
                          }
                          else
                          {
                              if (this._types.ContainsKey(stepSubStep))
                              {
                                  this.AddValue(step, this.m_subStep, this._types[stepSubStep], this.m_sParseTemp);
                              }
                          }
                      }
                      catch(Exception ex)
                      {
                          #if DEBUG
                          System.Diagnostics.Trace.WriteLine(ex.ToString());
                          #endif
                      }
                      this.m_subStep++;          
                      this.m_sParseTemp = "";
                  }
                  else if (bNibble == 0xe)
                  {
                      if (previous != 0xc)
                      {
                          this.m_sParseTemp += bNibble.ToString("X");
                      }
                      else
                      {
                          this.m_step = "0";
                          this.m_subStep = 0;
                          this.m_sParseTemp = "";
                          this.m_eParseState = PARSESTATE.ST_READ_STEP;
                      }
                  }
                  else
                  {
                      this.m_sParseTemp += bNibble.ToString("X");
                  }

                  break;

              default:
                  m_eParseState = PARSESTATE.ST_READ_STEP;
                  break;


          }
      }

      public static byte GetCMI(List<string> fileContent)
      {
          foreach (string msg in fileContent)
          {
              if (RB2000Parser.IsValidRB2000Frame(msg))
              {
                  byte[] byteArray = RB2000Parser.StringToByteArray(msg).ToArray();
                  if (byteArray.Length > 9)
                  {
                      if (byteArray[7] == 0x85 )
                      {
                          return byteArray[8];

                      }
                  }
              }
          }
          return 9;
      }

      public static byte GetCmiGeneric(IList<string> fileContent)
      {
          foreach (string msg in fileContent)
          {
              if (RB2000Parser.IsValidRB2000Frame(msg))
              {
                  byte[] byteArray = RB2000Parser.StringToByteArray(msg).ToArray();
                  if (byteArray.Length > 9)
                  {
                      if (byteArray[7] == 0x85 )
                      {
                          return byteArray[8];

                      }
                  }
              }
          }
          return 9;
      }

      public void ParseTAFPP (List<string> data)
      {
        
            foreach (string msg in data)
            {
                    try
                    {
                        if (msg == string.Empty)
                        {
                        continue;
                        }
                        string[] steps = msg.Split(new char[] { 'E' });
                        foreach(string step in steps)
                        {
                            string newStep = step;
                            string currentStep = "";
                            if (step.StartsWith("A"))
                            {
                            currentStep = step.Substring(1, 3);
                                newStep =newStep.Substring(4);
                            }
                            else
                            {
                            currentStep = step.Substring(0, 2);
                                newStep =newStep.Substring(2);
                            }
                            int currentStepInt = int.Parse(currentStep);
                            string[] stepsubsteps = newStep.Split(new char[] { 'C' },StringSplitOptions.RemoveEmptyEntries);
                            int subStep = 0;
                            foreach (string subStepValue in stepsubsteps)
                            {
                                common.StepSubStepPair stepSubStep = new common.StepSubStepPair(currentStepInt, subStep);
                                RB2000DeviceDriverEnum.StepType type = RB2000DeviceDriverEnum.StepType.ST003_AudioMessage;
                                if (!m_forceTypeAsItIs)
                                {
                                    type = this._types[stepSubStep];
                                }
                                this.AddValue(currentStepInt, subStep, type, subStepValue);
                                subStep++;
                            }
                        
                        }
                        
                    }
                    catch (Exception)
                    {
                        continue;
                    }               
                }
      }
    }
    
}
