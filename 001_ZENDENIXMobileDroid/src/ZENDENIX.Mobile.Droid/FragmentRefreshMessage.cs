/*
 * Refresh request whose content is the refresh type. One overload also fills PropertyId and
 * another fills CustomData; SearchCriteriaId and IsSaved are set only through their setters.
 */
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
	public class FragmentRefreshMessage : GenericTinyMessage<CommonEnums.RefreshType>
	{
		public FragmentRefreshMessage(object sender, CommonEnums.RefreshType content) : base(sender, content) { }
		public FragmentRefreshMessage(object sender, CommonEnums.RefreshType content, int propertyId)
			: base(sender, content) { PropertyId = propertyId;  }
		
		public FragmentRefreshMessage(object sender, CommonEnums.RefreshType content, object customData) 
			: base(sender, content) { CustomData = customData; }

		public object CustomData { get; set; }
		/// <summary>
		/// Stays at 0 unless the propertyId overload or the setter is used.
		/// </summary>
		public int PropertyId { get; set; }
		public long SearchCriteriaId { get; set; }
		public bool IsSaved { get; set; }
	}
}
