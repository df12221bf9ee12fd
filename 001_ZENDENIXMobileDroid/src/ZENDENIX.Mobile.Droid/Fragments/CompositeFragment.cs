/*
 * Hosts a set of child fragments described by a CompositionContext, whose LayoutContext pairs a
 * container view id (Item1) with a fragment type name (Item2). When the activity is created, each
 * pair is looked up first by tag, then by container. Any missing child is created by reflection
 * and placed into its container through the child fragment manager. The context is written to
 * saved state and read back during restore, and back presses are offered to the children in
 * LayoutContext order.
 */
using Android.OS;
using System;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class CompositeFragment<T> : DataFragmentBase<T> where T : FragmentBundle
    {
        protected CompositionContext CompositionContext;

        public CompositeFragment() { }

        public CompositeFragment(CompositionContext compositionContext)
        {
            CompositionContext = compositionContext;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // CompositionContext must already be set here, either from the constructor or from
            // restored state; its root layout becomes this fragment's layout.
            layoutResourceId = CompositionContext.RootLayoutResourceId;
            SetHasOptionsMenu(false);
        }

        protected override void OnRestoringState(Bundle bundle)
        {
            // The context is restored before the base restore runs, reading back what
            // OnSaveInstanceState stored with PutObject.
            bundle.RestoreToReference(out CompositionContext);

            base.OnRestoringState(bundle);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            CompositionContext.LayoutContext.ForEach(c =>
            {
                // Existing children are reused, so a recreated fragment does not add a second copy
                // of each child; the type name is tried as a tag first, then whatever already sits
                // in the container.
                var fragment = FindFragmentByTag(c.Item2) ?? FindFragmentByContainer(c.Item1);

                if (fragment == null)
                {
                    var transaction = ChildFragmentManager.BeginTransaction();
                    fragment = Activator.CreateInstance(Type.GetType(c.Item2)) as FragmentBase;
                    fragment.Arguments = Arguments ?? new Bundle();
                    // Stamps the child's arguments with this fragment's InstanceId under
                    // CONTAINER_ID.
                    fragment.Arguments.PutGuid(CONTAINER_ID, InstanceId);
                    transaction.Replace(c.Item1, fragment, fragment.Name);
                    transaction.AddToBackStack(fragment.Name);
                    transaction.CommitAllowingStateLoss();
                }
            });
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutObject(CompositionContext);
        }

        public override bool OnBackPressed()
        {
            if (CompositionContext != null)
            {
                foreach (var c in CompositionContext.LayoutContext)
                {
                    var fragment = FindFragmentByTag(c.Item2) ?? FindFragmentByContainer(c.Item1);

                    // The first child that handles the press ends the search with true; with no
                    // context or no handling child the method returns false.
                    if (fragment != null && fragment.OnBackPressed())
                        return true;
                }
            }

            return false;
        }

        public TFragment FindFragmentByTag<TFragment>() where TFragment: FragmentBase
        {
            // The tag is the type's full name, so this only finds children added under exactly
            // that tag.
            var tag = typeof(TFragment).FullName;
            return FindFragmentByTag(tag) as TFragment;
        }

        public FragmentBase FindFragmentByTag(string tag)
        {
            var frag = ChildFragmentManager.FindFragmentByTag(tag);
            return frag as FragmentBase;
        }

        public FragmentBase FindFragmentByContainer(int viewContainerId)
        {
            var frag = ChildFragmentManager.FindFragmentById(viewContainerId);
            return frag as FragmentBase;
        }
    }
}
