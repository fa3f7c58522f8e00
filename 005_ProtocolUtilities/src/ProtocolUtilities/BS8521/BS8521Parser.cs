/*
 * Collects configuration values keyed by step and sub-step, and keeps a separate table of types
 * that decides how each value is normalised. DefineType must register a step's type before
 * ParseXML can store a value for it. ParseXML skips without notice any entry whose type lookup,
 * address or number parsing throws. Add stores text exactly as given. GetValues hands out the
 * sorted list itself, ordered by StepSubStepPairComparer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ProtocolUtilities.common;
using ProtocolUtilities.RB2000;

namespace ProtocolUtilities.BS8521
{
	public class BS8521Parser : ProtocolTool
	{
		private Dictionary<StepSubStepPair, RB2000DeviceDriverEnum.StepType> _types = new Dictionary<StepSubStepPair, RB2000DeviceDriverEnum.StepType>();

		private SortedList<StepSubStepPair, string> _values = new SortedList<StepSubStepPair, string>(new StepSubStepPairComparer<StepSubStepPair>());

		public void DefineType(int step, int subStep, int type)
		{
			StepSubStepPair pair = new StepSubStepPair(step, subStep);
			if (_types.ContainsKey(pair))
			{
				_types[pair] = (RB2000DeviceDriverEnum.StepType)type;
				return;
			}
			_types.Add(pair, (RB2000DeviceDriverEnum.StepType)type);
		}

		public void Clear()
		{
			_values.Clear();
			_types.Clear();
		}

		private void AddValue(int step, int substep, RB2000DeviceDriverEnum.StepType type, string value)
		{
			string realValue = "";
			switch (type)
			{
			case RB2000DeviceDriverEnum.StepType.ST003_AudioMessage:
				// short.Parse then ToString normalises the text, so "007" becomes "7". Text
				// outside -32768..32767, or text that is not a number, throws.
				realValue = short.Parse(value).ToString();
				break;
			case RB2000DeviceDriverEnum.StepType.ST006_FufiCode:
				realValue = short.Parse(value).ToString();
				break;
			default:
				realValue = value;
				break;
			}
			StepSubStepPair pair = new StepSubStepPair(step, substep);
			if (_values.ContainsKey(pair))
			{
				_values[pair] = realValue;
				return;
			}
			_values.Add(pair, realValue);
		}

		public void ParseXML(string xmlData)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			// The wrapping root element lets a fragment with several top-level value elements load
			// as one document.
			xmlDocument.InnerXml = "<root>" + xmlData + "</root>";
			foreach (XmlNode item in xmlDocument.SelectNodes("root/value"))
			{
				try
				{
					int step = ParseStepNumber(item.Attributes["addr"].Value);
					string innerText = item.InnerText;
					StepSubStepPair pair = new StepSubStepPair(step, 0);
					RB2000DeviceDriverEnum.StepType type = _types[pair];
					// A "#" deletes the stored value for the step instead of saving it.
					if (innerText == "#")
					{
						_values.Remove(pair);
					}
					else
					{
						AddValue(step, 0, type, innerText);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void Add(int step, int subStep, string value)
		{
			StepSubStepPair pair = new StepSubStepPair(step, subStep);
			if (_values.ContainsKey(pair))
			{
				_values[pair] = value;
			}
			else
			{
				_values.Add(pair, value);
			}
		}

		protected static int ParseStepNumber(string address)
		{
			// Only the last two characters form the step number, so "A12" gives 12. An address
			// shorter than two characters throws.
			return int.Parse(address[address.Length - 2] + address[address.Length - 1].ToString());
		}

		public SortedList<StepSubStepPair, string> GetValues()
		{
			// Callers get the live list, so their changes alter the parser's state.
			return _values;
		}
	}
}
