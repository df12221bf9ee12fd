/*
 * Three value/description pairs that differ only in the type of Value (int, nullable int, string),
 * each with a ToString that prints Value before Description.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class LookupViewModelOfInt32
	{
		public string Description { get; set; }
		public int Value { get; set; }

		public override string ToString()
		{
			return "LookupViewModelOfInt32 { Value: " + Value + ", Description: " + Description + " }";
		}
	}

	public class LookupViewModelOfNullableInt32
	{
		public string Description { get; set; }
		public int? Value { get; set; }

		/// <summary>
		/// A null Value concatenates as empty text, so the output reads "Value: , Description: ..."
		/// rather than showing "null".
		/// </summary>
		public override string ToString()
		{
			return "LookupViewModelOfNullableInt32 { Value: " + Value + ", Description: " + Description + " }";
		}
	}

	public class LookupViewModelOfString
	{
		public string Description { get; set; }
		public string Value { get; set; }

		public override string ToString()
		{
			return "LookupViewModelOfString { Value: " + Value + ", Description: " + Description + " }";
		}
	}
}
