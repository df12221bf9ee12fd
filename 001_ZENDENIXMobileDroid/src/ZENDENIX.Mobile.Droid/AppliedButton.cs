/*
 * Builds a composite view by inflating a layout that holds a button and a checkmark image into
 * itself, then switches it between an applied look and a normal look. Init reads the "text" and
 * "applied" XML attributes only after inflation, because the Text and Applied setters need the
 * child views to exist. Setting Applied stores the flag, shows or hides the checkmark, and then
 * restyles the button's background and text colours from that same flag.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public class AppliedButton : RelativeLayout
    {
        Button button;
        CachedImageView checkmark;
        /// <summary>
        /// Backing flag read by UpdateButtonBackground; it is changed only through the Applied
        /// setter.
        /// </summary>
        bool applied;

        protected AppliedButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public AppliedButton(Context context) : base(context) { Init(); }

        public AppliedButton(Context context, IAttributeSet attrs) : base(context, attrs) { Init(attrs); }

        public AppliedButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(attrs); }

        void Init(IAttributeSet attrs = null)
        {
            var activity = ApplicationContext.Activity;
            // With no current activity nothing is inflated, so button and checkmark stay null and
            // Text, Applied and Button depend on them.
            if (activity == null) { return; }

            var inflater = activity.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            // Passing attachToRoot true adds the inflated children directly under this layout,
            // which is why FindViewById on this instance finds them.
            inflater.Inflate(Resource.Layout.AppliedButton, this, true);
            button = FindViewById<Button>(Resource.Id.button);
            checkmark = FindViewById<CachedImageView>(Resource.Id.checkmark);

            if (attrs != null)
            {
                // Attributes are matched by their raw name, and every value arrives as a string.
                for (int i = 0; i < attrs.AttributeCount; i++)
                {
                    var atName = attrs.GetAttributeName(i);
                    var atValue = attrs.GetAttributeValue(i);
                    switch (atName) 
                    { 
                        case "text":
                            this.Text = atValue;
                            break;
                        case "applied":
                            // Convert.ToBoolean accepts "true" or "false" in any letter case and
                            // throws FormatException on other text.
                            this.Applied = Convert.ToBoolean(atValue);
                            break;
                    }
                }
            }
        }

        public string Text
        {
            get { return button.Text; }
            set 
            {
                // Text containing '@' is read as a numeric string resource id: "@123" has the '@'
                // removed, becomes 123, and the label shows that resource's text.
                if (value.IndexOf("@") == -1)
                {
                    button.Text = value;
                }
                else {
                    button.Text = this.Resources.GetString(Convert.ToInt32(value.Replace("@", "")));
                }
            }
        }

        public bool Applied
        {
            get { return applied; }
            set
            {
                applied = value;
                // Invisible rather than Gone keeps the checkmark's space, so the button does not
                // move when the state toggles.
                this.checkmark.Visibility = (value ? ViewStates.Visible : ViewStates.Invisible);
                UpdateButtonBackground();
            }
        }

        void UpdateButtonBackground()
        {
            var activity = ApplicationContext.Activity;
            // Applied uses a solid colour background with white text selectors; otherwise the
            // default button drawable and normal text selector are restored.
            if (applied)
            {
                this.button.SetBackgroundResource(Resource.Color.ButtonText);
                this.button.SetTextColorSelector(Resource.Color.WhiteTextSelector);
            }
            else
            {
                this.button.SetBackgroundResource(Resource.Drawable.BtnDefaultButton);
                this.button.SetTextColorSelector(Resource.Color.ButtonTextSelector);
            }
        }

        /// <summary>
        /// Exposes the inner Button so callers can attach click handlers to it.
        /// </summary>
        public Button Button { 
            get { return this.button; }
        }
    }
}
