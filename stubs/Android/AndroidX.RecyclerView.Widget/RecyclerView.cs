// Stand-in for AndroidX.RecyclerView.Widget.RecyclerView, its Adapter, ViewHolder and LayoutManager, and LinearLayoutManager (Xamarin.AndroidX.RecyclerView).
// LayoutRows (called by the host when the screen is read) makes and binds a holder for every item.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal Adapter CurrentAdapter { get; private set; }
        internal LayoutManager CurrentLayoutManager { get; private set; }

        // The holders made by the last LayoutRows, by position.
        public IReadOnlyList<ViewHolder> RowHolders => holders;

        public void SetAdapter(Adapter adapter)
        {
            ClearRows();
            if (CurrentAdapter != null)
            {
                CurrentAdapter.DataSetChanged -= InvalidateRows;
            }
            CurrentAdapter = adapter;
            if (adapter != null)
            {
                adapter.DataSetChanged += InvalidateRows;
            }
        }

        // As Android: the holders are made and bound again when the adapter or its data changed, not each time the
        // screen is read.
        private bool rowsLaidOut;
        private int laidOutCount = -1;

        private void InvalidateRows()
        {
            rowsLaidOut = false;
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            CurrentLayoutManager = layout;
        }

        /// <summary>
        /// Unlike AndroidX, which creates and binds holders only for the rows the layout manager
        /// shows and then recycles them, this binds a new holder for every item and never asks the
        /// layout manager.
        /// </summary>
        public override void LayoutRows()
        {
            if (rowsLaidOut && laidOutCount == (CurrentAdapter?.ItemCount ?? 0))
            {
                LayoutChildRows();
                return;
            }
            ClearRows();
            rowsLaidOut = true;
            laidOutCount = CurrentAdapter?.ItemCount ?? 0;
            Adapter adapter = CurrentAdapter;
            if (adapter != null)
            {
                for (int position = 0; position < adapter.ItemCount; position++)
                {
                    ViewHolder holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
                    holder.Position = position;
                    adapter.OnBindViewHolder(holder, position);
                    holders.Add(holder);
                    if (holder.ItemView.Parent == null)
                    {
                        AddView(holder.ItemView);
                    }
                }
            }
            LayoutChildRows();
        }

        private void ClearRows()
        {
            rowsLaidOut = false;
            foreach (ViewHolder holder in holders)
            {
                if (holder.ItemView.Parent == this)
                {
                    RemoveView(holder.ItemView);
                }
                holder.Position = -1;
            }
            holders.Clear();
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            internal event Action DataSetChanged;

            public void NotifyDataSetChanged()
            {
                DataSetChanged?.Invoke();
            }
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public View ItemView { get; }
            internal int Position { get; set; } = -1;
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
        }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        /// <summary>
        /// The orientation is only stored here, and rows are laid out the same way whatever value
        /// it holds.
        /// </summary>
        public int Orientation { get; set; } = Vertical;
    }
}
