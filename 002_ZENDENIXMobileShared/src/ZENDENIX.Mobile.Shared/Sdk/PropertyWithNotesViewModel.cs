/*
 * Describes a property that has notes: address parts, location, the newest note's time, a note
 * count and an optional type number. PropertyId is nullable, while the date and count are not.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class PropertyWithNotesViewModel
	{
		public PropertyWithNotesViewModel ()
		{
		}

		public int? PropertyId { get; set; }

		public string StreetAddress { get; set; }

		public string City { get; set; }

		public string State { get; set; }

		public string Zip { get; set; }

		public GeoPointModel Centroid { get; set; }

		/// <summary>
		/// A non-nullable DateTime, so if it is never set it reads as DateTime.MinValue rather than
		/// null.
		/// </summary>
		public DateTime LastNoteCreatedDateTime { get; set; }

		/// <summary>
		/// A non-nullable int, so a count that was never set reads as 0.
		/// </summary>
		public int NoteCount { get; set; }

		public int? UniformNoteType { get; set; }

		public override string ToString ()
		{
			return $"{nameof (PropertyWithNotesViewModel)} {{ {nameof (PropertyId)}: {PropertyId}, {nameof (StreetAddress)}: {StreetAddress}, {nameof (City)}: {City}, {nameof (State)}: {State}, {nameof (Zip)}: {Zip}, {nameof (Centroid)}: {(Centroid != null ? "<object>" : "null")}, {nameof (LastNoteCreatedDateTime)}: {LastNoteCreatedDateTime}, {nameof (NoteCount)}: {NoteCount}, {nameof (UniformNoteType)}: {UniformNoteType} }}";
		}
	}
}
