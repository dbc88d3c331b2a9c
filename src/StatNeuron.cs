using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DeepThought
{
	/// <summary>
	/// A persistent statistic: &lt;stat name="currency" rule="Increment" type="int" value="0"/&gt;.
	/// The rule (an EStatisticsRule, in any case, with or without '_') says how ModifyStat applies a
	/// new value; the type is "int", "float", "string", "csv" (a list kept in "values") or "date".
	/// </summary>
	[ObjectFactory("stat")]
	public class StatNeuron : Neuron
	{
		private const string RULE_ATTRIBUTE = "rule";
		private const string TYPE_ATTRIBUTE = "type";
		private const string VALUES_ATTRIBUTE = "values";

		private const string INT_TYPE = "int";
		private const string CSV_TYPE = "csv";

		private EStatisticsRule _rule = EStatisticsRule.NO_RULE;
		private string _type = string.Empty;

		/// <summary>
		/// Set once the stat has been changed, so KEEP_IF_DIRTY leaves it alone.
		/// </summary>
		private bool _isDirty;

		public StatNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
			XmlElement element = parameters == null ? null : parameters.element;
			if(element == null)
			{
				return;
			}

			_rule = parseRule(element.GetAttribute(RULE_ATTRIBUTE));
			_type = element.GetAttribute(TYPE_ATTRIBUTE);
			if(element.HasAttribute(VALUES_ATTRIBUTE))
			{
				Value.setText(element.GetAttribute(VALUES_ATTRIBUTE));
			}
		}

		public NeuronValue Value
		{
			get { return getValue(); }
		}

		/// <summary>
		/// The value rounded to the nearest whole number, so a float that has drifted (2.9999) still
		/// counts as 3.
		/// </summary>
		public int GetSafeInt()
		{
			return (int)Math.Round(Value.getNumber(), MidpointRounding.AwayFromZero);
		}

		public void ModifyStat(int value, EStatisticsRule rule)
		{
			ModifyStat((float)value, rule);
		}

		/// <summary>
		/// Applies the value by the rule given, or by the stat's own rule for NO_RULE. A stat with no
		/// rule takes the value as it is.
		/// </summary>
		public void ModifyStat(float value, EStatisticsRule rule)
		{
			float current = Value.getNumber();
			switch(getRule(rule))
			{
			case EStatisticsRule.INCREMENT:
				setNumber(current + value);
				break;
			case EStatisticsRule.KEEP_HIGHEST:
				setNumber(Math.Max(current, value));
				break;
			case EStatisticsRule.KEEP_LOWEST:
				setNumber(Math.Min(current, value));
				break;
			case EStatisticsRule.MULTIPLY:
				setNumber(current * value);
				break;
			case EStatisticsRule.KEEP_IF_DIRTY:
				if(!_isDirty)
				{
					setNumber(value);
				}
				break;
			default:
				setNumber(value);
				break;
			}
		}

		/// <summary>
		/// The Override forms set the value whatever the rule.
		/// </summary>
		public void OverrideStat(string value)
		{
			Value.setText(value);
			_isDirty = true;
		}

		public void OverrideStat(int value)
		{
			setNumber(value);
		}

		public void OverrideStat(float value)
		{
			setNumber(value);
		}

		/// <summary>
		/// Merges another csv stat into this one. NO_RULE takes the other stat's rule, else this
		/// one's. OVERRIDE_ALWAYS (and KEEP_IF_DIRTY on a clean stat) replaces the list; every other
		/// rule adds the values not yet held.
		/// </summary>
		public void ModifyCSVStat(StatNeuron stat, EStatisticsRule rule)
		{
			if(rule == EStatisticsRule.NO_RULE)
			{
				rule = stat._rule;
			}

			switch(getRule(rule))
			{
			case EStatisticsRule.OVERRIDE_ALWAYS:
				SetStringValues(stat.GetStringValues());
				break;
			case EStatisticsRule.KEEP_IF_DIRTY:
				if(!_isDirty)
				{
					SetStringValues(stat.GetStringValues());
				}
				break;
			default:
				List<string> values = new List<string>(GetStringValues());
				foreach(string value in stat.GetStringValues())
				{
					if(!values.Contains(value))
					{
						values.Add(value);
					}
				}
				SetStringValues(values.ToArray());
				break;
			}
		}

		/// <summary>
		/// The csv values; empty entries are dropped.
		/// </summary>
		public string[] GetStringValues()
		{
			return Value.getText().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public void SetStringValues(string[] values)
		{
			List<string> kept = new List<string>();
			foreach(string value in values)
			{
				if(!string.IsNullOrEmpty(value))
				{
					kept.Add(value);
				}
			}
			OverrideStat(string.Join(",", kept.ToArray()));
		}

		/// <summary>
		/// DateTime.MinValue when the text is not a date (an unset stat holds "0").
		/// </summary>
		public DateTime GetDateTime()
		{
			DateTime date;
			if(Value.tryGetDate(out date))
			{
				return date;
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Stored in the round-trip format, the same in every culture.
		/// </summary>
		public void SetDateTime(DateTime date)
		{
			OverrideStat(date.ToString("o", CultureInfo.InvariantCulture));
		}

		protected override XmlElement writeXml(XmlDocument document)
		{
			XmlElement element = base.writeXml(document);
			if(_rule != EStatisticsRule.NO_RULE)
			{
				element.SetAttribute(RULE_ATTRIBUTE, _rule.ToString());
			}
			if(_type.Length > 0)
			{
				element.SetAttribute(TYPE_ATTRIBUTE, _type);
			}
			if(_type == CSV_TYPE)
			{
				element.RemoveAttribute("value");
				element.SetAttribute(VALUES_ATTRIBUTE, Value.getText());
			}
			return element;
		}

		private EStatisticsRule getRule(EStatisticsRule rule)
		{
			return rule == EStatisticsRule.NO_RULE ? _rule : rule;
		}

		/// <summary>
		/// Int stats are kept whole.
		/// </summary>
		private void setNumber(float number)
		{
			if(_type == INT_TYPE)
			{
				Value.Int = (int)Math.Round(number, MidpointRounding.AwayFromZero);
			}
			else
			{
				Value.setNumber(number);
			}
			_isDirty = true;
		}

		/// <summary>
		/// "Increment", "INCREMENT" and "increment" all name INCREMENT; "KeepHighest" names
		/// KEEP_HIGHEST.
		/// </summary>
		private static EStatisticsRule parseRule(string rule)
		{
			string wanted = rule.Replace("_", string.Empty);
			foreach(EStatisticsRule value in Enum.GetValues(typeof(EStatisticsRule)))
			{
				if(string.Equals(value.ToString().Replace("_", string.Empty), wanted, StringComparison.OrdinalIgnoreCase))
				{
					return value;
				}
			}
			return EStatisticsRule.NO_RULE;
		}
	}
}
