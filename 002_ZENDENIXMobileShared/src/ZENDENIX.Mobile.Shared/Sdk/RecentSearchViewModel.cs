/*
 * Adds search details to LocationModel: type text, device mode, optional criteria id, search time,
 * saved flag and a user display name.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RecentSearchViewModel : LocationModel
	{
		public RecentSearchViewModel ()
		{
		}

		public string Type { get; set; }

		public DeviceMode DeviceMode { get; set; }

		/// <summary>
		/// Nullable, so a recent search can exist without a stored criteria id.
		/// </summary>
		public long? SearchCriteriaId { get; set; }

		/// <summary>
		/// A non-nullable DateTime, so an unset time reads as DateTime.MinValue.
		/// </summary>
		public DateTime SearchDateTime { get; set; }

		public bool IsSaved { get; set; }

		public string UserDisplayName { get; set; }

		/// <summary>
		/// Prints only this class's own properties; nothing inherited from LocationModel appears.
		/// </summary>
		public override string ToString ()
		{
			return $"{nameof (RecentSearchViewModel)} {{ {nameof (Type)}: {Type}, {nameof (DeviceMode)}: {DeviceMode}, {nameof (SearchCriteriaId)}: {SearchCriteriaId}, {nameof (SearchDateTime)}: {SearchDateTime}, {nameof (IsSaved)}: {IsSaved}, {nameof (UserDisplayName)}: {UserDisplayName} }}";
		}
	}
}
