/*
 * Groups a named, sequenced list of PerformanceMetric steps with an overall start, an optional
 * end, a total elapsed string and a logging-candidate flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PerformanceMonitor
	{
		public bool IsLoggingCandidate { get; set; }
		public DateTime StartDateTime { get; set; }
		/// <summary>
		/// Nullable unlike StartDateTime, so the end can be absent while the start always has a
		/// value; ToString then shows it empty.
		/// </summary>
		public DateTime? EndDateTime { get; set; }
		public int Sequence { get; set; }
		public List<PerformanceMetric> Metrics { get; set; }
		public string Name { get; set; }
		public string TotalElapsed { get; set; }

		public override string ToString()
		{
			return "PerformanceMonitor { Name: " + Name + ", Sequence: " + Sequence + ", StartDateTime: " + StartDateTime + ", EndDateTime: " + EndDateTime + ", Metrics: " + (Metrics != null ? "<list with count " + Metrics.Count + ">" : "null") + ", TotalElapsed: " + TotalElapsed + ", IsLoggingCandidate: " + IsLoggingCandidate + " }";
		}
	}
}
