/*
 * Binds SearchCriteriaSettingsOption items to rows of a property status and type settings list.
 * Each row caches its looked-up child views in a holder stored on the row's tag. Header options
 * show only their label, while other options show a switch that reflects the current value of
 * their setting.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyStatusAndTypeListAdapter : BaseListAdapter<SearchCriteriaSettingsOption>
    {
        public PropertyStatusAndTypeListAdapter(int rowResourceId, List<SearchCriteriaSettingsOption> results) : base(rowResourceId, results)
        {
            disableNoResultsMessage = true;
        }

        protected override void UpdateView(View view, SearchCriteriaSettingsOption option, int position, ViewGroup parent)
        {
            // A recycled row already carries its holder. The first bind of a new row finds none,
            // so it creates the holder and stores it.
            var tag = view.GetTag(Resource.Id.model_data).UnWrap<PropertyStatusAndTypeViewHolder>();

            if (tag == null)
            {
                tag = new PropertyStatusAndTypeViewHolder
                {
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.divider),
                    Container = view.FindViewById<ViewGroup>(Resource.Id.container),
                    Icon = view.FindViewById<CachedImageView>(Resource.Id.item_icon),
                    Label = view.FindViewById<TextView>(Resource.Id.item_label),
                    Switch = view.FindViewById<CustomToggleSwitch>(Resource.Id.switch_view)
                };
                view.SetTag(Resource.Id.model_data, tag.Wrap());
            }
            
            ((View)(tag.Divider.Parent as ViewGroup)).SetTag(Resource.Id.holder, option.Wrap());

            ((View)tag.Container).SetPadding(option.IsIndented ? ScreenHelper.DefaultPadding : 0, 0, 0, 0);

            if (tag.Icon != null)
            {	
                // The option Id is read as a PropertyStatusIcon to pick the map icon. Rows whose
                // layout has no icon view skip this step.
                var icon = (PropertyStatusIcon)option.Id;
                tag.Icon.SetImageResource(icon.ToMapIconResource());
            }

            tag.Label.Text = option.LabelText;

            // Header rows hide the switch and leave it unchecked. Other rows call GetSetting on
            // every bind, so the switch shows the current setting.
            tag.Switch.Visibility = !option.IsHeader ? ViewStates.Visible : ViewStates.Gone;
            tag.Switch.Checked = !option.IsHeader ? option.GetSetting.Invoke() : false;
        }
    }

    public class PropertyStatusAndTypeViewHolder
    {
        public CachedImageView Divider { get; set; }
        public ViewGroup Container { get; set; }
        public CachedImageView Icon { get; set; }
        public TextView Label { get; set; }
        public CustomToggleSwitch Switch { get; set; }
    }
}
