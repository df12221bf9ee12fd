/*
 * Detects the soft keyboard opening or closing by comparing the root view's height with its whole
 * window on every global layout. SoftKeyboardChanged is raised only when the open state flips, and
 * the constructor registers the listener on the view tree itself.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace ZENDENIX.Mobile.Droid
{
    public class SoftKeyboardLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private const int keyboardThresholdHeight = 100;
        bool keyboardOpen;
        View root;
        public EventHandler<bool> SoftKeyboardChanged;

        public SoftKeyboardLayoutListener(View root)
        {
            if (root == null) { throw new ArgumentNullException("root"); }

            this.root = root;
            root.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        public void OnGlobalLayout()
        {
            var actionBar = ApplicationContext.Activity.ActionBar;

            // Height taken by something other than the action bar: a window of 1920, a root of
            // 1100 and an action bar of 168 give 652, which is above the threshold of 100, so the
            // keyboard counts as open.
            int totalHeightOfView = root.RootView.Height - root.Height - (actionBar?.Height ?? 0);

            if (totalHeightOfView > keyboardThresholdHeight)
            { //Keyboard Opens
                // Events fire only on a change of state, so repeated layouts with the keyboard
                // still open raise nothing.
                if (!keyboardOpen)
                {
                    keyboardOpen = true;
                    OnKeyboardChanged(keyboardOpen);
                }
            }
            else
            { //Keyboard Closes
                if (keyboardOpen)
                {
                    keyboardOpen = false;
                    OnKeyboardChanged(keyboardOpen);
                }
            }
        }

        private void OnKeyboardChanged(bool opened)
        {
            this.SoftKeyboardChanged?.Invoke(this, opened);
        }
    }
}
