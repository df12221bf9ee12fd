/*
 * Describes one nearby school with name, link, grades served, a numeric score, a text grade, a
 * type string and a SchoolLevelFlag level.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class NearbySchoolViewModel
	{
		public SchoolLevelFlag Level { get; set; }
		public string GradesServed { get; set; }
		public string Name { get; set; }
		public string OverallGrade { get; set; }
		public string Type { get; set; }
		public string Url { get; set; }
		/// <summary>
		/// A plain int, so an unset score reads as 0.
		/// </summary>
		public int Score { get; set; }

		public override string ToString()
		{
			return "NearbySchoolViewModel { Name: " + Name + ", Url: " + Url + ", GradesServed: " + GradesServed + ", Score: " + Score + ", OverallGrade: " + OverallGrade + ", Type: " + Type + ", Level: " + Level + " }";
		}
	}
}
