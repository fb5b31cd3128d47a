/*
 * Parses unsigned 64-bit numbers from decimal or 0x-prefixed hexadecimal text. The result is
 * offered either as a call that throws or as a wrapper that may hold no value.
 */
using System;
using System.Globalization;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Action
{
	public interface IFFunctionProcessor
	{
		UInt64? Evaluate(string text);
	}

	public class FunctionProcessorStandard : IFFunctionProcessor
	{
		public UInt64? Evaluate(string text)
		{
			UInt64 value;
			string number = text.Trim();
			// The prefix test ignores case. "0x1F" gives 31 and " 42 " gives 42. "-1", "1,000",
			// "0x", overflowing values and empty text all give null, because NumberStyles.None
			// allows no sign, separators or whitespace.
			bool hex = number.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
			if (UInt64.TryParse(hex ? number.Substring(2) : number, hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out value))
				return value;
			return null;
		}
	}

	public class FunctionProcessorStandard2 : FunctionProcessorStandard
	{
	}

	public class Action
	{
		/// <summary>
		/// Throws FormatException whenever the processor returns null.
		/// </summary>
		public static UInt64 ProcessAction(IFFunctionProcessor processor, string text)
		{
			UInt64? value = processor.Evaluate(text);
			if (value == null)
				throw new FormatException("No number: " + text);
			return value.Value;
		}
	}

	public class ValueTypeUInt64
	{
		private readonly UInt64? value;

		public ValueTypeUInt64(UInt64? value)
		{
			this.value = value;
		}

		/// <summary>
		/// Check with ! before the explicit cast, because casting an empty value throws
		/// InvalidOperationException.
		/// </summary>
		public static bool operator !(ValueTypeUInt64 operand)
		{
			return operand.value == null;
		}

		public static explicit operator UInt64(ValueTypeUInt64 operand)
		{
			return operand.value.Value;
		}
	}

	public class ActionExpression<T> where T : ValueTypeUInt64
	{
		public static ValueTypeUInt64 GetValue(IFFunctionProcessor processor, string text, Container flags)
		{
			return new ValueTypeUInt64(processor.Evaluate(text));
		}
	}
}
