/*
 * Helpers for Android views: filling text and showing or hiding it, scrolling to and positioning
 * views from their coordinates, searching up or down the view tree, and switching password
 * masking. Several helpers read the current activity from ApplicationContext.Activity for
 * resources and layout.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Point = Android.Graphics.Point;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid
{
    public static class WidgetExtensions
    {
        public static void ExpandAllGroups(this ExpandableListView view)
        {
            // Assumes an adapter is set; GroupCount is read again on every pass.
            for (var i = 0; i < view.ExpandableListAdapter.GroupCount; i++)
                view.ExpandGroup(i);
        }

        public static void OverrideTextWithOptional(this TextView view, string optional)
        {
            if (!string.IsNullOrEmpty(optional))
                view.Text = optional;
        }

        public static void SetKeyValue(this TextView textView, string name, string value, bool hideIfNoValue = true)
        {
            var activity = ApplicationContext.Activity;
            SetKeyValue(textView, name, value, activity.Resources.GetString(Resource.String.keyValueContentFormat), hideIfNoValue);
        }

        public static void SetKeyValue(this TextView textView, string name, string value, string keyValueFormat, bool hideIfNoValue = true)
        {
            var activity = ApplicationContext.Activity;
            keyValueFormat ??= activity.Resources.GetString(Resource.String.keyValueContentFormat);

            // name fills {0} and value fills {1} of the format before the text is parsed as HTML.
            textView.SetText(string.Format(keyValueFormat, name, value).ToHtml(), TextView.BufferType.Spannable);

            // Only hides: a view hidden earlier stays Gone even when a later call supplies a
            // value.
            if(string.IsNullOrEmpty(value) && hideIfNoValue)
                textView.Visibility = ViewStates.Gone;
        }

        public static void SetTextWithVisibility(this TextView textView, string value, Func<bool> visibilityEvaluator = null) => textView.SetTextWithVisibility(value, ViewStates.Gone, visibilityEvaluator);

        public static void SetTextWithVisibility(this TextView textView, string value, ViewStates notVisibleState = ViewStates.Gone, Func<bool> visibilityEvaluator = null)
        {
            if (textView == null)
                return;

            // By default the view shows only when value is non-empty; notVisibleState lets callers
            // pick Invisible to keep the view's space instead of Gone.
            visibilityEvaluator ??= () => !string.IsNullOrEmpty(value);

            textView.Text = value;
            textView.Visibility = visibilityEvaluator() ? ViewStates.Visible : notVisibleState;
        }

        public static void ScrollToView(this ScrollView scrollViewParent, View view)
        {
            // The class Point represents a location in (x,y) coordinates.
            var relativePoint = new Android.Graphics.Point();
            // Sums Left and Top up the parent chain to get the view's position inside the scroll
            // content; e.g. tops of 40 and 460 give 500, and if DpToPixels(30) returns 60 the
            // scroll goes to 440.
            GetChildViewOffset(scrollViewParent, view.Parent, view, relativePoint);

            var paddingBottom = ScreenHelper.DpToPixels(30);
            scrollViewParent.SmoothScrollTo(0, relativePoint.Y-paddingBottom);
        }

        private static void GetChildViewOffset(ViewGroup mainParent, IViewParent parent, View child, Point offset)
        {
            // view must lie inside mainParent so the walk ends there; each level adds the child's
            // offset within its own parent.
            var group = (ViewGroup)parent;
            offset.X += child.Left;
            offset.Y += child.Top;
            if (group.Equals(mainParent))
                return;

            GetChildViewOffset(mainParent, group.Parent, group, offset);
        }

        public static void PositionBelowView(this View viewToPosition, View viewToPositionBelow, int topMargin = 0)
        {
            ActivityBase activity = ApplicationContext.Activity;
            if (activity == null)
            {
                return;
            }

            DrawerLayout drawerLayout = activity.FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            if (drawerLayout == null)
            {
                return;
            }
            
            DisplayMetrics displayMetrics = new DisplayMetrics();
            activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            // Estimates the space above the drawer layout as display height minus its measured
            // height; MeasuredHeight is 0 before the first measure pass, so this needs layout to
            // have run.
            int statusBarHeight = displayMetrics.HeightPixels - drawerLayout.MeasuredHeight;

            var location = new int[2];
            viewToPositionBelow.GetLocationInWindow(location);
            var checkboxLayoutParams = viewToPosition.LayoutParameters as RelativeLayout.LayoutParams;
            // The top margin is the lower view's window Y minus that offset plus its height plus
            // topMargin; e.g. 300 - 72 + 100 + 10 = 338. viewToPosition must use
            // RelativeLayout.LayoutParams.
            checkboxLayoutParams.SetMargins(0, location[1] - statusBarHeight + viewToPositionBelow.MeasuredHeight + topMargin, 0, 0);
            viewToPosition.LayoutParameters = checkboxLayoutParams;
        }

        // https://stackoverflow.com/a/3109870/34397
        public static IViewParent GetParentInTree<T>(this View view) where T: View
        {
            // Walks upward until a parent is a T; returns null at the top of the tree or when a
            // parent is not a View.
            if (view.Parent == null)
                return null;

            if (view.Parent as T != null)
                return view.Parent;

            var parent = view.Parent as View;

            return parent?.GetParentInTree<T>();
        }

        public static bool ContainsView(this View view, int id)
        {
            if (view == null)
                return false;

            // FindViewById searches the view itself and its descendants.
            return view.FindViewById(id) != null;
        }

        public static void IfValid<TView>(this TView view, Action<TView> validAction) where TView : View
        {
            // The action runs only for a non-null view whose Java handle passes IsValid.
            if(view != null && view.Handle.IsValid())
                validAction(view);
        }

        public static void ToggleShowPassword(this EditText editText, Button showPasswordButton)
        {
            var isPassword = editText.TransformationMethod == PasswordTransformationMethod.Instance;
            // The button names the next action: after unmasking it reads Hide, after masking it
            // reads Show.
            showPasswordButton.Text = isPassword == false ? "Show" : "Hide";

            if (isPassword)
                editText.TransformationMethod = HideReturnsTransformationMethod.Instance;
            else
                editText.TransformationMethod = PasswordTransformationMethod.Instance;

            // Moves the cursor to the end after the transformation switch.
            editText.SetSelection(editText.Text.Length);
        }

        public static void UpdateShowPasswordVisibility(this EditText editText, Button showPasswordButton, bool? isVisible = null)
        {
            // The button shows when the field has no error or isVisible is true; an error with
            // isVisible null or false hides it.
            showPasswordButton.Visibility = (string.IsNullOrEmpty(editText.Error) || isVisible == true) ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
