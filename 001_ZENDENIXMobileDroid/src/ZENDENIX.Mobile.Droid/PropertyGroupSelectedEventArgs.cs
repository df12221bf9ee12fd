/*
 * Selection event data fixed to a PropertyGroup item; it adds nothing beyond the generic base
 * class.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class PropertyGroupSelectedEventArgs : ItemSelectedEventArgs<PropertyGroup>
    {
        public PropertyGroupSelectedEventArgs(PropertyGroup propertyGroup, ItemSelectedSourceContext context) : base(propertyGroup, context) { }
    }
}
