// Stand-in for Android.Views.ViewTreeObserver (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    public sealed partial class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        public event EventHandler ScrollChanged;

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            // Android throws once the observer is no longer alive; here adding always succeeds.
            globalLayoutListeners.Add(listener);
        }

        public void DispatchOnGlobalLayout()
        {
            foreach (IOnGlobalLayoutListener listener in globalLayoutListeners.ToArray())
            {
                listener.OnGlobalLayout();
            }
        }

        public void DispatchOnScrollChanged()
        {
            ScrollChanged?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }
}
