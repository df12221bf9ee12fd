/*
 * Base for expandable lists whose groups are described by GroupHeader values built on demand by
 * the overridable CreateGroups. The group list is cached lazily and dropped on each
 * NotifyDataSetChanged, so the next read of Groups, GroupCount or a child count rebuilds it from
 * current data. Group rows are inflated from a header layout whose arrow, title, subtitle and
 * colour follow GroupHeaderArgs. Child rows go through reuse, create and update steps that
 * subclasses supply. Ids are plain positions, and GetChild and GetGroup return null, so callers
 * read data through Groups.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    //http://developer.android.com/reference/android/widget/ExpandableListAdapter.html
    public abstract class BaseListExpandableAdapter<TGroupType> : BaseExpandableListAdapter
    {
        /// <summary>
        /// Holds the lazily built group list; it is reset to force a rebuild and set to null by
        /// OnDestroy.
        /// </summary>
        ResettableLazy<List<GroupHeader<TGroupType>>> groupFactory;

        protected BaseListExpandableAdapter()
        {
            Init();
        }

        protected BaseListExpandableAdapter(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // Also initialised on the runtime's re-creation path, since Groups dereferences
            // groupFactory and would fail if it were left null.
            Init();
        }

        private void Init()
        {
            // No locking is used, so the factory runs on whichever thread first reads Groups after
            // a reset.
            groupFactory = new ResettableLazy<List<GroupHeader<TGroupType>>>(() =>
            {
                return CreateGroups();
            }, System.Threading.LazyThreadSafetyMode.None);
        }

        protected virtual List<GroupHeader<TGroupType>> CreateGroups()
        {
            return new List<GroupHeader<TGroupType>>();
        }

        public virtual List<GroupHeader<TGroupType>> Groups
        {
            get
            {
                return groupFactory.Value;
            }
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // A new header view is inflated on every call; convertView is not reused for groups.
            return InflateGroupView(new GroupHeaderArgs()
            {
                Title = GetGroupAt(groupPosition).Title,
                IsExpanded = isExpanded,
            });
        }

        protected View InflateGroupView(GroupHeaderArgs args)
        {
            LayoutInflater inflator = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);

            // A null LayoutResourceId falls back to the standard expandable header row layout.
            View view = inflator.Inflate(args.LayoutResourceId ?? Resource.Layout.expandable_list_header_row, null);

            var statusImage = view.FindViewById<CachedImageView>(Resource.Id.Status);
            var titleText = view.FindViewById<TextView>(Resource.Id.Title);
            var subtitleText = view.FindViewById<TextView>(Resource.Id.Subtitle);

            statusImage.SetImageResource(args.IsExpanded ? Resource.Drawable.arrowdown : Resource.Drawable.arrowright);

            titleText.Text = args.Title;
            // With an empty subtitle, the subtitle view keeps whatever visibility the layout gives
            // it.
            if (!string.IsNullOrEmpty(args.Subtitle))
            {
                subtitleText.Text = args.Subtitle;
                subtitleText.Visibility = ViewStates.Visible;
            }

            // The blue variant applies only to an expanded header that asks for it, and it
            // replaces the plain down arrow chosen above.
            if (args.IsExpanded && args.ExpandedHeaderIsBlue)
            {
                statusImage.SetImageResource(Resource.Drawable.arrowdown_blue);
                titleText.SetTextColor(Resource.Color.ExtraDarkBlue);
            }

            return view;
        }

        protected GroupHeader<TGroupType> GetGroupAt(int groupPosition)
        {
            return Groups[groupPosition];
        }

        protected TGroupType GetGroupTypeAt(int groupPosition)
        {
            return Groups[groupPosition].Type;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // A recycled view is kept unless it is null or ReuseChildView rejects it; the default
            // accepts any view, so subclasses with several child layouts must override it.
            View view = (convertView == null || !ReuseChildView(convertView, groupPosition, childPosition)) ? CreateChildView(groupPosition, childPosition) : convertView;
            UpdateChildView(view, groupPosition, childPosition);
            return view;
        }

        protected virtual bool ReuseChildView(View convertView, int groupPosition, int childPosition)
        {
            return true;
        }

        protected virtual View CreateChildView(int groupPosition, int childPosition)
        {
            return null;
        }

        protected virtual void UpdateChildView(View view, int groupPosition, int childPosition)
        {
        }

        public override void NotifyDataSetChanged()
        {
            // Dropping the cached groups first makes the list view's following count queries
            // rebuild them through CreateGroups.
            groupFactory.Reset();
            base.NotifyDataSetChanged();
        }

        public override int GroupCount
        {
            get
            {
                return Groups.Count;
            }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Out-of-range group positions report no children instead of throwing.
            if (groupPosition < 0 || groupPosition >= this.GroupCount)
                return 0;

            return GetGroupAt(groupPosition).ChildCount;
        }

        public override int ChildTypeCount
        {
            get
            {
                // Reports one child view type for each group.
                return Groups.Count;
            }
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        public override Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public virtual void OnDestroy()
        {
            // After this, Groups and NotifyDataSetChanged dereference null, so the adapter must
            // not be used again.
            groupFactory = null;
        }

        protected LayoutInflater LayoutInflater
        {
            get
            {
                // Looked up from the current activity on every access instead of being cached.
                return (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
            }
        }
    }
}
