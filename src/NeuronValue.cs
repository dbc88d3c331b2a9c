using System;
using System.Globalization;

namespace DeepThought
{
	/// <summary>
	/// A node's value. It is kept as text; the number and bool views parse it and write it back in
	/// the invariant culture, so the config and the save data read the same everywhere.
	/// </summary>
	public class NeuronValue
	{
		private string _text;

		public NeuronValue(string text)
		{
			setText(text);
		}

		public string getText()
		{
			return _text;
		}

		public void setText(string text)
		{
			_text = text ?? string.Empty;
		}

		/// <summary>
		/// Text that is not a number gives 0, except a date, which gives its seconds since 1970, so
		/// a stored timestamp never reads as 0 (unset).
		/// </summary>
		public float getNumber()
		{
			float number;
			if(float.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}

			DateTime date;
			if(tryGetDate(out date))
			{
				return (float)(date.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
			}
			return 0f;
		}

		public void setNumber(float number)
		{
			_text = number.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "true" or "false" in any case; otherwise any non-zero number is true.
		/// </summary>
		public bool getBoolean()
		{
			bool result;
			if(bool.TryParse(_text, out result))
			{
				return result;
			}
			return getNumber() != 0f;
		}

		public void setBoolean(bool value)
		{
			_text = value ? "true" : "false";
		}

		/// <summary>
		/// Whole numbers are read exactly; anything else is the number view truncated.
		/// </summary>
		public int Int
		{
			get
			{
				int result;
				if(int.TryParse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				return (int)getNumber();
			}
			set
			{
				_text = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Reads the round-trip format that SetDateTime writes, then the local format of
		/// DateTime.ToString().
		/// </summary>
		public bool tryGetDate(out DateTime date)
		{
			return DateTime.TryParse(_text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date)
				|| DateTime.TryParse(_text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
		}
	}
}
