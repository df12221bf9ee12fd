using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    // simple lib to validate the strength of a password and provide feedback in real-time in its 
    // own UI component.  Expecting it to be placed in the .axml with all set to wrap_content.
    // .Text should at least follow at the end of the line and .Height will depend upon how wide the row is
    public partial class PasswordStrength : LinearLayout
    {
        // Default validation rules
        private bool rule1IsValid = false; // Have 8 characters
        /// <summary>
        /// All four flags start false, so IsValid is false until a password satisfies every rule.
        /// </summary>
        private bool rule2IsValid = false; // Have at least 1 Upper Case letter
        private bool rule3IsValid = false; // Have at least 1 Lower Case letter
        private bool rule4IsValid = false; // Have at least 1 Numeric

        private ImageView icon1;
        private ImageView icon2;
        private ImageView icon3;
        private ImageView icon4;

        private TextView text1;
        private TextView text2;
        private TextView text3;
        private TextView text4;

        /// <summary>
        /// Used by the runtime to wrap an existing Java object. Init is not called, so the icon and
        /// text fields stay null.
        /// </summary>
        protected PasswordStrength(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // Needed constructors
        public PasswordStrength(Context context) : base(context)
        {
            this.Init();
        }
        public PasswordStrength(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Init(attrs);
        }
        public PasswordStrength(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Init(attrs);
        }

        // Sets up the control using an inflateable activity_password_strength UI
        void Init(IAttributeSet attrs = null)
        {
            // Without a current activity nothing is inflated, and every view field stays null.
            ActivityBase activity = ApplicationContext.Activity;
            if (activity == null)
                return;

            var linf = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
            // Inflated into this layout, so the FindViewById calls below search its children.
            View inflatedView = linf.Inflate(Resource.Layout.activity_password_strength, this, true);

            // Init views from the LayoutInflator
            this.icon1 = FindViewById<ImageView>(Resource.Id.icon1);
            this.icon2 = FindViewById<ImageView>(Resource.Id.icon2);
            this.icon3 = FindViewById<ImageView>(Resource.Id.icon3);
            this.icon4 = FindViewById<ImageView>(Resource.Id.icon4);
            this.text1 = FindViewById<TextView>(Resource.Id.text1);
            this.text2 = FindViewById<TextView>(Resource.Id.text2);
            this.text3 = FindViewById<TextView>(Resource.Id.text3);
            this.text4 = FindViewById<TextView>(Resource.Id.text4);

            // Runs last, so the empty password is applied only after all eight views are bound.
            this.Password = "";
        }

        public bool IsValid => rule1IsValid && rule2IsValid && rule3IsValid && rule4IsValid;
    }
}
