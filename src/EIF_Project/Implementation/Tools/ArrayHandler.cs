/*
 * Extension helpers that join a sequence into one string and turn a block of hex text into bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace torneTec.EIF.Tools
{
	public static class ArrayHandler
	{
		public static string ArrayToString<T>(this IEnumerable<T> array, string separator, Func<T, string> toString)
		{
			return string.Join(separator, array.Select(toString));
		}

		public static byte[] ByteBlockToByteArray(this string block)
		{
			// "0A 1b\nFF" gives {0x0A, 0x1B, 0xFF}. Whitespace may appear only between digit
			// pairs. Text made only of whitespace gives an empty array. An odd digit count or any
			// other character gives null.
			return Regex.IsMatch(block, "^\\s*([0-9A-Fa-f]{2}\\s*)*$") ? Convert.FromHexString(Regex.Replace(block, "\\s", "")) : null;
		}
	}
}
