/*
 * Carries a valuation as nullable whole numbers: a value with its from/to range, and the same
 * three figures per square foot.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyValuationInputModel
	{
		public PropertyValuationInputModel ()
		{
		}

		public int? Value { get; set; }

		public int? ValueFrom { get; set; }

		public int? ValueTo { get; set; }

		public int? ValuePerSqFt { get; set; }

		public int? ValueFromPerSqFt { get; set; }

		public int? ValueToPerSqFt { get; set; }

		/// <summary>
		/// Set independently of the six amounts; nothing here derives it from them, so it can be
		/// true even when all six are null.
		/// </summary>
		public bool IsPopulated { get; set; }

		public override string ToString ()
		{
			return $"{nameof (PropertyValuationInputModel)} {{ {nameof (Value)}: {Value}, {nameof (ValueFrom)}: {ValueFrom}, {nameof (ValueTo)}: {ValueTo}, {nameof (ValuePerSqFt)}: {ValuePerSqFt}, {nameof (ValueFromPerSqFt)}: {ValueFromPerSqFt}, {nameof (ValueToPerSqFt)}: {ValueToPerSqFt}, {nameof (IsPopulated)}: {IsPopulated} }}";
		}
	}
}
