// Stand-in for Android.Animation.Animator, ValueAnimator and ObjectAnimator (Mono.Android).
// No time passes on the stand-in device: Start runs the animation to its end at once, its listeners seeing a few frames on the way.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Animation
{
    public abstract partial class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;

        public virtual long Duration { get; set; } = 300;
        public virtual bool IsRunning { get; protected set; }

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public virtual void Start()
        {
            IsRunning = true;
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Run(false);
            IsRunning = false;
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        // Nothing is ever left running to cancel.
        public virtual void Cancel()
        {
        }

        // Brings the animated values to their final state (or the initial one when reversed).
        protected virtual void Run(bool reverse)
        {
        }

        protected void RunReversed()
        {
            IsRunning = true;
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Run(true);
            IsRunning = false;
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class ValueAnimator : Animator
    {
        public partial interface IAnimatorUpdateListener : Android.Runtime.IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public partial class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }

        private readonly List<IAnimatorUpdateListener> updateListeners = new List<IAnimatorUpdateListener>();
        private float[] floatValues;
        private int[] intValues;

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public float AnimatedFraction { get; private set; }
        public Java.Lang.Object AnimatedValue { get; private set; }

        public static ValueAnimator OfFloat(params float[] values)
        {
            var animator = new ValueAnimator();
            animator.SetFloatValues(values);
            return animator;
        }

        public static ValueAnimator OfInt(params int[] values)
        {
            var animator = new ValueAnimator();
            animator.SetIntValues(values);
            return animator;
        }

        public virtual void SetFloatValues(params float[] values)
        {
            floatValues = values ?? new float[0];
            intValues = null;
            AnimatedValue = floatValues.Length > 0 ? (Java.Lang.Object)floatValues[0] : null;
        }

        public virtual void SetIntValues(params int[] values)
        {
            intValues = values ?? new int[0];
            floatValues = null;
            AnimatedValue = intValues.Length > 0 ? (Java.Lang.Object)intValues[0] : null;
        }

        public override ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener)
        {
            if (listener != null)
            {
                updateListeners.Add(listener);
            }
        }

        public virtual void Reverse() => RunReversed();

        // As on Android the listeners see the animation run from its start to its end (the end first when reversed):
        // a few frames, the half-way one among them, all at once.
        protected override void Run(bool reverse)
        {
            foreach (var step in new[] { 0f, 0.25f, 0.5f, 0.75f, 1f })
            {
                AnimatedFraction = reverse ? 1f - step : step;
                if (floatValues != null && floatValues.Length > 0)
                {
                    AnimatedValue = ValueAt(floatValues, AnimatedFraction);
                }
                else if (intValues != null && intValues.Length > 0)
                {
                    AnimatedValue = (int)ValueAt(Array.ConvertAll(intValues, v => (float)v), AnimatedFraction);
                }
                Apply();
                Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
                foreach (var listener in updateListeners.ToArray())
                {
                    listener.OnAnimationUpdate(this);
                }
            }
        }

        // The value at that fraction, between the two values it falls between.
        private static float ValueAt(float[] values, float fraction)
        {
            // A single value holds for every frame here; Android's ObjectAnimator takes a lone
            // value as the end value and reads the start from the target property's getter, so
            // there the property would animate from its current value.
            if (values.Length == 1)
            {
                return values[0];
            }
            float at = fraction * (values.Length - 1);
            int i = Math.Min((int)at, values.Length - 2);
            return values[i] + (values[i + 1] - values[i]) * (at - i);
        }

        // Hands the current value to whatever the animator drives.
        protected virtual void Apply()
        {
        }
    }

    public sealed partial class ObjectAnimator : ValueAnimator
    {
        public Java.Lang.Object Target { get; set; }
        public string PropertyName { get; set; }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { Target = target, PropertyName = propertyName };
            animator.SetFloatValues(values);
            return animator;
        }

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { Target = target, PropertyName = propertyName };
            animator.SetIntValues(values);
            return animator;
        }

        public override ObjectAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        // Sets the target's property (Xamarin name: "translationY" is TranslationY) when it has one, as Android calls its setter.
        protected override void Apply()
        {
            if (Target == null || string.IsNullOrEmpty(PropertyName) || AnimatedValue == null)
            {
                return;
            }
            string name = char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
            object value = AnimatedValue.ToNetObject();
            var property = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
            {
                property.SetValue(Target, Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                return;
            }
            var setter = Target.GetType().GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Instance, null, new[] { value.GetType() }, null);
            setter?.Invoke(Target, new[] { value });
        }
    }
}
