using System;
using System.Collections.Generic;
using System.Xml;
using ProtocolUtilities.common;

namespace ProtocolUtilities.BS8521
{
	public class BS8521Parser : ProtocolUtilities.common.ProtocolTool
	{
		private Dictionary<ProtocolUtilities.common.StepSubStepPair, ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType> _types = new Dictionary<ProtocolUtilities.common.StepSubStepPair, ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType>();

		private SortedList<ProtocolUtilities.common.StepSubStepPair, string> _values = new SortedList<ProtocolUtilities.common.StepSubStepPair, string>(new ProtocolUtilities.common.StepSubStepPairComparer<ProtocolUtilities.common.StepSubStepPair>());

		public void DefineType(int step, int subStep, int type)
		{
			ProtocolUtilities.common.StepSubStepPair f = new ProtocolUtilities.common.StepSubStepPair(step, subStep);
			if (_types.ContainsKey(f))
			{
				_types[f] = (ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType)type;
				return;
			}
			_types.Add(f, (ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType)type);
		}

		public void Clear()
		{
			_values.Clear();
			_types.Clear();
		}

		private void AddValue(int step, int substep, ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType type, string value)
		{
			string f = "";
			switch (type)
			{
			case ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType.ST003_AudioMessage:
				f = short.Parse(value).ToString();
				break;
			case ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType.ST006_FufiCode:
				f = short.Parse(value).ToString();
				break;
			default:
				f = value;
				break;
			}
			ProtocolUtilities.common.StepSubStepPair g = new ProtocolUtilities.common.StepSubStepPair(step, substep);
			if (_values.ContainsKey(g))
			{
				_values[g] = f;
				return;
			}
			_values.Add(g, f);
		}

		public void ParseXML(string xmlData)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.InnerXml = "<root>" + xmlData + "</root>";
			foreach (XmlNode item in xmlDocument.SelectNodes("root/value"))
			{
				try
				{
					int num = ParseStepNumber(item.Attributes["addr"].Value);
					string innerText = item.InnerText;
					ProtocolUtilities.common.StepSubStepPair f = new ProtocolUtilities.common.StepSubStepPair(num, 0);
					ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType type = _types[f];
					if (innerText == "#")
					{
						_values.Remove(f);
					}
					else
					{
						AddValue(num, 0, type, innerText);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void Add(int step, int subStep, string value)
		{
			ProtocolUtilities.common.StepSubStepPair f = new ProtocolUtilities.common.StepSubStepPair(step, subStep);
			if (_values.ContainsKey(f))
			{
				_values[f] = value;
			}
			else
			{
				_values.Add(f, value);
			}
		}

		protected static int ParseStepNumber(string address)
		{
			return int.Parse(address[address.Length - 2] + address[address.Length - 1].ToString());
		}

		public SortedList<ProtocolUtilities.common.StepSubStepPair, string> GetValues()
		{
			return _values;
		}
	}
}
