/*
 * Settings for drawing one group header; a null LayoutResourceId selects the default header
 * layout.
 */
namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class GroupHeaderArgs
    {
        public int? LayoutResourceId { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public bool IsExpanded { get; set; }
        public bool ExpandedHeaderIsBlue { get; set; }
    }
}
