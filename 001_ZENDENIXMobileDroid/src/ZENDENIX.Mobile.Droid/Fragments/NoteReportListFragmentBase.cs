/*
 * Wires the clicks on the note and report list screen for one property. Tapping the address goes
 * back to a property details screen already on the navigation stack, or else opens a new one for
 * the bundle's property. On tablets, a tap on the parent layout moves both lists to their first
 * item. Also on tablets, a saved button shows the property's saved state and toggles it, redrawing
 * the icon on the UI thread once the toggle result arrives.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// The NoteReportListFragment Base
    /// </summary>
    public class NoteReportListFragmentBase : DataFragmentBase<NoteReportListFragmentBundle>
    {
        protected override void Initialize(Android.OS.Bundle savedInstanceState)
        {

            var isTablet = ScreenHelper.IsTablet;
            
            if(isTablet)
            {
                var noteListView = layoutView.FindViewById<ListView>(Resource.Id.noteListxxx);
                var reportListView = layoutView.FindViewById<ListView>(Resource.Id.report_list_report_list);
                
                layoutView
                .FindViewById<LinearLayout>(Resource.Id.noteReportListParent)
                .Click += (sender, e) =>
                {
                    // The null-conditional calls keep the tap working when either list is not in
                    // the layout.
                    noteListView?.SetSelection(0);
                    reportListView?.SetSelection(0);
                };
            }
            
            layoutView
                .FindViewById<View>(Resource.Id.noteReportListAddressView)
                .Click += (sender, e) =>
                {
                    var fragmentName = typeof(PropertyDetailsFragment).FullName;
                    // Going back to an existing details screen avoids opening a second copy on the
                    // stack.
                    if (NavigationHelper.Contains(fragmentName))
                    {
                        NavigationHelper.Back(fragmentName, false);
                        return;
                    }

                    var context = NavigationContext.Default();
                    // The new details screen receives the property in a fresh bundle stored under
                    // EXTRA_DATA.
                    context.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle { Property = data.Property });
                    NavigationHelper.Redirect<PropertyDetailsFragment>(context);
                };

            if(isTablet)
            {
                var savedButton = layoutView.FindViewById<CachedImageView>(Resource.Id.noteReportListAddressSavedButton);
                savedButton.SetImageResource(data.Property.IsSaved
                    ? Resource.Drawable.favorite_active
                    : Resource.Drawable.favorite_icon);

                savedButton.Click += (sender, e) =>
                {
                    SavedHelper.ToggleProperty(data.Property, result =>
                    {
                        // The result's saved flag is copied into the property before the icon is
                        // redrawn, so later taps and redraws see the new state.
                        data.Property.IsSaved = result.IsSaved;
                        RunOnUi(() =>
                        {
                            savedButton.SetImageResource(data.Property.IsSaved
                                ? Resource.Drawable.favorite_active
                                : Resource.Drawable.favorite_icon);
                        });
                    }, source: "Property Details");
                };
            }
            
        }
    }

    /// <summary>
    /// Data for the note and report list screen: the property, its notes and reports, and a source
    /// string.
    /// </summary>
    public class NoteReportListFragmentBundle : FragmentBundle
    {
        public PropertySearchResultView Property { get; set; }
        public List<PropertyNoteView> Notes { get; set; }
        public List<ReportViewModel> Reports { get; set; }
        public string Source { get; set; }
    }
}
