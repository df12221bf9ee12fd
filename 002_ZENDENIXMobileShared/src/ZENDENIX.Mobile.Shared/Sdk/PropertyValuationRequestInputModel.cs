/*
 * Pairs a PropertyValuationInputModel with an optional living area in square feet; either may be
 * null.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyValuationRequestInputModel
	{
		public PropertyValuationRequestInputModel ()
		{
		}

		public PropertyValuationInputModel Valuation { get; set; }

		/// <summary>
		/// A nullable int, so "not given" stays distinct from 0.
		/// </summary>
		public int? LivingAreaInSqFt { get; set; }

		public override string ToString ()
		{
			return $"{nameof (PropertyValuationRequestInputModel)} {{ {nameof (Valuation)}: {(Valuation != null ? "<object>" : "null")}, {nameof (LivingAreaInSqFt)}: {LivingAreaInSqFt} }}";
		}
	}
}
