/*
 * Describes one input parameter of a report: its id and type, the sections it belongs to, label
 * and hint text, a required flag, an optional maximum length, current and reset values, optional
 * choices, a validation pattern with its message, and two flags for numeric range controls. Value
 * and ResetValue are both plain strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportMetadataParameterViewModel
	{
		public ReportMetadataParameterViewModel ()
		{
		}

		public ReportType ReportType { get; set; }

		public int ReportParameterId { get; set; }

		public ReportParameterType ReportParameterType { get; set; }

		public List<int> ReportSectionIds { get; set; }

		public string Label { get; set; }

		public string LabelHint { get; set; }

		public string ValueHint { get; set; }

		public bool IsRequired { get; set; }

		/// <summary>
		/// Null means this class sets no length limit.
		/// </summary>
		public int? MaxLength { get; set; }

		public string Value { get; set; }

		/// <summary>
		/// May be null or empty; ToString shows only its count.
		/// </summary>
		public List<LookupViewModelOfString> Choices { get; set; }

		public string ResetValue { get; set; }

		/// <summary>
		/// Held as plain text with its message below; nothing in this class compiles or applies the
		/// pattern.
		/// </summary>
		public string ValidationRegEx { get; set; }

		public string ValidationRegExMessage { get; set; }

		/// <summary>
		/// Two independent bools; nothing here stops both from being true.
		/// </summary>
		public bool IsNumericalRangeSlider { get; set; }

		public bool IsNumericalRangeBox { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportMetadataParameterViewModel)} {{ {nameof (ReportType)}: {ReportType}, {nameof (ReportParameterId)}: {ReportParameterId}, {nameof (ReportParameterType)}: {ReportParameterType}, {nameof (ReportSectionIds)}: {(ReportSectionIds != null ? "<list with count " + ReportSectionIds.Count + ">" : "null")}, {nameof (Label)}: {Label}, {nameof (LabelHint)}: {LabelHint}, {nameof (ValueHint)}: {ValueHint}, {nameof (IsRequired)}: {IsRequired}, {nameof (MaxLength)}: {MaxLength}, {nameof (Value)}: {Value}, {nameof (Choices)}: {(Choices != null ? "<list with count " + Choices.Count + ">" : "null")}, {nameof (ResetValue)}: {ResetValue}, {nameof (ValidationRegEx)}: {ValidationRegEx}, {nameof (ValidationRegExMessage)}: {ValidationRegExMessage}, {nameof (IsNumericalRangeSlider)}: {IsNumericalRangeSlider}, {nameof (IsNumericalRangeBox)}: {IsNumericalRangeBox} }}";
		}
	}
}
