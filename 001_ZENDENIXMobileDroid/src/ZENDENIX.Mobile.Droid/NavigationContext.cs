/*
 * Carries the settings NavigationHelper uses to show a fragment, with defaults set in the
 * constructor and three Default factories that vary the transition or the back-stack and container
 * choice.
 */
using Android.OS;
using ZENDENIX.Mobile.Droid.Fragments;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// How a fragment is shown by NavigationHelper, and the arguments handed to it
    /// </summary>
    public class NavigationContext
    {
        public NavigationContext()
        {
            // Each context gets its own empty Bundle, so arguments added to one never show up in
            // another.
            Data = new Bundle();
            // Unless changed, fragments go on the back stack, into content_frame, with the default
            // transition; AddInsteadOfReplace and RemovePreviousBackStack start false.
            AddToBackStack = true;
            ContainerResourceId = Resource.Id.content_frame;
            TransitionStyle = FragmentTransitionStyle.Default;
        }

        public Bundle Data { get; set; }

        public bool AddToBackStack { get; set; }

        public int ContainerResourceId { get; set; }

        public FragmentTransitionStyle TransitionStyle { get; set; }

        public bool AddInsteadOfReplace { get; set; }

        public bool RemovePreviousBackStack { get; set; }

        /// <summary>
        /// Shows the fragment as this context says
        /// </summary>
        public void Redirect<TFragment>() where TFragment : FragmentBase
        {
            // All the work is in NavigationHelper; this passes the context itself as the options.
            NavigationHelper.Redirect<TFragment>(this);
        }

        public static NavigationContext Default()
        {
            return new NavigationContext();
        }

        public static NavigationContext Default(FragmentTransitionStyle transitionStyle)
        {
            return new NavigationContext { TransitionStyle = transitionStyle };
        }

        public static NavigationContext Default(bool addToBackStack, int containerResourceId)
        {
            return new NavigationContext { AddToBackStack = addToBackStack, ContainerResourceId = containerResourceId };
        }
    }
}
