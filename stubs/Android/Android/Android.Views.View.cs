// Stand-in for Android.Views.View and ViewGroup (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public partial class View : Java.Lang.Object
    {
        private bool focused;
        private IOnClickListener clickListener;
        private IOnTouchListener touchListener;
        private ViewTreeObserver viewTreeObserver;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The attribute set and style arguments go unused, so ids, padding, visibility or
        /// backgrounds given in layout XML are not applied, unlike Android, whose View constructor
        /// reads them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }
        public Android.Content.Res.Resources Resources => Context?.Resources;
        public virtual int Id { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Clickable { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public virtual bool Pressed { get; set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual StatusBarVisibility SystemUiVisibility { get; set; }

        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual float Alpha { get; set; } = 1f;
        public virtual float Rotation { get; set; }
        public virtual float RotationY { get; set; }
        /// <summary>
        /// Always null here, even for an attached view; Android gives the window's token once the
        /// view is attached.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;

        public virtual float TranslationX { get; set; }
        public virtual float ScaleX { get; set; } = 1f;
        public virtual float ScaleY { get; set; } = 1f;

        // No layout pass runs: sizes stay as measured or laid out by the code (zero otherwise).
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public float X => Left + TranslationX;
        /// <summary>
        /// The top edge only; Android's Y also adds the Y translation.
        /// </summary>
        public float Y => Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MinimumHeight { get; private set; }
        public int MinimumWidth { get; private set; }
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(Measured(widthMeasureSpec, MinimumWidth), Measured(heightMeasureSpec, MinimumHeight));
        }

        // Nothing is drawn, so a view left free to choose (Unspecified) takes its minimum size, at least one pixel.
        private static int Measured(int measureSpec, int minimum)
        {
            // Android's default keeps a zero minimum as zero rather than raising it to one.
            return MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? Math.Max(1, minimum) : MeasureSpec.GetSize(measureSpec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width;
            int oldHeight = Height;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (oldWidth != Width || oldHeight != Height)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>
        /// Draws nothing, unlike Android, which paints the background, content and children.
        /// </summary>
        public virtual void Draw(Android.Graphics.Canvas canvas)
        {
        }

        // Nothing is drawn: the cache is a blank bitmap of the view's size (none while it has no size).
        public bool DrawingCacheEnabled { get; set; }
        public Android.Graphics.Bitmap DrawingCache { get; private set; }

        public void BuildDrawingCache()
        {
            DrawingCache = Width > 0 && Height > 0 ? Android.Graphics.Bitmap.CreateBitmap(Width, Height, Android.Graphics.Bitmap.Config.Argb8888) : null;
        }

        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        public void SetMinimumWidth(int minWidth)
        {
            MinimumWidth = minWidth;
        }

        public void GetLocationOnScreen(int[] outLocation)
        {
            GetLocationInWindow(outLocation);
        }

        /// <summary>
        /// Sums Left and Top up the parent chain only. Android also subtracts parent scroll offsets
        /// and applies transforms, and for the screen position it adds the window's position.
        /// </summary>
        public void GetLocationInWindow(int[] outLocation)
        {
            int x = 0;
            int y = 0;
            for (View view = this; view != null; view = view.Parent as View)
            {
                x += view.Left;
                y += view.Top;
            }
            outLocation[0] = x;
            outLocation[1] = y;
        }

        public void GetHitRect(Android.Graphics.Rect outRect)
        {
            outRect.Set(Left, Top, Right, Bottom);
        }

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public virtual void ScrollTo(int x, int y)
        {
            if (x == ScrollX && y == ScrollY)
            {
                return;
            }
            int oldX = ScrollX;
            int oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, x, y, oldX, oldY));
            viewTreeObserver?.DispatchOnScrollChanged();
        }

        // Background: a colour, a drawable or a drawable resource id (the last one set).
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public int BackgroundResourceId { get; private set; }
        public Android.Graphics.Color? BackgroundColor { get; private set; }

        /// <summary>
        /// Background becomes null here, where Android sets it to a ColorDrawable; the colour is
        /// kept only in BackgroundColor.
        /// </summary>
        public virtual void SetBackgroundColor(Android.Graphics.Color color)
        {
            BackgroundColor = color;
            BackgroundResourceId = 0;
            Background = null;
        }

        /// <summary>
        /// Background stays null rather than holding the loaded drawable as in Android; only the id
        /// is kept.
        /// </summary>
        public virtual void SetBackgroundResource(int resid)
        {
            BackgroundResourceId = resid;
            BackgroundColor = null;
            Background = null;
        }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable background)
        {
            Background = background;
            BackgroundResourceId = 0;
            BackgroundColor = null;
        }

        private Dictionary<int, Java.Lang.Object> keyedTags;

        public Java.Lang.Object GetTag(int key)
        {
            return keyedTags != null && keyedTags.TryGetValue(key, out Java.Lang.Object tag) ? tag : null;
        }

        /// <summary>
        /// Any key is accepted, unlike Android, which throws IllegalArgumentException for a key
        /// that is not an application resource id.
        /// </summary>
        public void SetTag(int key, Java.Lang.Object tag)
        {
            (keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
        }

        public ViewPropertyAnimator Animate()
        {
            return new ViewPropertyAnimator(this);
        }

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        public ViewTreeObserver ViewTreeObserver => viewTreeObserver ??= new ViewTreeObserver();

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;

        public void SetOnClickListener(IOnClickListener l)
        {
            clickListener = l;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        public bool HasOnClickListeners => clickListener != null || Click != null;

        public virtual bool PerformClick()
        {
            bool handled = false;
            if (clickListener != null)
            {
                clickListener.OnClick(this);
                handled = true;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        public virtual bool PerformLongClick()
        {
            bool handled = false;
            if (LongClick != null)
            {
                LongClickEventArgs args = new LongClickEventArgs(true);
                LongClick(this, args);
                handled = handled || args.Handled;
            }
            return handled;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Touch != null)
            {
                TouchEventArgs args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Always false, so a clickable view never performs a click from touch input; Android's
            // default handles presses and calls PerformClick on release.
            return false;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            // Keys reach only KeyPress handlers; Android would otherwise hand them to the view's
            // key callbacks.
            if (KeyPress != null)
            {
                KeyEventArgs args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                return args.Handled;
            }
            return false;
        }

        public bool IsFocused => focused;
        public virtual bool HasFocus => focused;

        public bool RequestFocus()
        {
            // Focus is always granted and true returned; Android returns false for a view that is
            // not focusable, visible and enabled.
            if (!focused)
            {
                View root = RootView;
                View current = root.FindFocus();
                if (current != null && current != this)
                {
                    current.SetFocused(false);
                }
                SetFocused(true);
            }
            return true;
        }

        public bool RequestFocus(FocusSearchDirection direction)
        {
            return RequestFocus();
        }

        public virtual void ClearFocus()
        {
            if (focused)
            {
                SetFocused(false);
            }
        }

        public virtual View FindFocus()
        {
            return focused ? this : null;
        }

        private void SetFocused(bool value)
        {
            focused = value;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, value));
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewTraversal(id) as T;
        }

        public View FindViewById(int id)
        {
            return FindViewTraversal(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return id != 0 && id == Id ? this : null;
        }

        public bool Post(Action action)
        {
            return PostDelayed(action, 0);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Android.OS.UiQueue.PostDelayed(action, delayMillis, this);
            return true;
        }

        /// <summary>
        /// Invalidate and RequestLayout below schedule nothing, unlike Android, which queues a
        /// redraw or a measure-and-layout pass.
        /// </summary>
        public void Invalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public virtual void StartAnimation(Animations.Animation animation)
        {
            animation?.RunToEnd();
        }

        public virtual void ClearAnimation()
        {
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus)
            {
                Handled = handled;
                HasFocus = hasFocus;
            }

            public bool Handled { get; set; }
            public bool HasFocus { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v;
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public View V { get; }
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                return (size & 0x3FFFFFFF) | (int)mode;
            }

            public static int GetSize(int measureSpec)
            {
                return measureSpec & 0x3FFFFFFF;
            }

            public static MeasureSpecMode GetMode(int measureSpec)
            {
                return (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            }
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130
    }

    public partial class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int ChildCount => children.Count;

        public virtual View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public virtual int IndexOfChild(View child)
        {
            return children.IndexOf(child);
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1, child?.LayoutParameters);
        }

        public virtual void AddView(View child, int index)
        {
            AddView(child, index, child?.LayoutParameters);
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            AddView(child, -1, @params);
        }

        public virtual void AddView(View child, int width, int height)
        {
            AddView(child, -1, new LayoutParams(width, height));
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            if (child.Parent != null)
            {
                // Android throws IllegalStateException here, not InvalidOperationException.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params ?? child.LayoutParameters ?? GenerateDefaultLayoutParams();
            // An index past the end appends here; Android appends only for a negative index and
            // throws IndexOutOfBoundsException for one above the child count.
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
            child.Parent = this;
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            // The attributes are ignored, so the result is just the default params; Android reads
            // layout_width and layout_height from them.
            return GenerateDefaultLayoutParams();
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            RemoveView(GetChildAt(index));
        }

        public virtual void RemoveAllViews()
        {
            foreach (View child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        // Called by the host before it reads the screen: lists ask their adapters for their rows.
        public virtual void LayoutRows()
        {
            LayoutChildRows();
        }

        internal void LayoutChildRows()
        {
            foreach (View child in children.ToArray())
            {
                if (child is ViewGroup group)
                {
                    group.LayoutRows();
                }
            }
        }

        public void SetClipChildren(bool clipChildren)
        {
        }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override View FindFocus()
        {
            View found = base.FindFocus();
            if (found != null)
            {
                return found;
            }
            foreach (View child in children)
            {
                found = child.FindFocus();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public override bool HasFocus => FindFocus() != null;

        public override void ClearFocus()
        {
            base.ClearFocus();
            foreach (View child in children.ToArray())
            {
                child.ClearFocus();
            }
        }

        internal override View FindViewTraversal(int id)
        {
            View found = base.FindViewTraversal(id);
            if (found != null)
            {
                return found;
            }
            foreach (View child in children)
            {
                found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            /// <summary>
            /// A null source gives WrapContent by WrapContent here, where Android throws a
            /// NullPointerException.
            /// </summary>
            public LayoutParams(LayoutParams source) : this(source?.Width ?? WrapContent, source?.Height ?? WrapContent)
            {
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
