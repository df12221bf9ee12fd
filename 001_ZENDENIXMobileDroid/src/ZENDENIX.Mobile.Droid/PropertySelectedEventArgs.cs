/*
 * Selection event data fixed to a PropertySearchResultView item; it adds nothing beyond the
 * generic base class.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class PropertySelectedEventArgs : ItemSelectedEventArgs<PropertySearchResultView>
    {
        public PropertySelectedEventArgs(PropertySearchResultView property, ItemSelectedSourceContext context) : base(property, context) { }
    }
}
