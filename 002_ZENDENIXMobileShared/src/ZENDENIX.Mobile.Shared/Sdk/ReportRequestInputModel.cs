/*
 * Describes a report request: the area or tour it covers, report type, recipient text, delivery
 * method and addresses, CC and page-number flags, the chosen parts and the parameter values. The
 * lists may be null, and ToString shows them only by count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class ReportRequestInputModel
	{
		public ReportRequestInputModel ()
		{
		}

		/// <summary>
		/// An object whose fields are all optional (see ReportRequestSearchAreaInputModel); it may
		/// itself be null.
		/// </summary>
		public ReportRequestSearchAreaInputModel SearchArea { get; set; }

		public int? BuyerTourId { get; set; }

		public ReportType ReportType { get; set; }

		public string RecipientName { get; set; }

		public string RecipientMessage { get; set; }

		public ReportDeliveryMethod DeliveryMethod { get; set; }

		/// <summary>
		/// ToString shows only how many addresses there are, never the addresses themselves.
		/// </summary>
		public List<string> DeliveryRecipientEmails { get; set; }

		public bool DeliveryCCUser { get; set; }

		public bool HidePageNumbers { get; set; }

		public List<ReportRequestPartKeyInputModel> IncludedReportParts { get; set; }

		/// <summary>
		/// Each entry pairs an Int32 key with a string value. By type, these match the int
		/// ReportParameterId and string Value of ReportMetadataParameterViewModel, though nothing
		/// here links them.
		/// </summary>
		public List<KeyValuePairOfInt32AndString> ReportParameterValues { get; set; }

		public override string ToString ()
		{
			return $"{nameof (ReportRequestInputModel)} {{ {nameof (SearchArea)}: {(SearchArea != null ? "<object>" : "null")}, {nameof (BuyerTourId)}: {BuyerTourId}, {nameof (ReportType)}: {ReportType}, {nameof (RecipientName)}: {RecipientName}, {nameof (RecipientMessage)}: {RecipientMessage}, {nameof (DeliveryMethod)}: {DeliveryMethod}, {nameof (DeliveryRecipientEmails)}: {(DeliveryRecipientEmails != null ? "<list with count " + DeliveryRecipientEmails.Count + ">" : "null")}, {nameof (DeliveryCCUser)}: {DeliveryCCUser}, {nameof (HidePageNumbers)}: {HidePageNumbers}, {nameof (IncludedReportParts)}: {(IncludedReportParts != null ? "<list with count " + IncludedReportParts.Count + ">" : "null")}, {nameof (ReportParameterValues)}: {(ReportParameterValues != null ? "<list with count " + ReportParameterValues.Count + ">" : "null")} }}";
		}
	}
}
