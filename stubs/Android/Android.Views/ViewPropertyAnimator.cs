// Stand-in for Android.Views.ViewPropertyAnimator (Mono.Android): values are applied at once.
using Android.Views.Animations;

namespace Android.Views
{
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        public ViewPropertyAnimator Alpha(float value)
        {
            view.Alpha = value;
            return this;
        }

        public ViewPropertyAnimator Rotation(float value)
        {
            view.Rotation = value;
            return this;
        }

        /// <summary>
        /// The duration is ignored here, as is the interpolator below.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration)
        {
            return this;
        }

        public ViewPropertyAnimator SetInterpolator(IInterpolator interpolator)
        {
            return this;
        }

        public void Cancel()
        {
        }
    }
}
