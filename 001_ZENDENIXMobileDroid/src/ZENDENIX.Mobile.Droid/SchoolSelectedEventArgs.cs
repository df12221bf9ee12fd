/*
 * Selection event data fixed to a SchoolViewModel item; it adds nothing beyond the generic base
 * class.
 */
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class SchoolSelectedEventArgs : ItemSelectedEventArgs<SchoolViewModel>
    {
        public SchoolSelectedEventArgs(SchoolViewModel school, ItemSelectedSourceContext context) : base(school, context) { }
    }
}
