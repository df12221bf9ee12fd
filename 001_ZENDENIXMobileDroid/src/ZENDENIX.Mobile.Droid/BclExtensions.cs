/*
 * String and enum helpers: UTF-16 byte conversion, fixed-size chunking of strings, and parsing
 * enums by name or by position.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZENDENIX.Mobile.Droid
{
	public static class BclExtensions
	{
		public static byte[] GetBytes(this string input)
		{
			return Encoding.Unicode.GetBytes(input);
		}

		public static string ToStringFromBytes(this byte[] input)
		{
			return Encoding.Unicode.GetString(input);
		}

		/// <summary>
		/// Yields pieces of maxLength characters, with a shorter last piece; "abcdefg" with 3 gives
		/// "abc", "def", "g", and an empty string yields nothing.
		/// </summary>
		public static IEnumerable<string> SplitByLength(this string input, int maxLength)
		{
			for (int index = 0; index < input.Length; index += maxLength)
			{
				yield return input.Substring(index, Math.Min(maxLength, input.Length - index));
			}
		}

		public static T ToEnum<T>(this string @enum) where T : struct
		{
			if (String.IsNullOrEmpty(@enum) || !typeof(T).IsEnum)
				throw new Exception("Type given must be an Enum");


			return (T)Enum.Parse(typeof(T), @enum, true);
		}


		/// <summary>
		/// ordinal is a position in the array from Enum.GetValues, not an underlying value; an
		/// index out of range returns fallback.
		/// </summary>
		public static T ToEnumOrdinal<T>(this int ordinal, T fallback)
		{
			var values = (T[])Enum.GetValues(typeof(T));
			if (ordinal >= 0 && ordinal < values.Length)
			{
				return values[ordinal];
			}

			return fallback;
		}
	}
}
