/*
 * Searches properties by area and owner name. Initialize fills the two fields from the bundle,
 * builds a SearchBuilder on the area field with Search as its callback, and opens the keyboard.
 * Search runs only when both fields are filled: it saves the entered text to the bundle, then runs
 * PropertySearchHelper.SearchAsync in the background while the activity shows a wait message. Its
 * own cancellation token source is given to that wait. Pressing Enter in the owner-name field also
 * starts a search, and voice results are passed to the search builder.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    // ========================================================================
    // Bundle
    // ========================================================================
    public class SearchAdvancedOwnerNameFragmentBundle : FragmentBundle
    {
        /// <summary>
        /// Last entered values, put back into the fields on Initialize so they persist across
        /// reloads.
        /// </summary>
        public string Area { get; set; }
        public string OwnerName { get; set; }
    }

    // ========================================================================
    // Fragment
    // ========================================================================
    public class SearchAdvancedOwnerNameFragment : DataFragmentBase<SearchAdvancedOwnerNameFragmentBundle>
    {
        private EditText area;
        private EditText ownerName;
        private SearchBuilder searchBuilder;


        // ========================================================================
        // Creation
        // ========================================================================
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Creates an empty bundle only when none was set, before the base OnCreate runs.
            if (data == null)
            {
                data = new SearchAdvancedOwnerNameFragmentBundle();
            }

            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.FragmentAdvancedSearchByOwnerName;
            analyticsView = "Advanced Search Owner Name";
        }


        // ========================================================================
        // Load Layout
        // ========================================================================
        protected override void Initialize(Android.OS.Bundle savedInstanceState)
        {
            area = layoutView.FindViewById<EditText>(Resource.Id.advancedSearchAddressSearchEditText);
            // Null values in the bundle are shown as empty text.
            area.Text = data.Area ?? "";

            ownerName = layoutView.FindViewById<EditText>(Resource.Id.advancedSearchOwnerNameEditText);
            ownerName.Text = data.OwnerName ?? "";

            // The search builder drives the area field; its clear button, keyboard icon, footer
            // and layout are given by id. Search is its callback, so its queries take the same
            // path as pressing Enter.
            searchBuilder = new SearchBuilder(layoutView, Resource.Id.advancedSearchAddressSearchEditText, 
                Resource.Id.addressSearchClearButton, Resource.Id.addressSearchKeyboardImageView, 
                Resource.Id.footer_view_id, Resource.Id.advancedSearchAddressSearchLayout, 1111, 
                "Speak address to search", LocationSearchType.Property, Search);

            searchBuilder.Initialize();

            SetupEvents();
            area.ShowKeyboard(Activity);
        }


        private void SetupEvents()
        {
            ownerName.KeyPress += (sender, e) =>
            {
                // Other keys pass through; only the Enter key-down is consumed, and it starts a
                // search with the area text.
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    Search(area.Text);
                    e.Handled = true;
                }
            };

            ownerName.Touch += (sender, e) =>
            {
                // Hides the footer when the owner field is touched, without consuming the touch,
                // so the field still receives it.
                layoutView.FindViewById<RelativeLayout>(Resource.Id.footer_view_id).Visibility = ViewStates.Gone;
                e.Handled = false;
            };

            layoutView
                .FindViewById<Button>(Resource.Id.advancedSearchCancelButton)
                .Click += (sender, e) =>
                {
                    // Cancel navigates back without searching.
                    NavigationHelper.Back(false, false);
                };
        }

        private bool IsValid()
        {
            // The owner-name check runs only when the area check passes.
            return area.ValidateRequired("Enter an area to search") && ownerName.ValidateRequired("Enter Owner name");
        }

        /// <summary>
        /// The query comes from the caller: the area text on Enter, or whatever the search builder
        /// passes. The owner name is always read from its field.
        /// </summary>
        private void Search(string searchQuery)
        {
            if (IsValid())
            {
                // Stored before searching, so the fields are filled again if the screen is shown
                // again.
                data.Area = area.Text;
                data.OwnerName = ownerName.Text;

                // Clearing focus moves input away from both fields before the search starts.
                area.ClearFocus();
                ownerName.ClearFocus();
                

                var args = new PropertySearchQueryArgs
                {
                    LayoutView = layoutView,
                    SearchQuery = searchQuery,
                    Suggestion = searchBuilder.NearbySuggestion,
                    OwnerOrCommercialTenantNames = ownerName.Text
                };

                // The same new token source is passed both to Task.Run and to WaitForTask.
                var cts = new CancellationTokenSource();
                ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(
                    Task.Run(async () => await PropertySearchHelper.SearchAsync(args), cts.Token)),
                    "Searching...", "Error retrieving search results", null, cts);
            }
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Voice command results go to the search builder before the base handling.
            searchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);
        }


        // ========================================================================
        // Action Bar Setup
        // ========================================================================
        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.ActionBarSearchOptions);
            SetTitle("Owner Name Search");
        }
    }
}
