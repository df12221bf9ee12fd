/*
 * Records one timed step: a description, its start time, and the elapsed time as a string rather
 * than a TimeSpan.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PerformanceMetric
	{
		/// <summary>
		/// Non-nullable, so an unset value is DateTime.MinValue.
		/// </summary>
		public DateTime StartDateTime { get; set; }
		public string Description { get; set; }
		public string Elapsed { get; set; }

		public override string ToString()
		{
			return "PerformanceMetric { Description: " + Description + ", StartDateTime: " + StartDateTime + ", Elapsed: " + Elapsed + " }";
		}
	}
}
