/*
 * Formats numbers as strings with a fixed number of decimals, rounding half away from zero, and
 * cuts step keys at their last underscore. GetPointString rounds with Get45RuleValue, then pads or
 * cuts the digits with _GetPointString.
 */
using System;
using System.Linq;

namespace Ixdelia.E300T.Infrastructure.Extensions
{
    public static class StringExtension
    {
		/// <summary>
		/// Pads with zeros or cuts extra digits without rounding: 2.5 with 2 gives "2.50", 3 gives
		/// "3.00", and a count of 0 or less drops the fraction. Unparsable input gives "0.00".
		/// </summary>
		public static string _GetPointString<T>(this string str, T t, int numberOfPoint)
		{
			try
			{
				decimal value = decimal.Parse(t?.ToString());
				var strValue = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (strValue.Contains("."))
				{
					int index = strValue.IndexOf('.');
					int length = strValue.Length;
					int numOfPoint = length - index - 1;
					if (numberOfPoint <= 0)
					{
						str = new string(strValue.Take(index).ToArray());
						return str;
					}
					if (numberOfPoint > numOfPoint)
					{
						for (int i = 0; i < numberOfPoint - numOfPoint; i++)
						{
							strValue += "0";
						}
					}
					else if (numberOfPoint < numOfPoint)
					{
						strValue = new string(strValue.Take(length - (numOfPoint - numberOfPoint)).ToArray());
					}

					str = strValue;
				}
				else
				{
					str = strValue + ".";
					for (int i = 0; i < numberOfPoint; i++)
					{
						str += "0";
					}
					if (numberOfPoint <= 0)
					{
						str = strValue;
					}
				}
			}
			catch (Exception)
			{
				if (numberOfPoint <= 0)
				{
					str = "0";
				}
				else
				{
					str = "0.";
					for (int i = 0; i < numberOfPoint; i++)
						str += "0";
				}
			}
			return str;
		}
		public static string GetPointString<T>(this string str, T t, int numberOfPoint)
		{
			return GetPointStringWith45Rule(str, t, numberOfPoint);
		}
		public static string GetPointStringWith45Rule<T>(this string str, T t, int numberOfPoint)
		{
			decimal fs = Get45RuleValue(str, t, numberOfPoint);
			return _GetPointString("", fs, numberOfPoint);
		}
		public static decimal Get45RuleValue<T>(this string str, T t, int effecientBit)
		{
			decimal dt = (decimal)double.Parse(t?.ToString());
			bool fc = dt < 0;
			if (fc) dt = -dt;
			// Keeps one digit past the requested count and rounds on it: 2.345 with 2 gives 2345,
			// whose last digit 5 rounds up to 2350, returned as 2.35. Negatives are rounded by
			// magnitude, so -2.345 gives -2.35.
			dt = Math.Floor(dt * (decimal)Math.Pow(10.0, effecientBit + 1));
			if (dt % 10 >= 5)
			{
				dt = dt - dt % 10 + 10;
			}
			else
			{
				dt = dt - dt % 10;
			}
			if (fc) dt = -dt;
			return dt / (decimal)Math.Pow(10.0, effecientBit + 1);
		}

		//获取  "19W主角_7_0 ",分割 "_" 前半部分
		public static string GetKeyNoStepIndex(this string str)
		{
			// Expects at least one underscore; everything before the last one is returned.
			var index = str.LastIndexOf('_');
			return str.Substring(0, index);
		}
	}
}
