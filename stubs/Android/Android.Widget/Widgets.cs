// Stand-in for Android.Widget.ImageView, ImageButton, ProgressBar, SeekBar, NumberPicker and DatePicker (Mono.Android).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // What the image shows: a drawable resource id, a bitmap or a drawable (the last one set).
        public int ImageResourceId { get; private set; }
        public Bitmap ImageBitmap { get; private set; }
        public Drawable Drawable { get; private set; }

        /// <summary>
        /// Drawable stays null after a resource id or a bitmap is set, unlike Android, whose
        /// Drawable then returns the loaded drawable or the bitmap wrapped in a BitmapDrawable.
        /// </summary>
        public void SetImageResource(int resId)
        {
            ImageResourceId = resId;
            ImageBitmap = null;
            Drawable = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            ImageResourceId = 0;
            ImageBitmap = bm;
            Drawable = null;
        }

        public void SetImageDrawable(Drawable drawable)
        {
            ImageResourceId = 0;
            ImageBitmap = null;
            Drawable = drawable;
        }

        public void SetScaleType(ScaleType scaleType)
        {
            ScaleTypeValue = scaleType;
        }

        internal ScaleType ScaleTypeValue { get; private set; }
        public int MaxWidth { get; private set; }
        public int MaxHeight { get; private set; }

        public void SetMaxWidth(int maxWidth)
        {
            MaxWidth = maxWidth;
        }

        public void SetMaxHeight(int maxHeight)
        {
            MaxHeight = maxHeight;
        }

        public sealed partial class ScaleType : Java.Lang.Object
        {
            private readonly string name;

            private ScaleType(string name)
            {
                this.name = name;
            }

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

            public override string ToString() => name;
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public partial class ProgressBar : View
    {
        private int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Lowering Max leaves a larger Progress unchanged until the next set, whereas Android's
        /// setMax also lowers the progress to the new maximum.
        /// </summary>
        public virtual int Max { get; set; } = 100;
        public Drawable ProgressDrawable { get; set; }

        public virtual int Progress
        {
            get => progress;
            set => SetProgressInternal(value, false);
        }

        internal void SetProgressInternal(int value, bool fromUser)
        {
            value = Math.Max(0, Math.Min(Max, value));
            if (value == progress)
            {
                return;
            }
            progress = value;
            OnProgressChanged(value, fromUser);
        }

        internal virtual void OnProgressChanged(int value, bool fromUser)
        {
        }
    }

    public partial class SeekBar : ProgressBar
    {
        private IOnSeekBarChangeListener listener;

        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public Drawable Thumb { get; private set; }

        public void SetThumb(Drawable thumb)
        {
            Thumb = thumb;
        }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l)
        {
            listener = l;
        }

        // Drags the thumb to the value, as the user would.
        public void SlideTo(int value)
        {
            listener?.OnStartTrackingTouch(this);
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            SetProgressInternal(value, true);
            listener?.OnStopTrackingTouch(this);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        internal override void OnProgressChanged(int value, bool fromUser)
        {
            listener?.OnProgressChanged(this, value, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }

    public partial class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// Value, MinValue and MaxValue are stored as given with no check, unlike Android, which
        /// keeps the value within the range and adjusts it when the bounds change.
        /// </summary>
        public int Value { get; set; }

        public string[] DisplayedValues { get; private set; }

        public void SetDisplayedValues(string[] values)
        {
            DisplayedValues = values;
        }
    }

    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
