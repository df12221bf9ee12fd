/*
 * Builds a composite button from optional left and right images, a left count badge and a text
 * label, inflated into itself as either a centered or a plain layout. Init first scans the
 * attributes for centered="false" to choose the layout, then inflates it, applies the remaining
 * custom attributes through the public setters, and finally attaches a touch handler. The theme
 * decides how DisplayDefaultTheme and DisplayPressedTheme paint the background and text. The touch
 * handler swaps between those two looks, and between normal and pressed drawables, on down and on
 * up or cancel. Disabled is kept as the view's Enabled flag and shown as half alpha.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class DrawableButton : RelativeLayout
    {
        CachedImageView imageLeft, imageRight;
        Android.Widget.TextView countLeft, text;

        /// <summary>
        /// Defaults to Standard, the first enum value, unless the buttonTheme attribute or the
        /// Theme setter changes it.
        /// </summary>
        DrawableButtonTheme theme;
        /// <summary>
        /// Resource ids are nullable so the touch handler can tell whether a pressed variant was
        /// supplied; pressed ids are only stored and appear during a press.
        /// </summary>
        int? drawableLeftId, drawableLeftPressedId, drawableRightId, drawableRightPressedId;

        protected DrawableButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public DrawableButton(Context context) : base(context) { Init(); }

        public DrawableButton(Context context, IAttributeSet attrs) : base(context, attrs) { Init(attrs); }

        public DrawableButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(attrs); }

        void Init(IAttributeSet attrs = null)
        {
            var activity = ApplicationContext.Activity;
            // With no current activity nothing is inflated or wired, and every child view field
            // stays null.
            if (activity == null) { return; }

            bool isCentered = true;
            // This first pass has to run before inflation because it picks the layout; it stops at
            // the first centered="false", and any other value keeps the centered layout.
            if (attrs != null) { 
                for (int i = 0; i < attrs.AttributeCount; i++) { 
                    var atName = attrs.GetAttributeName(i);
                    var atValue = attrs.GetAttributeValue(i);
                    if (atName == "centered" && atValue == "false") { 
                        isCentered = false;
                        break;
                    }
                }
            }

            var inflater = activity.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            inflater.Inflate(isCentered ? Resource.Layout.DrawableButtonCentered : Resource.Layout.DrawableButton, this, true);
            imageLeft = FindViewById<CachedImageView>(Resource.Id.imageLeft);
            countLeft = FindViewById<Android.Widget.TextView>(Resource.Id.countLeft);
            imageRight = FindViewById<CachedImageView>(Resource.Id.imageRight);
            text = FindViewById<Android.Widget.TextView>(Resource.Id.text);

            // The second pass needs the inflated children. Resource values are expected as '@'
            // followed by a numeric id, which becomes an int once the '@' is removed;
            // Convert.ToInt32 throws on any other text.
            if (attrs != null)
            {
                for (int i = 0; i < attrs.AttributeCount; i++)
                {
                    var atName = attrs.GetAttributeName(i);
                    var atValue = attrs.GetAttributeValue(i);
                    switch (atName) { 
                        case "text":
                            this.Text = atValue;
                            break;
                        case "drawableLeft":
                            this.DrawableLeft = Convert.ToInt32(atValue.Replace("@", ""));
                            break;
                        case "drawableLeftPressed":
                            drawableLeftPressedId = Convert.ToInt32(atValue.Replace("@", ""));
                            break;
                        case "drawableRight":
                            this.DrawableRight = Convert.ToInt32(atValue.Replace("@", ""));
                            break;
                        case "drawableRightPressed":
                            drawableRightPressedId = Convert.ToInt32(atValue.Replace("@", ""));
                            break;
                        case "countDrawableLeft":
                            this.CountDrawableLeft = Convert.ToInt32(atValue.Replace("@", ""));
                            break;
                        case "countTextLeft":
                            this.CountTextLeft = atValue;
                            break;
                        case "textSize":
                            var dim = this.Resources.GetDimension(Convert.ToInt32(atValue.Replace("@", "")));
                            // GetDimension returns pixels, so the size is applied in the Px unit
                            // to avoid scaling it a second time.
                            text.SetTextSize(ComplexUnitType.Px, dim);
                            break;
                        case "textColor":
                            var color = Convert.ToInt32(atValue.Replace("@", ""));
                            text.SetTextColor(color);
                            break;
                        case "buttonTheme":
                            try { 
                                // Only numeric theme values are used; the number goes to
                                // ToEnumOrdinal with Standard as the default, and any exception is
                                // swallowed so a bad value leaves the theme as it was.
                                if (atValue.IsNumeric())
                                {
                                    var temp = Java.Lang.Integer.ParseInt(atValue);
                                    this.theme = temp.ToEnumOrdinal(DrawableButtonTheme.Standard);
                                    DisplayDefaultTheme();
                                }
                            } catch{}
                            break;
                    }
                }
            }

            // The handler only restyles and then sets Handled to false, so the view's normal click
            // handling still receives the touch; while Disabled nothing changes.
            this.Touch += (sender, e) =>
            {
                if (!this.Disabled) { 
                    if (e.Event.Action == MotionEventActions.Down)
                    {
                        DisplayPressedTheme();

                        // A pressed drawable is swapped in only when a pressed id was given and
                        // that image is currently visible.
                        if (drawableLeftPressedId.HasValue && imageLeft.Visibility == ViewStates.Visible)
                        {
                            DisplayDrawableLeft(drawableLeftPressedId.Value);
                        }
                        if (drawableRightPressedId.HasValue && imageRight.Visibility == ViewStates.Visible)
                        {
                            DisplayDrawableRight(drawableRightPressedId.Value);
                        }
                    }
                    else if (e.Event.Action == MotionEventActions.Up || e.Event.Action == MotionEventActions.Cancel)
                    {
                        // Release and cancel both restore the resting theme and the normal
                        // drawables, so an aborted press does not leave the pressed look behind.
                        DisplayDefaultTheme();

                        if (drawableLeftPressedId.HasValue && imageLeft.Visibility == ViewStates.Visible)
                        {
                            DisplayDrawableLeft(drawableLeftId.Value);
                        }
                        if (drawableRightPressedId.HasValue && imageRight.Visibility == ViewStates.Visible)
                        {
                            DisplayDrawableRight(drawableRightId.Value);
                        }
                    }
                }
                e.Handled = false;
            };
        }

        /// <summary>
        /// Paints the resting look for the current theme while enabled; Transparent only resets
        /// text alpha, and WhiteBlue and WhiteGreen match no case. When disabled, the disabled
        /// background and text colour replace any theme, and alpha 0.5 is set, which the Disabled
        /// getter reads back.
        /// </summary>
        void DisplayDefaultTheme() {
            var padding = ScreenHelper.DefaultPadding;
            if (this.Enabled) { 
                switch (theme) { 
                    case DrawableButtonTheme.Standard:
                        this.SetPadding(padding, 0, padding, 0);
                        this.SetBackgroundResource(Resource.Drawable.BtnDrawableButton);
                        this.text.SetTextColor(Resource.Color.ButtonText);
                        break;
                    case DrawableButtonTheme.Transparent:
                        this.text.Alpha = 1;
                        break;
                    case DrawableButtonTheme.White:
                        this.SetPadding(padding, 0, padding, 0);
                        this.SetBackgroundColor(Color.White);
                        break;
                    case DrawableButtonTheme.Blue:
                        this.SetPadding(padding, 0, padding, 0);
                        this.SetBackgroundColor(Resource.Color.ButtonText);
                        this.text.SetTextColor(Color.White);
                        break;
                }
            }

            if (!this.Enabled)
            {
                this.SetBackgroundResource(Resource.Drawable.BtnDisabledDrawableButton);
                this.text.SetTextColor(Resource.Color.DarkGrayText);
            }

            this.Alpha = this.Enabled ? 1 : 0.5F;
        }

        /// <summary>
        /// Pressed look for each theme, called only from the touch handler on Down; WhiteBlue and
        /// WhiteGreen have no pressed style.
        /// </summary>
        void DisplayPressedTheme() {
            switch (theme)
            {
                case DrawableButtonTheme.Standard:
                    this.SetBackgroundColor(Resource.Color.ButtonText);
                    this.text.SetTextColor(Color.White);
                    break;
                case DrawableButtonTheme.Transparent:
                    this.text.Alpha = 0.7F;
                    break;
                case DrawableButtonTheme.White:
                    this.SetBackgroundColor(Resource.Color.ButtonText);
                    this.text.SetTextColor(Color.White);
                    break;
                case DrawableButtonTheme.Blue:
                    this.SetBackgroundColor(Resource.Color.LightBlue);
                    break;
            }
        }

        public string Text
        {
            get { return text.Text; }
            set
            {
                // The same '@' rule as above: "@123" shows string resource 123, and any other text
                // is shown as it is.
                if (value.IndexOf("@") == -1)
                {
                    text.Text = value;
                } else {
                    text.Text = this.Resources.GetString(Convert.ToInt32(value.Replace("@", "")));
                }
                // An empty value hides the label with Gone so it takes no layout space.
                this.text.Visibility = (string.IsNullOrEmpty(value) || value.Length == 0) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            set
            {
                this.text.TextFormatted = value;
                // A zero-length sequence hides the label, and any content shows it.
                this.text.Visibility = value.Length() > 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        void DisplayDrawableLeft(int value)
        {
            // An id of 0 or less clears and hides the image, so 0 can be passed to remove a
            // drawable.
            if (value < 1)
            {
                imageLeft.SetImageDrawable(null);
                imageLeft.Visibility = ViewStates.Gone;
                return;
            }
            imageLeft.SetImageResource(value);
            imageLeft.Visibility = ViewStates.Visible;
        }

        void DisplayDrawableRight(int value)
        {
            if (value < 1) {
                imageRight.SetImageDrawable(null);
                imageRight.Visibility = ViewStates.Gone;
                return;
            }
            imageRight.SetImageResource(value);
            imageRight.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Records the normal id so the touch handler can restore it after a press, and shows the
        /// drawable at once.
        /// </summary>
        public int DrawableLeft
        {
            set {
                this.drawableLeftId = value;
                DisplayDrawableLeft(value);
            }
        }

        /// <summary>
        /// Only stored; it is shown during a press if the left image is visible at that time.
        /// </summary>
        public int DrawableLeftPressed
        {
            set {
                this.drawableLeftPressedId = value;
            }
        }

        public int DrawableRight
        {
            set {
                this.drawableRightId = value;
                DisplayDrawableRight(value);
            }
        }

        public int DrawableRightPressed
        {
            set {
                this.drawableRightPressedId = value;
            }
        }

        public int CountDrawableLeft
        {
            set
            {
                // Shows the badge with the given background without changing its text.
                this.countLeft.SetBackgroundResource(value);
                this.countLeft.Visibility = ViewStates.Visible;
            }
        }

        public string CountTextLeft
        {
            set
            {
                // Count text takes the place of the left image, which is hidden with Gone.
                this.countLeft.Text = value;
                this.countLeft.Visibility = ViewStates.Visible;
                this.imageLeft.Visibility = ViewStates.Gone;

                // The badge background is picked by digit count: 7 gives Num1, 42 gives Num2, and
                // 150 gives Num3. Non-numeric text throws here, after the text and visibility have
                // already been set.
                var count = Convert.ToInt32(value);
                var countDrawableId = count < 10 ? Resource.Drawable.Num1 : count < 100 ? Resource.Drawable.Num2 : Resource.Drawable.Num3;
                this.countLeft.SetBackgroundResource(countDrawableId);
            }
        }

        public DrawableButtonTheme Theme
        {
            get { return theme; }
            // Setting the theme repaints the resting look straight away.
            set {
                theme = value;
                DisplayDefaultTheme();
            }
        }

        public bool Disabled {
            // Reads the state back from alpha, which DisplayDefaultTheme sets to 0.5 when disabled
            // and 1 when enabled; the setter flips Enabled and repaints so the two stay in step.
            get { return this.Alpha < 1; }
            set {
                this.Enabled = !value;
                DisplayDefaultTheme();
            }
        }
        /// <summary>
        /// Declaration order gives the ordinals 0 to 5, and numeric buttonTheme attribute values
        /// are converted against them.
        /// </summary>
        public enum DrawableButtonTheme { Standard, Transparent, White, Blue, WhiteBlue, WhiteGreen }
    }
}
