// Stand-in for Android.Views.Animations.Animation, AnimationUtils, Transformation and interpolators (Mono.Android).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views.Animations
{
    public interface IInterpolator : IJavaObject
    {
    }

    public partial class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public partial class Transformation : Java.Lang.Object
    {
    }

    // No animation runs: started, it applies its end state at once and ends.
    public abstract partial class Animation : Java.Lang.Object
    {
        protected Animation()
        {
        }

        public long Duration { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public void SetDuration(long durationMillis)
        {
            Duration = durationMillis;
        }

        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight)
        {
        }

        /// <summary>
        /// Returns false in this stub, while Android's Animation returns true by default.
        /// </summary>
        public virtual bool WillChangeBounds()
        {
            return false;
        }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }

        public void Cancel()
        {
            if (HasStarted && !HasEnded)
            {
                HasEnded = true;
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            }
        }

        internal void RunToEnd()
        {
            HasStarted = true;
            HasEnded = false;
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            ApplyTransformation(1f, new Transformation());
            HasEnded = true;
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }
    }

    // An animation loaded from an anim resource: it has nothing to apply.
    internal sealed partial class ResourceAnimation : Animation
    {
        public ResourceAnimation(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }
    }

    public static partial class AnimationUtils
    {
        /// <summary>
        /// Any id, even one that names no anim resource, gives an empty animation here, and the
        /// context is not used; Android reads the resource and throws Resources.NotFoundException
        /// when there is none.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            return new ResourceAnimation(id);
        }
    }
}
