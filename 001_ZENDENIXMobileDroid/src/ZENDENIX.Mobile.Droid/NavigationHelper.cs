/*
 * Drives fragment navigation for the activity returned by ApplicationContext.Activity. Each
 * Redirect overload builds a NavigationContext, creates the fragment by reflection, copies the
 * context data into its Arguments and passes it to ReplaceContent, which adds or replaces it in a
 * FrameLayout through a FragmentManager transaction. The Partial variants do the same inside the
 * current composite fragment's child manager. Fragments are tagged and back-stacked under
 * fragment.Name, which Back, Contains and FindFragment later match. Most operations return
 * silently when there is no activity or container, or when Android throws IllegalStateException.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.AmbientEnums;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class NavigationHelper
    {
        /// <summary>
        /// Last tag recorded by SetFragmentTag; CurrentFragment falls back to it when the
        /// container's first child view has no tag.
        /// </summary>
        public static string CurrentFragmentTag;
        /// <summary>
        /// Snapshot of ToString, refreshed on each SetFragmentTag.
        /// </summary>
        public static string History;
        /// <summary>
        /// Evaluated once at class initialisation. BackHome pops to the back stack entry with this
        /// name, so the ambient fragment must have been pushed under its full type name.
        /// </summary>
        private static string AmbientTypeName = ScreenHelper.IsTablet
            ? typeof(TabletAmbientCompositeFragment).FullName
            : typeof(AmbientFragment).FullName;                                // if TabletComposite fragment is removed,
                                                                                                                // this line will not compile

        #region Redirect

        #region Fragment overloads

        public static void Redirect<TFragment>() where TFragment : FragmentBase
        {
            // These overloads only pin addToBackStack and the container id before reaching the
            // NavigationContext overload: the bool overload uses content_frame, and the int
            // overload always adds to the back stack.
            Redirect<TFragment>(NavigationContext.Default());
        }

        public static void Redirect<TFragment>(bool addToBackStack) where TFragment : FragmentBase
        {
            Redirect<TFragment>(NavigationContext.Default(addToBackStack, Resource.Id.content_frame));
        }

        public static void Redirect<TFragment>(int containerId) where TFragment : FragmentBase
        {
            Redirect<TFragment>(NavigationContext.Default(true, containerId));
        }

        public static void Redirect<TFragment>(bool addToBackStack, int containerId) where TFragment : FragmentBase
        {
            Redirect<TFragment>(NavigationContext.Default(addToBackStack, containerId));
        }

        public static void Redirect<TFragment>(NavigationContext navigationContext) where TFragment : FragmentBase
        {
            ApplicationContext.Activity.HideKeyboard();
            // Activator needs a public parameterless constructor on TFragment and throws
            // otherwise. The as-cast cannot yield null here because of the type constraint.
            var fragment = Activator.CreateInstance(typeof(TFragment)) as FragmentBase;

            // Arguments are set before the transaction, while the fragment is not yet attached.
            fragment.Arguments = navigationContext.Data;

            ReplaceContent(fragment, navigationContext);
        }

        public static void Redirect<TFragment>(ActivityBase activity, NavigationContext navigationContext) where TFragment : FragmentBase
        {
            activity.HideKeyboard();
            var fragment = Activator.CreateInstance(typeof(TFragment)) as FragmentBase;

            fragment.Arguments = navigationContext.Data;

            ReplaceContent(activity, fragment, navigationContext);
        }

        #endregion


        #region CompositeFragment

        public static void Redirect<TFragment, TBundle>(
            CompositionContext compositionContext,
            NavigationContext navigationContext
        ) where TFragment : CompositeFragment<TBundle>
          where TBundle : FragmentBundle
        {
            // TFragment needs a public constructor that takes a CompositionContext.
            var fragment = Activator.CreateInstance(typeof(TFragment), compositionContext) as CompositeFragment<TBundle>;

            fragment.Arguments = navigationContext.Data;

            ReplaceContent(fragment, navigationContext);
        }

        #endregion

        #region Partial

        public static void RedirectPartial<TFragment, TBundle>(int containerId) where TFragment : FragmentBase where TBundle : FragmentBundle
        {
            // Partial redirects through this overload always push onto the child back stack.
            RedirectPartial<TFragment, TBundle>(NavigationContext.Default(true, containerId));
        }

        public static void RedirectPartial<TFragment, TBundle>(NavigationContext navigationContext) where TFragment : FragmentBase where TBundle : FragmentBundle
        {
            var fragment = Activator.CreateInstance(typeof(TFragment)) as FragmentBase;

            fragment.Arguments = navigationContext.Data;

            ReplacePartialContent<TBundle>(fragment, navigationContext);
        }

        #endregion

        private static void ReplaceContent(FragmentBase fragment, NavigationContext navigationContext)
        {
            ReplaceContent(ApplicationContext.Activity, fragment, navigationContext);
        }

        private static void ReplaceContent(Activity activity, FragmentBase fragment, NavigationContext navigationContext)
        {
            try
            {
                // A missing activity or container makes navigation a silent no-op, so callers
                // cannot tell whether it happened.
                if (activity == null)
                    return;

                var containerLayout = activity.FindViewById<FrameLayout>(navigationContext.ContainerResourceId);

                if (containerLayout == null)
                    return;

                var transaction = activity.FragmentManager.BeginTransaction();

                #region Remove back stack if navigation context has instruction AND there is a back stack
                {
                    // Pops only the top entry, and only when at least two exist, so the root entry
                    // survives. The pop is queued ahead of this transaction's commit.
                    if (navigationContext.RemovePreviousBackStack && activity.FragmentManager.BackStackEntryCount > 1)
                    {
                        activity.FragmentManager.PopBackStack();
                    }
                }
                #endregion

                ApplyTransactionStyle(transaction, navigationContext.TransitionStyle);

                // Add keeps the fragments already in the container beneath the new one; Replace
                // removes them.
                if (navigationContext.AddInsteadOfReplace)
                {
                    // fragment.Name serves as both tag and back stack name, and FindFragment,
                    // Contains and Back(string) match on it.
                    transaction.Add(navigationContext.ContainerResourceId, fragment, fragment.Name);
                }
                else
                {
                    transaction.Replace(navigationContext.ContainerResourceId, fragment, fragment.Name);
                }

                if (navigationContext.AddToBackStack)
                    transaction.AddToBackStack(fragment.Name);

                // Lets the commit go ahead after the activity has saved its state instead of
                // throwing; such a change can be lost if the activity is restored.
                transaction.CommitAllowingStateLoss();
            }
            catch (Java.Lang.IllegalStateException)
            {
            }
        }

        /// <summary>
        /// Replaces only a part of the current fragment
        /// </summary>
        private static void ReplacePartialContent<TBundle>(FragmentBase fragment, NavigationContext navigationContext) where TBundle: FragmentBundle
        {
            try
            {
                // Works only when the visible fragment is a CompositeFragment<TBundle>. Generic
                // classes are invariant, so a composite built on another bundle type is skipped.
                var currentFragment = CurrentFragment as CompositeFragment<TBundle>;

                if (currentFragment == null)
                    return;

                // The container is searched inside the composite's own view, not in the activity.
                var containerLayout = currentFragment.View.FindViewById<FrameLayout>(navigationContext.ContainerResourceId);

                if (containerLayout == null)
                    return;

                var transaction = currentFragment.ChildFragmentManager.BeginTransaction();

                #region Remove back stack if navigation context has instruction AND there is a back stack
                {
                    if (navigationContext.RemovePreviousBackStack && currentFragment.ChildFragmentManager.BackStackEntryCount > 1)
                    {
                        currentFragment.ChildFragmentManager.PopBackStack();
                    }
                }
                #endregion

                ApplyTransactionStyle(transaction, navigationContext.TransitionStyle);

                // Unlike ReplaceContent, there is no add option; the child container is always
                // replaced.
                transaction.Replace(navigationContext.ContainerResourceId, fragment, fragment.Name);


                if (navigationContext.AddToBackStack)
                    transaction.AddToBackStack(fragment.Name);

                transaction.CommitAllowingStateLoss();
            }
            catch (Java.Lang.IllegalStateException)
            {
            }
        }

        private static void ApplyTransactionStyle(FragmentTransaction transaction, FragmentTransitionStyle style)
        {
            switch (style)
            {
                case FragmentTransitionStyle.Horizontal:
                    // The arguments are the enter, exit, pop-enter and pop-exit animations, so
                    // back navigation plays the second pair.
                    transaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left, Resource.Animation.slide_in_right, Resource.Animation.slide_out_right);
                    break;
                // The two ambient styles swap each other's forward and pop animation pairs.
                case FragmentTransitionStyle.AmbientFromLeft:
                    transaction.SetCustomAnimations(Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom, Resource.Animation.ambient_slide_in_1, Resource.Animation.ambient_slide_out_1);
                    break;
                case FragmentTransitionStyle.AmbientFromRight:
                    transaction.SetCustomAnimations(Resource.Animation.ambient_slide_in_1, Resource.Animation.ambient_slide_out_1, Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom);
                    break;
                default:
                    // Any other style uses the standard fade transition.
                    transaction.SetTransition(FragmentTransit.FragmentFade);
                    break;
            }
        }
        #endregion

        #region Helper Methods

        public static void SetFragmentTag(FragmentBase fragment)
        {
            // Acts only when content_frame has a child view to tag.
            if (!InFragment) return;
            CurrentFragmentTag = fragment.Tag;
            // Tags the container's first child view; CurrentFragment reads this tag back when
            // FindFragmentById gives no FragmentBase.
            var view = ((ViewGroup)ApplicationContext.Activity.FindViewById<FrameLayout>(Resource.Id.content_frame)).GetChildAt(0) ;
            if (view != null)
            {
                if(fragment.Name == null) throw new ForensicsException("NavigationHelper - SetFragmentTag - fragment.Name is null");
                view.Tag = fragment.Name;
            }
            // Refreshes and logs the navigation snapshot after every tag change.
            History = ToString();
            ServiceLocator.Get<ILoggingService>().Log(LogLevel.Debug, History);
        }

        public static void Back(bool disableOnBackPressed = false, bool disableActivityFinish = false)
        {
            Back(ApplicationContext.Activity, disableOnBackPressed, disableActivityFinish);
        }

        public static void Back(Activity activity, bool disableOnBackPressed = false, bool disableActivityFinish = false)
        {
            try
            {
                if (!InFragment) return;
                var fragmentManager = activity.FragmentManager;

                activity.HideKeyboard();
                // The current fragment gets the first chance to consume Back, unless
                // disableOnBackPressed skips it.
                if (disableOnBackPressed || !OnBackPressed())
                {
                    // The last entry is never popped, which would leave the container empty;
                    // instead the activity is finished, unless disableActivityFinish is set.
                    if (fragmentManager.BackStackEntryCount > 1)
                    {
                        fragmentManager.PopBackStack();
                    }
                    else if (!disableActivityFinish)
                    {
                        activity.Finish();
                    }
                }
            }
            catch (Java.Lang.IllegalStateException)
            {
            }
        }

        public static void Back(string fragmentName, bool closeFragmentToo = false)
        {
            try
            {
                if (!InFragment) return;
                var activity = ApplicationContext.Activity;
                var fragmentManager = activity.FragmentManager;

                activity.HideKeyboard();
                // Pops every entry above the most recent one named fragmentName, and that entry
                // too when Inclusive is set; an unknown name pops nothing.
                fragmentManager.PopBackStack(fragmentName, closeFragmentToo ? PopBackStackFlags.Inclusive : 0);
            }
            catch (Java.Lang.IllegalStateException)
            {
            }
        }

        public static void BackHome(AmbientPage? visiblePage = null)
        {
            try
            {
                if (!InFragment) return;
                var activity = ApplicationContext.Activity;
                var fragmentManager = activity.FragmentManager;

                activity.HideKeyboard();
                // Flag 0 keeps the ambient entry itself, leaving it on top.
                fragmentManager.PopBackStack(AmbientTypeName, 0);

                // Phones also get a message so the ambient screen resets to visiblePage; the
                // publish is not awaited.
                if (!ScreenHelper.IsTablet)
                {
                    ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new AmbientResetDefaultPageMessage(activity)
                    {
                        VisiblePage = visiblePage
                    });
                }
            }
            catch (Java.Lang.IllegalStateException)
            {
            }
        }

        public static bool OnBackPressed()
        {
            // True only when a current fragment exists and reports that it handled the press.
            return CurrentFragment != null && CurrentFragment.OnBackPressed();
        }

        public static void Logout()
        {
            var activity = ApplicationContext.Activity;

            // Sign-out and the start of SecureActivity run on a pool thread through Task.Run, with
            // errors logged by LogExceptions. WaitForTask receives the progress and error texts.
            activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                DataService.Auth.SignOut();
                var newIntent = new Intent(activity, typeof(SecureActivity));

                // ClearTop finishes the activities above an existing SecureActivity instance in
                // the task, so that instance comes to the front.
                newIntent.AddFlags(ActivityFlags.ClearTop);
                newIntent.PutExtra("zendenix:logout", true);

                activity.StartActivity(newIntent);
            })), "Signing out...", "Error signing out");

            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Logged Out"), true);
        }

        public static bool InFragment
        {
            get
            {
                var activity = ApplicationContext.Activity;

                // True only when there is an activity with a fragment manager and content_frame
                // holds at least one child view. A RuntimeException from the lookup counts as
                // false.
                if (activity == null) return false;
                if (activity.FragmentManager == null) return false;
                try
                {
                    var containerLayout = activity.FindViewById<FrameLayout>(Resource.Id.content_frame);

                    return containerLayout != null && containerLayout.GetChildAt(0) != null;
                }
                catch (Java.Lang.RuntimeException)
                {
                    return false;
                }
            }
        }

        public static FragmentBase CurrentFragment
        {
            get
            {
                if (!InFragment) return null;
                var activity = ApplicationContext.Activity;
                var fragmentManager = activity.FragmentManager;

                Fragment fragment = null;
                // FindFragmentById returns the fragment most recently added to the container, so a
                // FragmentBase found here is returned at once.
                fragment = fragmentManager.FindFragmentById(Resource.Id.content_frame);
                if (fragment != null && fragment is FragmentBase)
                    return fragment as FragmentBase;

                var containerLayout = activity.FindViewById<FrameLayout>(Resource.Id.content_frame);

                if (containerLayout == null)
                    return null;


                var mainChild = ((ViewGroup)containerLayout).GetChildAt(0);
                
                // The view tag written by SetFragmentTag wins; CurrentFragmentTag covers views
                // that were never tagged.
                var tag = mainChild.Tag != null
                    ? mainChild.Tag.ToString()
                    : CurrentFragmentTag;

                fragment = fragmentManager.FindFragmentByTag(tag); // Look for the fragment with this tag
                return fragment as FragmentBase;
            }
        }

        public static FragmentBase FindFragment<TFragment>() where TFragment : FragmentBase
        {
            // Matches only fragments tagged with their full type name.
            return FindFragment(typeof(TFragment).FullName);
        }

        public static FragmentBase FindFragment(string tag)
        {
            return ApplicationContext.Activity.FragmentManager.FindFragmentByTag(tag) as FragmentBase;
        }

        public static FragmentBase FindSubFragmentByTag<TFragment>() where TFragment : FragmentBase
        {
            return FindSubFragmentByTag(typeof(TFragment).FullName);
        }

        public static FragmentBase FindSubFragmentByTag(string tag)
        {
            // Only a fragment whose type is CompositeFragment<FragmentBundle> matches. One built
            // on a derived bundle type gives null, because the class is invariant.
            var fragment = CurrentFragment as CompositeFragment<FragmentBundle>;

            if (fragment == null) return null;

            return fragment.FindFragmentByTag(tag);
        }

        public static bool CompositeContains<T>() where T : FragmentBase
        {
            return FindSubFragmentByTag<T>() != null;
        }

        public static bool Contains(string fragmentName)
        {
            var activity = ApplicationContext.Activity;
            if (activity != null)
            {
                var manager = activity.FragmentManager;
                if (manager != null)
                {
                    // Scans from newest to oldest using ordinal equality on entry names; returns
                    // false when there is no activity or manager.
                    for (var i = manager.BackStackEntryCount - 1; i >= 0; --i)
                    {
                        var entry = manager.GetBackStackEntryAt(i);
                        if (entry.Name == fragmentName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// new hides object.ToString. The result looks like "Current Fragment: B, History (oldest
        /// --&gt; recent): A, B", with the fragments namespace stripped from each name.
        /// </summary>
        public static new string ToString()
        {
            var navigation = "";
            if (InFragment)
            {
                var current = CurrentFragment;
                if (current != null && current.Handle.IsValid())
                {
                    navigation = "Current Fragment: " + current.Name.Replace("ZENDENIX.Mobile.Droid.Fragments.", "");
                }
                else
                {
                    navigation = "No Current Fragment";
                }
            }

            var activity = ApplicationContext.Activity;

            if (activity != null && activity.FragmentManager != null)
            {
                var fragmentManager = activity.FragmentManager;
                if (fragmentManager.BackStackEntryCount > 0)
                    navigation += ", History (oldest --> recent): ";
                for (var i = 0; i < fragmentManager.BackStackEntryCount; i++)
                {
                    var entry = fragmentManager.GetBackStackEntryAt(i);

                    if (entry.Handle.IsValid())
                        navigation += (i > 0 ? ", " : "") + entry.Name.Replace("ZENDENIX.Mobile.Droid.Fragments.", "");
                }
            }

            return navigation;
        }
        #endregion
    }
}
