// Stand-in for Android.Widget.IAdapter, IListAdapter, ISpinnerAdapter, BaseAdapter, ArrayAdapter and the expandable list adapters (Mono.Android).
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual bool AreAllItemsEnabled()
        {
            return true;
        }

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        // Lists showing this adapter lay their rows out again (see AdapterView.LayoutRows).
        internal event Action DataSetChanged;

        // A list registers its observer here (an adapter that wraps another may hand it on to the wrapped one).
        public virtual void RegisterDataSetObserver(Android.Database.DataSetObserver observer)
        {
            DataSetChanged += observer.OnChanged;
        }

        public virtual void UnregisterDataSetObserver(Android.Database.DataSetObserver observer)
        {
            DataSetChanged -= observer.OnChanged;
        }

        public virtual void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke();
        }
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return JavaHolder.Wrap(this[position]);
        }
    }

    // Shows each item's text (ToString) in a TextView made from the row layout.
    public partial class ArrayAdapter : BaseAdapter
    {
        private readonly IList items;
        private readonly int resource;
        private readonly int textViewResourceId;
        private int dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>())
        {
        }

        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            Context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            dropDownResource = resource;
            items = objects ?? new List<object>();
        }

        /// <summary>
        /// In this stub, an adapter made from a JNI handle starts with an empty item list.
        /// </summary>
        protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            items = new List<object>();
        }

        public Context Context { get; }

        public override int Count => items.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            return JavaHolder.Wrap(items[position]);
        }

        internal object ItemAt(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public bool NotifyOnChange { get; private set; } = true;

        /// <summary>
        /// In this stub the flag is only stored: nothing here reads it, and NotifyDataSetChanged
        /// does not set it back to true as Android's ArrayAdapter does.
        /// </summary>
        public void SetNotifyOnChange(bool notifyOnChange)
        {
            NotifyOnChange = notifyOnChange;
        }

        public void SetDropDownViewResource(int resource)
        {
            dropDownResource = resource;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return CreateViewFromResource(position, convertView, parent, resource);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return CreateViewFromResource(position, convertView, parent, dropDownResource);
        }

        private View CreateViewFromResource(int position, View convertView, ViewGroup parent, int layout)
        {
            Context context = Context ?? parent?.Context;
            View view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
            // Android throws IllegalStateException when the row is not a TextView or the given id
            // is not found; this stub instead searches the row for its first TextView and, if it
            // finds none, returns the view with no text set.
            TextView text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            if (text == null && view is ViewGroup group)
            {
                text = FirstTextView(group);
            }
            if (text != null)
            {
                object item = ItemAt(position);
                // A null item becomes empty text here, whereas Android calls toString on the item
                // and fails with a NullPointerException.
                text.Text = item is Java.Lang.ICharSequence sequence ? sequence.ToString() : item?.ToString() ?? string.Empty;
            }
            return view;
        }

        private static TextView FirstTextView(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                View child = group.GetChildAt(i);
                if (child is TextView text)
                {
                    return text;
                }
                if (child is ViewGroup inner && FirstTextView(inner) is TextView found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource, 0, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, (IList)AsList(objects))
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (IList)AsList(objects))
        {
        }

        protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private static IList AsList(IList<T> objects)
        {
            return objects as IList ?? new List<T>(objects ?? new List<T>());
        }

        public new T GetItem(int position)
        {
            return (T)ItemAt(position);
        }
    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
        void OnGroupExpanded(int groupPosition);
        void OnGroupCollapsed(int groupPosition);
    }

    public abstract partial class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        protected BaseExpandableListAdapter()
        {
        }

        protected BaseExpandableListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public virtual int ChildTypeCount => 1;

        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void OnGroupExpanded(int groupPosition)
        {
        }

        public virtual void OnGroupCollapsed(int groupPosition)
        {
        }

        internal event Action DataSetChanged;

        public virtual void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke();
        }
    }

    // Wraps a .NET item as the Java object an adapter hands out.
    internal sealed class JavaHolder : Java.Lang.Object
    {
        private readonly object value;

        private JavaHolder(object value)
        {
            this.value = value;
        }

        public static Java.Lang.Object Wrap(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case Java.Lang.Object javaObject:
                    return javaObject;
                case string text:
                    return new Java.Lang.String(text);
                default:
                    return new JavaHolder(value);
            }
        }

        public override object ToNetObject() => value;
        public override string ToString() => value.ToString();
    }
}
