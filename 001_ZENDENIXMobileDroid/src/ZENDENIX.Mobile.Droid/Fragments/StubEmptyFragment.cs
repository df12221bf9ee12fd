/*
 * Placeholder fragment that inflates an empty layout and can paint it a random opaque color.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using System;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class StubEmptyFragment : FragmentBase
    {
        public bool RandomizeBackground { get; set; }

        public StubEmptyFragment() { }
        public StubEmptyFragment(bool randomizeBackground)
        {
            RandomizeBackground = randomizeBackground;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.EmptyStubFragmentLayout, null);

            if (RandomizeBackground)
            {
                Random rnd = new Random();
                // Each channel is drawn from 0 to 254, because the upper bound of Random.Next is
                // exclusive, and alpha stays at 255.
                var r = rnd.Next(0, 255);
                var g = rnd.Next(0, 255);
                var b = rnd.Next(0, 255);
                view.SetBackgroundColor(Color.Argb(255, r, b, g));
            }

            return view;
        }

        /// <summary>
        /// Overridden with an empty body, replacing the base implementation.
        /// </summary>
        protected override void SetFragmentTag() { }
    }
}
