/*
 * Base Android list adapter that binds a list of items to rows and, when the list is empty, shows
 * one placeholder row with a message and an optional formatted tip. GetView either inflates that
 * placeholder or picks a row view. To pick one, it asks ReuseView whether the recycled view can be
 * kept, calls CreateView if not, and then always calls UpdateView, which subclasses override to
 * fill the row. Count and GetView read the results field rather than the list held by the base
 * ArrayAdapter, so UpdateResults can swap lists.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public abstract class BaseListAdapter<T> : ArrayAdapter<T>
    {
        protected LayoutInflater layoutInflater;
        protected int rowResourceId;
        protected List<T> results;
        protected bool disableNoResultsMessage;
        protected string noResultsMessage = "No results found";
        protected SpannableStringBuilder noResultsTip;

        public BaseListAdapter(int rowResourceId, List<T> results) : base(ApplicationContext.Activity, rowResourceId, results)
        {
            layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            this.rowResourceId = rowResourceId;
            this.results = results;
        }

        /// <summary>
        /// Constructor used when the runtime re-creates the managed wrapper for an existing Java
        /// object; only the inflater is set, so rowResourceId stays 0 and results stays null, which
        /// GetCount treats as zero items.
        /// </summary>
        protected BaseListAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The placeholder serves the single row that Count reports for an empty list, and any
            // position past the end of results. Example: with no results and the message enabled,
            // Count is 1 and position 0 lands here.
            if ((GetCount() == 0 && !disableNoResultsMessage) || position > results.Count - 1)
            {
                View noResultsView = layoutInflater.Inflate(Resource.Layout.empty_results_row, null);
                noResultsView.FindViewById<TextView>(Resource.Id.Title).Text = noResultsMessage;

                if (noResultsTip != null)
                {
                    noResultsView.FindViewById<View>(Resource.Id.icon).Visibility = ViewStates.Visible;
                    noResultsView.FindViewById<TextView>(Resource.Id.Details).TextFormatted = noResultsTip;
                    noResultsView.FindViewById<TextView>(Resource.Id.Details).Visibility = ViewStates.Visible;
                }

                return noResultsView;
            }
            else
            {
                var result = results[position];
                var view = !ReuseView(convertView, result, position) ? CreateView(result, position, parent) : convertView;
                UpdateView(view, result, position, parent);
                return view;
            }
        }

        protected virtual bool ReuseView(View convertView, T result, int position)
        {
            // A recycled view is kept only if it has no Title TextView, so a recycled placeholder
            // row, which has one, is never rebound as a data row.
            return convertView != null && convertView.FindViewById<TextView>(Resource.Id.Title) == null;
        }

        protected virtual View CreateView(T result, int position, ViewGroup parent)
        {
            return layoutInflater.Inflate(rowResourceId, null);
        }

        protected virtual void UpdateView(View view, T result, int position, ViewGroup parent)
        {
        }

        public virtual void UpdateResults(List<T> results)
        {
            this.results = results;
            // Only this adapter's reference is replaced; Count and GetView read this field, so
            // they see the new list once the list view asks again.
            NotifyDataSetChanged();
        }

        public virtual int GetCount()
        {
            if (results == null)
                return 0;

            return results.Count;
        }

        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        /// <summary>
        /// When GetCount is zero, the placeholder is the only row and it is disabled; otherwise
        /// every row is enabled. AreAllItemsEnabled returning false makes the list view ask here
        /// per row.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return GetCount() != 0;
        }

        public override int Count
        {
            get
            {
                // Reports at least one row while the message is enabled so the placeholder can be
                // drawn; with disableNoResultsMessage set, an empty list shows no rows.
                return Math.Max(GetCount(), disableNoResultsMessage ? 0 : 1);
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public List<T> Results
        {
            get
            {
                return results;
            }
        }
    }
}
