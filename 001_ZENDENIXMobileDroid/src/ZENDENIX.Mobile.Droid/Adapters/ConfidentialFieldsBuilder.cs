/*
 * Builds and fills the rows of the confidential listing section of an expandable property details
 * list, where child 0 is a heading and each later child n shows confidential item n − 1. Create
 * inflates a view for a row and stores the bundle's item list in a static field, and Update then
 * fills that view from the same field. The Click handler reads the field too, so Update and Click
 * rely on Create having run for the bundle now shown. The value of the resident phone row is made
 * tappable and places a call with that value.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class ConfidentialFieldsBuilder
    {
        /// <summary>
        /// Shared by all calls and replaced on every Create. Update and Click index it as
        /// childPosition − 1, so it must hold the list of the bundle being displayed.
        /// </summary>
        private static List<FeatureViewModel> confidentialListingData;

        public static View Create(PropertyDetailsAdapterBundle bundle, int childPosition)
        {
            confidentialListingData = bundle.Data.FullDetails.ConfidentialListingData;

            var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);

            // Position 0 is the heading, so item rows are offset by one: child 3 shows item index
            // 2.
            if (childPosition == 0)
            {
                return layoutInflater.Inflate(Resource.Layout.include_property_confidential_heading, null);
            }

            var feature = confidentialListingData[childPosition - 1];
            // Concatenated items use the legal description row layout. Update copes with that
            // layout having no separate value view by checking Text2 for null.
            return layoutInflater.Inflate(feature.IsConcatenated()
                ? Resource.Layout.include_legal_description_row
                : Resource.Layout.include_property_confidential_field, null);
        }

        public static void Update(PropertyDetailsAdapterBundle bundle, View view, int childPosition)
        {
            if (childPosition == 0)
            {
                view.FindViewById<TextView>(Resource.Id.textView14).Text = ApplicationContext.Activity.Resources.GetString
                    (Resource.String.partial_property_details_group_section_title_confidential_listing_information);
                view.FindViewById<View>(Resource.Id.divider2).Visibility = ViewStates.Gone;
                return;
            }

            // The holder is cached on the view under a tag, so the view lookups run once per
            // inflated view. It is wrapped because a view tag must be a Java object.
            var viewHolder = view.GetTag(Resource.Id.viewHolder).UnWrap<KeyValuePairViewHolder>();
            if (viewHolder == null)
            {
                viewHolder = new KeyValuePairViewHolder
                {
                    Text1 = view.FindViewById<TextView>(Resource.Id.label),
                    Text2 = view.FindViewById<TextView>(Resource.Id.value),
                    Divider = view.FindViewById<View>(Resource.Id.divider),
                    DividerDashed = view.FindViewById<CachedImageView>(Resource.Id.dividerDashed)
                };

                view.SetTag(Resource.Id.viewHolder, JavaObjectWrapper<KeyValuePairViewHolder>.Create(viewHolder));
            }

            if (viewHolder.Text2 != null)
            {
                // Rows are recycled, so the call handler is detached first. Otherwise a reused row
                // could keep it for a non-phone item, or collect it twice.
                viewHolder.Text2.Click -= Click;
            }
            
            var item = confidentialListingData[childPosition - 1];
            if (item.IsConcatenated())
            {
                // Name and description go into one view, and the value view, if present, is
                // cleared and hidden.
                viewHolder.Text1.SetKeyValue(item.Name + ":", item.Description, true);
                if (viewHolder.Text2 != null)
                {
                    viewHolder.Text2.Text = string.Empty;
                    viewHolder.Text2.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                viewHolder.Text1.Text = item.Name + ":";
                viewHolder.Text2.Text = item.Description;
                viewHolder.Text2.Visibility = ViewStates.Visible;
                // The phone value is enabled and not selectable, so a tap runs Click. Other values
                // are disabled but selectable, so they can be copied and not tapped.
                if (item.Name == "Resident Phone Number")
                {
                    viewHolder.Text2.Click += Click;
                    viewHolder.Text2.Enabled = true;
                    viewHolder.Text2.SetTextIsSelectable(false);
                }
                else
                {
                    viewHolder.Text2.Enabled = false;
                    viewHolder.Text2.SetTextIsSelectable(true);
                }
            }
            
            viewHolder.DividerDashed.Visibility = ViewStates.Visible;
            // The solid divider appears only under the last item: with 4 items, child 4 maps to
            // index 3 and gets it.
            viewHolder.Divider.Visibility = childPosition == confidentialListingData.Count ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Finds the tapped view's flat position in the enclosing ExpandableListView and unpacks
        /// the child index from it. It then applies the same −1 offset to pick the item whose
        /// description is dialed, and does nothing if the sender is not a view or has no such list
        /// above it.
        /// </summary>
        private static void Click(object sender, EventArgs e)
        {
            var view = sender as View;
            if (view != null)
            {
                var listViewParent = view.GetParentInTree<ExpandableListView>() as ExpandableListView;
                if (listViewParent != null)
                {
                    int position = listViewParent.GetPositionForView(view);
                    int childPosition = ExpandableListView.GetPackedPositionChild(
                        listViewParent.GetExpandableListPosition(position));

                    var item = confidentialListingData[childPosition - 1];

                    CallHelper.Call(item.Description);
                }
            }
        }
    }
}
