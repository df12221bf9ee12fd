/*
 * Valuation data with nullable long amounts, each paired with a pre-override counterpart, plus a
 * last-modified time and a list of PropertyAnalysisCompViewModel comps; ToString summarises it on
 * one line.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyAnalysisValuationViewModel
    {
        /// <summary>
        /// Null means no amount, and interpolation then prints nothing, e.g. "Value: , ValueFrom:
        /// ...".
        /// </summary>
        public long? Value { get; set; }

        public long? ValueFrom { get; set; }

        public long? ValueTo { get; set; }

        public long? ValuePerSqFt { get; set; }

        public long? PreOverrideValue { get; set; }

        public long? PreOverrideValueFrom { get; set; }

        public long? PreOverrideValueTo { get; set; }

        public long? PreOverrideValuePerSqFt { get; set; }

        /// <summary>
        /// Non-nullable, so an unset instance holds default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public System.DateTime LastModifiedDate { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.PropertyAnalysisCompViewModel> Comps { get; set; }

        public override string ToString()
        {
            return $"PropertyAnalysisValuationViewModel {{ Value: {Value}, ValueFrom: {ValueFrom}, ValueTo: {ValueTo}, ValuePerSqFt: {ValuePerSqFt}, " +
                   $"PreOverrideValue: {PreOverrideValue}, PreOverrideValueFrom: {PreOverrideValueFrom}, PreOverrideValueTo: {PreOverrideValueTo}, " +
                   $"PreOverrideValuePerSqFt: {PreOverrideValuePerSqFt}, LastModifiedDate: {LastModifiedDate}, " +
                   $"Comps: {(Comps != null ? $"<list with count {Comps.Count}>" : "null")} }}";
        }
    }
}
