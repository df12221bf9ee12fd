/*
 * Frame layout whose measured width can be capped by a maxWidth styled attribute or by setting
 * MaxWidth in code.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public class CustomFrameLayout : FrameLayout
    {
        public int MaxWidth { get; set; }

        protected CustomFrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public CustomFrameLayout(Context context) : base(context) { }

        public CustomFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { 
            Init(attrs);
        }

        public CustomFrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { 
            Init(attrs);
        }

        void Init(IAttributeSet attrs)
        {
            if (attrs != null) { 
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomFrameLayout);
                // When the attribute is absent this yields int.MaxValue, which is never smaller
                // than a real size, so no cap applies; the typed array is recycled right after
                // reading.
                MaxWidth = a.GetDimensionPixelSize(Resource.Styleable.CustomFrameLayout_maxWidth, int.MaxValue);
                a.Recycle();
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var size = MeasureSpec.GetSize(widthMeasureSpec);
            // Only a positive MaxWidth below the offered size narrows the spec, and the original
            // mode is kept: EXACTLY 1080 with MaxWidth 600 becomes EXACTLY 600. The context-only
            // constructor leaves MaxWidth at 0, which means no cap.
            if (MaxWidth > 0 && MaxWidth < size) { 
                var mode = MeasureSpec.GetMode(widthMeasureSpec);
                widthMeasureSpec = MeasureSpec.MakeMeasureSpec(MaxWidth, mode);
            }
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
