/*
 * An EditText that shows a clear button as its right compound drawable while it has focus and
 * non-empty text, and empties the text when that button is tapped. Init reads the clearButtonColor
 * and voiceSupport XML attributes to pick the drawable, and events are wired only if a drawable
 * was chosen. A view tag records whether the button is showing, so touch handling knows when the
 * right edge is live. lastUpdateDate lets a focus change that arrives within 200 ms of a clear or
 * a button change be ignored.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using Object = Java.Lang.Object;


namespace ZENDENIX.Mobile.Droid
{
    public class CustomEditText : EditText
    {
        #region Construction

        private Drawable clearButton;
        /// <summary>
        /// Time of the latest clear or clear-button change; the focus handler compares against it.
        /// </summary>
        private DateTime lastUpdateDate;

        /// <summary>
        /// The JNI constructor skips Init, so no typeface or clear button is set up.
        /// </summary>
        protected CustomEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomEditText(Context context) : base(context)
        {
            Init();
        }

        public CustomEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public CustomEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        protected void Init(IAttributeSet attrs = null)
        {
            // Without a current activity nothing is configured, and the control behaves as a plain
            // EditText with no clear button.
            ActivityBase activity = ApplicationContext.Activity;

            if (activity == null)
            {
                return;
            }
            
            Typeface = DefaultTypeTextFactory.GetDefaultTypeface(activity);
            
            string clearButtonColor = "gray";
            bool voiceSupport = false;

            if (attrs != null)
            {
                for (int i = 0; i < attrs.AttributeCount; i++)
                {
                    string attrName = attrs.GetAttributeName(i);
                    string attrValue = attrs.GetAttributeValue(i);
                    
                    switch (attrName)
                    {
                    case "clearButtonColor":
                        clearButtonColor = attrValue;
                        break;
                        
                    case "voiceSupport":
                        // Only the presence of this attribute counts; its value is never read.
                        voiceSupport = true;
                        break;
                    }
                }
            }

            SetupClearButton(clearButtonColor, voiceSupport);
            
            if (clearButton != null)
            {
                SetupEvents();
            }
        }

        /// <summary>
        /// Any color other than gray or white leaves clearButton null, and Init then skips
        /// SetupEvents. voiceSupport selects an alternate drawable for each color.
        /// </summary>
        private void SetupClearButton(string clearButtonColor, bool voiceSupport)
        {
            int imageResId = 0;
            
            switch (clearButtonColor)
            {
            case "gray":
                imageResId = voiceSupport ? Resource.Drawable.Shape_ic_clear_dark_gray_with_space : Resource.Drawable.ic_clear_dark_gray;
                break;
                    
            case "white":
                imageResId = voiceSupport ? Resource.Drawable.Shape_ic_clear_white_keyboard : Resource.Drawable.Shape_ic_clear_white;
                break;

            default:
                return;
            }

            clearButton = ResourceHelper.GetDrawable(imageResId);
            // Bounds must be set here because SetCompoundDrawables draws with the drawable's
            // current bounds.
            clearButton.SetBounds(0, 0, clearButton.IntrinsicWidth, clearButton.IntrinsicHeight);
        }
        
        private void SetupEvents()
        {
            TextChanged += (sender, e) =>
            {
                if (HasFocus)
                {
                    UpdateClearButton();
                }
            };

            Touch += (sender, e) =>
            {
                // A down press counts as a clear only when the tag says the button is showing and
                // the touch falls within the icon's width of the right padding edge. For example,
                // Width 500, PaddingRight 20 and an icon 40 wide need X above 440.
                if (Convert.ToBoolean(GetTag(Resource.Id.TagWithClearButton)) && e.Event.Action == MotionEventActions.Down && e.Event.GetX() > (Width - PaddingRight - clearButton.IntrinsicWidth))
                {
                    lastUpdateDate = DateTime.UtcNow;
                    Text = "";
                    
                    UpdateClearButton();

                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            };

            FocusChange += async (sender, e) =>
            {
                // Waits 100 ms, then ignores the event if a clear or button change happened within
                // the last 200 ms, so that earlier update stands.
                await Task.Delay(100);

                if (DateTime.UtcNow.Subtract(lastUpdateDate).TotalMilliseconds < 200)
                {
                    return;
                }
                
                ApplicationContext.Activity.RunOnUi(() =>
                {
                    UpdateClearButton(e.HasFocus);
                });
            };
        }

        private void UpdateClearButton(bool hasFocus = true)
        {
            if (DisableClearButton)
            {
                return;
            }

            // The button needs both focus and text: losing focus hides it even while text remains.
            bool shouldHaveClearButton = hasFocus && Text.Length > 0;

            SetTag(Resource.Id.TagWithClearButton, shouldHaveClearButton);

            Drawable[] compoundDrawables = GetCompoundDrawables();
            Drawable compoundDrawable = shouldHaveClearButton ? clearButton : null;

            // The drawables are replaced, and the timestamp renewed, only when the right drawable
            // actually changes.
            if (compoundDrawables[2] != compoundDrawable)
            {
                lastUpdateDate = DateTime.UtcNow;
                SetCompoundDrawables(compoundDrawables[0], compoundDrawables[1], compoundDrawable, compoundDrawables[3]);
            }
        }
        
        public bool DisableClearButton { get; set; }
        
        #endregion
    }
}
