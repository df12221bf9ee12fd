// Stand-in for Android.Widget.AdapterView, AbsListView, ListView, ExpandableListView and Spinner (Mono.Android).
// They hold their adapter; LayoutRows (called by the host when the screen is read) asks it for each row's view when
// the list needs laying out, as Android does: a new adapter, its NotifyDataSetChanged, a group expanded or collapsed,
// or a different number of rows. Reading the screen again keeps the rows (an adapter's loading is not run again).
// Positions are Android's: a ListView's header views come first, then the adapter's rows, then its footer views.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2
    }

    public abstract partial class AdapterView : ViewGroup
    {
        private readonly List<View> rows = new List<View>();

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal abstract IAdapter RawAdapter { get; }

        public int Count => HeaderCount + AdapterRowCount + FooterCount;

        internal virtual int AdapterRowCount => RawAdapter?.Count ?? 0;

        // The row views the adapter made in the last LayoutRows, by adapter position.
        public IReadOnlyList<View> RowViews => rows;

        internal virtual int HeaderCount => 0;
        internal virtual int FooterCount => 0;

        internal virtual View HeaderOrFooterAt(int position)
        {
            return null;
        }

        /// <summary>
        /// Always 0 in this stub; Android's value follows the scroll.
        /// </summary>
        public virtual int FirstVisiblePosition => 0;

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            IAdapter adapter = RawAdapter;
            int index = position - HeaderCount;
            // Past the last row this gives null (and GetItemIdAtPosition gives -1), where Android
            // hands the position to the adapter anyway.
            return adapter == null || index < 0 || index >= adapter.Count ? null : adapter.GetItem(index);
        }

        public long GetItemIdAtPosition(int position)
        {
            IAdapter adapter = RawAdapter;
            int index = position - HeaderCount;
            return adapter == null || index < 0 || index >= adapter.Count ? -1 : adapter.GetItemId(index);
        }

        public int GetPositionForView(View view)
        {
            while (view != null)
            {
                for (int position = 0; position < Count; position++)
                {
                    if (FlatViewAt(position) == view)
                    {
                        return position;
                    }
                }
                view = view.Parent as View;
            }
            return -1;
        }

        private View FlatViewAt(int position)
        {
            int index = position - HeaderCount;
            if (index >= 0 && index < rows.Count)
            {
                return rows[index];
            }
            return HeaderOrFooterAt(position);
        }

        private bool rowsLaidOut;
        private int laidOutCount = -1;

        // Whether the rows of the last LayoutRows still stand (nothing asked for a new layout since).
        internal bool RowsCurrent => rowsLaidOut && laidOutCount == Count;

        internal void RowsDone()
        {
            rowsLaidOut = true;
            laidOutCount = Count;
        }

        // The adapter's data changed, or the rows to show did: the next LayoutRows asks the adapter again.
        internal void InvalidateRows()
        {
            rowsLaidOut = false;
        }

        // Asks the adapter for every row's view and makes them this list's children.
        public override void LayoutRows()
        {
            if (RowsCurrent)
            {
                LayoutChildRows();
                return;
            }
            ClearRows();
            IAdapter adapter = RawAdapter;
            if (adapter != null)
            {
                BuildRows(adapter, rows);
            }
            AttachRows();
            RowsDone();
            LayoutChildRows();
        }

        internal virtual void BuildRows(IAdapter adapter, List<View> target)
        {
            for (int i = 0; i < adapter.Count; i++)
            {
                // Every row is made, with null as convertView each time, so nothing is recycled;
                // Android makes only the rows on screen and passes old row views back for reuse.
                target.Add(adapter.GetView(i, null, this));
            }
        }

        internal virtual void AttachRows()
        {
            foreach (View row in rows)
            {
                if (row != null && row.Parent == null)
                {
                    AddView(row);
                }
            }
        }

        internal void SetRows(List<View> built)
        {
            rows.Clear();
            rows.AddRange(built);
        }

        internal void ClearRows()
        {
            rowsLaidOut = false;
            foreach (View row in rows)
            {
                if (row != null && row.Parent == this)
                {
                    RemoveView(row);
                }
            }
            rows.Clear();
        }

        internal virtual View RowAt(int position)
        {
            if (position < 0 || position >= Count)
            {
                return null;
            }
            int index = position - HeaderCount;
            if (index >= 0 && index < AdapterRowCount && index >= rows.Count)
            {
                LayoutRows();
            }
            return FlatViewAt(position);
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        // Clicks the row at the position, as a tap on it would.
        public virtual bool PerformItemClick(int position)
        {
            return PerformItemClick(RowAt(position), position, GetItemIdAtPosition(position));
        }

        // Long-presses the row at the position, as a long tap on it would.
        public virtual bool PerformItemLongClick(int position)
        {
            if (ItemLongClick == null)
            {
                return false;
            }
            ItemLongClickEventArgs args = new ItemLongClickEventArgs(true, this, RowAt(position), position, GetItemIdAtPosition(position));
            ItemLongClick(this, args);
            return args.Handled;
        }

        internal void RaiseItemSelected(int position)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, RowAt(position), position, GetItemIdAtPosition(position)));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract T Adapter { get; set; }

        internal override IAdapter RawAdapter => Adapter;
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        private IListAdapter adapter;
        private readonly List<IOnScrollListener> scrollListeners = new List<IOnScrollListener>();

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override IListAdapter Adapter
        {
            get => adapter;
            set
            {
                observer ??= new RowsObserver(this);
                // Only a BaseAdapter is watched here, so another IListAdapter's data changes never
                // reach the list; Android registers its observer with any adapter.
                if (adapter is BaseAdapter old)
                {
                    old.UnregisterDataSetObserver(observer);
                }
                adapter = value;
                if (adapter is BaseAdapter now)
                {
                    now.RegisterDataSetObserver(observer);
                }
                ClearRows();
            }
        }

        private Android.Database.DataSetObserver observer;

        // The list's observer of its adapter: a change lays the rows out again.
        private sealed class RowsObserver : Android.Database.DataSetObserver
        {
            private readonly AbsListView list;

            public RowsObserver(AbsListView list)
            {
                this.list = list;
            }

            public override void OnChanged()
            {
                list.InvalidateRows();
            }
        }

        public virtual ChoiceMode ChoiceMode { get; set; }

        private readonly HashSet<int> checkedPositions = new HashSet<int>();

        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public bool IsItemChecked(int position)
        {
            return checkedPositions.Contains(position);
        }

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None)
            {
                return;
            }
            if (value && ChoiceMode == ChoiceMode.Single)
            {
                checkedPositions.Clear();
            }
            if (value)
            {
                checkedPositions.Add(position);
            }
            else
            {
                checkedPositions.Remove(position);
            }
        }

        public void ClearChoices()
        {
            checkedPositions.Clear();
        }

        // A single-choice or multiple-choice list checks the row it clicks.
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single)
            {
                SetItemChecked(position, true);
            }
            else if (ChoiceMode == ChoiceMode.Multiple)
            {
                SetItemChecked(position, !IsItemChecked(position));
            }
            return base.PerformItemClick(view, position, id);
        }

        // Scrolls so that the position is the first row shown, as a fling would.
        public void ScrollToRow(int position)
        {
            int count = Count;
            foreach (IOnScrollListener listener in scrollListeners.ToArray())
            {
                listener.OnScrollStateChanged(this, ScrollState.TouchScroll);
            }
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.TouchScroll));
            foreach (IOnScrollListener listener in scrollListeners.ToArray())
            {
                listener.OnScroll(this, position, count - position, count);
            }
            Scroll?.Invoke(this, new ScrollEventArgs(this, position, count - position, count));
            foreach (IOnScrollListener listener in scrollListeners.ToArray())
            {
                listener.OnScrollStateChanged(this, ScrollState.Idle);
            }
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }

        /// <summary>
        /// Does nothing and raises no scroll event; Android scrolls the list by the distance.
        /// </summary>
        public void SmoothScrollBy(int distance, int duration)
        {
        }

        public virtual IParcelable OnSaveInstanceState()
        {
            // Only the checked positions are kept, in a Bundle; Android's saved state also holds
            // the scroll position and selection.
            Bundle state = new Bundle();
            state.PutIntArray("checked", new List<int>(checkedPositions).ToArray());
            return state;
        }

        public virtual void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle && bundle.GetIntArray("checked") is int[] positions)
            {
                checkedPositions.Clear();
                checkedPositions.UnionWith(positions);
            }
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }

        public void SetOnScrollListener(IOnScrollListener listener)
        {
            scrollListeners.Clear();
            if (listener != null)
            {
                scrollListeners.Add(listener);
            }
        }

        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public new partial class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }
    }

    public partial class ListView : AbsListView
    {
        private readonly List<View> headers = new List<View>();
        private readonly List<View> footers = new List<View>();

        public ListView(Context context) : base(context)
        {
        }

        public int DividerHeight { get; set; }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int HeaderViewsCount => headers.Count;

        internal override int HeaderCount => headers.Count;
        internal override int FooterCount => footers.Count;

        internal override View HeaderOrFooterAt(int position)
        {
            if (position >= 0 && position < headers.Count)
            {
                return headers[position];
            }
            int footer = position - headers.Count - AdapterRowCount;
            return footer >= 0 && footer < footers.Count ? footers[footer] : null;
        }

        public void AddHeaderView(View v)
        {
            headers.Add(v);
            // A header becomes a child at once, before any layout, unlike a footer; Android's list
            // adds it only when laid out.
            AddView(v, headers.Count - 1);
        }

        // A footer becomes a child when the list is laid out, after the rows (before that, Android's list has no children).
        public void AddFooterView(View v)
        {
            footers.Add(v);
        }

        // The row SetSelection brought to the top (null until the list is scrolled), which the screen shows.
        public int? ScrolledTo { get; private set; }

        public override int FirstVisiblePosition => ScrolledTo ?? 0;

        public void SetSelection(int position)
        {
            ScrolledTo = position;
        }

        /// <summary>
        /// Does nothing: ScrolledTo and FirstVisiblePosition stay as they were, while Android
        /// scrolls the position to y pixels from the top.
        /// </summary>
        public void SetSelectionFromTop(int position, int y)
        {
        }

        internal override void AttachRows()
        {
            int index = headers.Count;
            foreach (View row in RowViews)
            {
                if (row != null && row.Parent == null)
                {
                    AddView(row, index++);
                }
            }
            foreach (View footer in footers)
            {
                if (footer.Parent == null)
                {
                    AddView(footer);
                }
            }
        }
    }

    public partial class ExpandableListView : ListView
    {
        private IExpandableListAdapter expandableAdapter;
        private readonly HashSet<int> expanded = new HashSet<int>();
        private readonly List<long> flat = new List<long>();

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ExpandableListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<GroupClickEventArgs> GroupClick;
        public event EventHandler<ChildClickEventArgs> ChildClick;

        public IExpandableListAdapter ExpandableListAdapter => expandableAdapter;

        internal override int AdapterRowCount
        {
            get
            {
                if (expandableAdapter == null)
                {
                    return base.AdapterRowCount;
                }
                int count = 0;
                for (int group = 0; group < expandableAdapter.GroupCount; group++)
                {
                    count += 1 + (expanded.Contains(group) ? expandableAdapter.GetChildrenCount(group) : 0);
                }
                return count;
            }
        }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            // Only a BaseExpandableListAdapter's changes are followed here; Android watches any
            // expandable adapter.
            if (expandableAdapter is BaseExpandableListAdapter old)
            {
                old.DataSetChanged -= InvalidateRows;
            }
            if (adapter is BaseExpandableListAdapter now)
            {
                now.DataSetChanged += InvalidateRows;
            }
            expandableAdapter = adapter;
            expanded.Clear();
            ClearRows();
        }

        public bool ExpandGroup(int groupPos)
        {
            if (!expanded.Add(groupPos))
            {
                return false;
            }
            InvalidateRows();
            expandableAdapter?.OnGroupExpanded(groupPos);
            return true;
        }

        public bool CollapseGroup(int groupPos)
        {
            if (!expanded.Remove(groupPos))
            {
                return false;
            }
            InvalidateRows();
            expandableAdapter?.OnGroupCollapsed(groupPos);
            return true;
        }

        /// <summary>
        /// Does nothing; Android selects the group and scrolls to it.
        /// </summary>
        public void SetSelectedGroup(int groupPosition)
        {
        }

        public long GetExpandableListPosition(int flatListPosition)
        {
            int index = flatListPosition - HeaderViewsCount;
            if (index >= flat.Count || !RowsCurrent)
            {
                LayoutRows();
            }
            return index >= 0 && index < flat.Count ? flat[index] : PackedPositionValueNull;
        }

        public const long PackedPositionValueNull = 4294967295L;

        public static long GetPackedPositionForGroup(int groupPosition)
        {
            return ((long)groupPosition & 0x7FFFFFFF) << 32;
        }

        public static long GetPackedPositionForChild(int groupPosition, int childPosition)
        {
            return long.MinValue | (((long)groupPosition & 0x7FFFFFFF) << 32) | ((long)childPosition & 0xFFFFFFFF);
        }

        public static int GetPackedPositionGroup(long packedPosition)
        {
            return packedPosition == PackedPositionValueNull ? -1 : (int)((packedPosition & 0x7FFFFFFF00000000L) >> 32);
        }

        public static int GetPackedPositionChild(long packedPosition)
        {
            if (packedPosition == PackedPositionValueNull || (packedPosition & long.MinValue) == 0)
            {
                return -1;
            }
            return (int)(packedPosition & 0xFFFFFFFF);
        }

        public bool IsGroupExpanded(int groupPosition)
        {
            return expanded.Contains(groupPosition);
        }

        public override void LayoutRows()
        {
            if (expandableAdapter == null)
            {
                base.LayoutRows();
                return;
            }
            if (RowsCurrent)
            {
                LayoutChildRows();
                return;
            }
            ClearRows();
            flat.Clear();
            List<View> built = new List<View>();
            for (int group = 0; group < expandableAdapter.GroupCount; group++)
            {
                bool isExpanded = expanded.Contains(group);
                // Group and child views are made afresh with no convertView, for every group and
                // for each child of an expanded group, with no recycling as on Android.
                built.Add(expandableAdapter.GetGroupView(group, isExpanded, null, this));
                flat.Add(GetPackedPositionForGroup(group));
                if (isExpanded)
                {
                    int children = expandableAdapter.GetChildrenCount(group);
                    for (int child = 0; child < children; child++)
                    {
                        built.Add(expandableAdapter.GetChildView(group, child, child == children - 1, null, this));
                        flat.Add(GetPackedPositionForChild(group, child));
                    }
                }
            }
            SetRows(built);
            AttachRows();
            RowsDone();
            LayoutChildRows();
        }

        // As Android's ExpandableListView.performItemClick: a group or child row is handled as a click on it.
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (expandableAdapter == null || GetExpandableListPosition(position) == PackedPositionValueNull)
            {
                return base.PerformItemClick(view, position, id);
            }
            return PerformItemClick(position);
        }

        // Clicks the flat-list row at the position: a group header expands or collapses unless
        // GroupClick handles it, a child raises ChildClick.
        public override bool PerformItemClick(int position)
        {
            if (expandableAdapter == null)
            {
                return base.PerformItemClick(position);
            }
            long packed = GetExpandableListPosition(position);
            if (packed == PackedPositionValueNull)
            {
                return base.PerformItemClick(HeaderOrFooterAt(position), position, -1);
            }
            View view = RowViews[position - HeaderViewsCount];
            int group = GetPackedPositionGroup(packed);
            int child = GetPackedPositionChild(packed);
            if (child == -1)
            {
                GroupClickEventArgs args = new GroupClickEventArgs(false, this, view, group, expandableAdapter.GetGroupId(group));
                GroupClick?.Invoke(this, args);
                if (!args.Handled)
                {
                    if (IsGroupExpanded(group))
                    {
                        CollapseGroup(group);
                    }
                    else
                    {
                        ExpandGroup(group);
                    }
                }
                return true;
            }
            ChildClickEventArgs childArgs = new ChildClickEventArgs(false, this, view, group, child, expandableAdapter.GetChildId(group, child));
            ChildClick?.Invoke(this, childArgs);
            return childArgs.Handled;
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Handled = handled;
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public long Id { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled;
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }
    }

    // As on Android, the selection is reported to ItemSelected when the spinner is laid out
    // (LayoutRows, called by the host) or, once laid out, when it changes.
    public partial class Spinner : AdapterView<ISpinnerAdapter>
    {
        private ISpinnerAdapter adapter;
        private int selectedPosition = -1;
        private int reportedPosition = -1;
        private bool laidOut;

        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                ClearRows();
                laidOut = false;
                reportedPosition = -1;
                selectedPosition = value != null && value.Count > 0 ? 0 : -1;
            }
        }

        public int SelectedItemPosition => selectedPosition;
        public Java.Lang.Object SelectedItem => GetItemAtPosition(selectedPosition);

        public void SetSelection(int position)
        {
            SetSelection(position, false);
        }

        public void SetSelection(int position, bool animate)
        {
            if (adapter == null || position < 0 || position >= adapter.Count)
            {
                return;
            }
            selectedPosition = position;
            if (laidOut)
            {
                LayoutRows();
            }
        }

        // A spinner shows the selected item only.
        public override void LayoutRows()
        {
            ClearRows();
            List<View> built = new List<View>();
            if (adapter != null && selectedPosition >= 0 && selectedPosition < adapter.Count)
            {
                built.Add(adapter.GetView(selectedPosition, null, this));
            }
            SetRows(built);
            AttachRows();
            LayoutChildRows();
            laidOut = true;
            ReportSelection();
        }

        private void ReportSelection()
        {
            if (selectedPosition == reportedPosition)
            {
                return;
            }
            reportedPosition = selectedPosition;
            RaiseItemSelected(selectedPosition);
        }

        internal override View RowAt(int position)
        {
            if (position != selectedPosition || position < 0)
            {
                return null;
            }
            if (RowViews.Count == 0)
            {
                LayoutRows();
            }
            return RowViews.Count > 0 ? RowViews[0] : null;
        }

        // Choosing an item from the drop-down selects it.
        public override bool PerformItemClick(int position)
        {
            if (!laidOut)
            {
                LayoutRows();
            }
            SetSelection(position);
            return true;
        }
    }
}
