/*
 * Edits a list of market areas: typed text goes to a location-suggestion search, and each result
 * becomes a MarketAreaModel held in a pending list. Add runs the search on a background task under
 * a new cancellation source. One match is added directly; several let the user pick one, and the
 * chosen area goes to Add(EditText, MarketAreaModel), which records it and updates the adapter on
 * the UI thread. Removals reported by the adapter are held in a second pending list. Nothing is
 * sent until Save runs, which sends every pending addition, then every pending deletion, then
 * publishes a MarketAreaChanged refresh and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

using System.Threading.Tasks;
using System.Threading;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SearchAdvancedMarketAreasFragmentBundle : FragmentBundle
    {
        public List<MarketAreaModel> MarketAreas { get; set; }
    }

    public class SearchAdvancedMarketAreasFragment : DataFragmentBase<SearchAdvancedMarketAreasFragmentBundle>
    {
        /// <summary>
        /// These are areas chosen through search but not yet sent; Save passes each one to
        /// SaveMarketAreaAsync.
        /// </summary>
        List<MarketAreaModel> marketAreasToAdd = new List<MarketAreaModel>();
        /// <summary>
        /// These are areas removed through the adapter's DeletedMarketArea callback. Each entry
        /// must carry a MarketAreaId, because Save reads its Value.
        /// </summary>
        List<MarketAreaModel> marketAreasToDelete = new List<MarketAreaModel>();

        ListView list;
        SearchMarketAreaListAdapter adapter;

        /// <summary>
        /// A load is requested when either no bundle or no market area list was supplied.
        /// </summary>
        protected override bool RefreshRequired => data == null || data.MarketAreas == null;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            layoutResourceId = Resource.Layout.SearchAdvancedMarketAreasFragment;
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            list = layoutView.FindViewById<ListView>(Resource.Id.list);

            SetupEvents();
        }

        void SetupEvents()
        {
            var searchText = layoutView.FindViewById<EditText>(Resource.Id.searchText);

            searchText.KeyPress += (sender, e) =>
            {
                e.Handled = false;

                // Only the key-down of Enter starts a search and is consumed. Checking Down keeps
                // the search from running twice, once on key-down and once on key-up. Every other
                // key stays unhandled, so the EditText still receives normal typing.
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    Add();
                    e.Handled = true;
                }
            };

            var addButton = layoutView.FindViewById<Button>(Resource.Id.addButton);

            addButton.Click += (sender, e) =>
            {
                Add();
            };

            var cancelButton = layoutView.FindViewById<Button>(Resource.Id.cancelButton);
            var saveButton = layoutView.FindViewById<Button>(Resource.Id.saveButton);

            cancelButton.Click += (sender, e) =>
            {
                NavigationHelper.Back();
            };

            saveButton.Click += (sender, e) =>
            {
                Save();
            };
        }

        protected override void Display()
        {
            // When no list is loaded, no adapter is built here; Add(EditText, MarketAreaModel)
            // creates one the first time an area is added.
            if (data.MarketAreas != null)
            {
                adapter = new SearchMarketAreaListAdapter(Resource.Layout.SearchMarketAreaListAdapterRow, data.MarketAreas);
                adapter.DeletedMarketArea = (MarketAreaModel marketArea) =>
                {
                    marketAreasToDelete.Add(marketArea);
                };

                list.Adapter = adapter;
                list.SetHeightBasedOnChildren();
            }
        }
        
        void Add()
        {
            var searchText = layoutView.FindViewById<EditText>(Resource.Id.searchText);

            searchText.ClearFocus();
            Activity.HideKeyboard();

            // Each search gets a fresh cancellation source, and the same cts is handed to
            // WaitForTask. Save later reuses whichever source the most recent search created.
            cts = new CancellationTokenSource();

            var task = Task.Run
            (
                async () =>
                {
                    // The search is biased toward the device's current location. When
                    // GetCurrentLocation returns null, it falls back to the user centroid from the
                    // sign-in data.
                    var loc = GpsHelper.GetCurrentLocation(false) ?? AuthContext.SigninData.UserCentroid;
                    var matches = await DataSdk.Places.GetLocationSuggestionsAsync(AuthContext.PropertyMode, searchText.Text, loc.Latitude, loc.Longitude, LocationSearchType.MarketAreas, cts.Token);
                    
                    if (matches != null && matches.Any())
                    {
                        // Exactly one suggestion is added without asking. Two or more open
                        // SearchMatchesHelper so the user can pick one, and none shows an error
                        // toast.
                        if(matches.Count == 1)
                        {
                            var mi = matches.First();
                            // PlaceId.Value requires the suggestion to carry a place id.
                            var ma = new MarketAreaModel
                            {
                                PropertyMode = AuthContext.PropertyMode,
                                PlaceId = mi.PlaceId.Value,
                                MarketName = mi.Description
                            };

                            Add(searchText, ma);
                        }
                        else
                        {
                            // SearchMatchesHelper.Show takes the suggestions wrapped in a
                            // PropertyAddressStandardizationResultModel; its callback receives the
                            // match the user picked.
                            var psr = new PropertyAddressStandardizationResultModel { Matches = matches };

                            SearchMatchesHelper.Show(layoutView, searchText.Text, psr, null, (match) =>
                            {
                                var ma = new MarketAreaModel
                                {
                                    PropertyMode = AuthContext.PropertyMode,
                                    PlaceId = match.PlaceId.Value,
                                    MarketName = match.Description
                                };

                                Add(searchText, ma);
                            });
                        }
                    }
                    else
                    {
                        "No market areas found".ToastError();
                    }
                }, cts.Token
            );

            // The background search is waited on with a progress message and an error message, and
            // cts is shared so the wait and the request use one cancellation source.
            ApplicationContext.Activity.WaitForTask(task.LogExceptions(), "Searching market areas...", "Error searching market areas", null, cts);
        }

        /// <summary>
        /// Records the area as pending, then clears the search box and appends a row on the UI
        /// thread, because the caller runs on the search task. For example, if MarketAreas was
        /// null, Display built no adapter, so the first added area creates one over a new empty
        /// list and is then added to it.
        /// </summary>
        void Add(EditText searchText, MarketAreaModel marketArea)
        {
            marketAreasToAdd.Add(marketArea);

            RunOnUi(() =>
            {
                searchText.Text = "";

                if (adapter == null)
                {
                    adapter = new SearchMarketAreaListAdapter(Resource.Layout.SearchMarketAreaListAdapterRow, data.MarketAreas ?? new List<MarketAreaModel>());
                    list.Adapter = adapter;
                }

                adapter.Add(marketArea);

                // The list height is recomputed after every change to its rows, here and in
                // Display.
                list.SetHeightBasedOnChildren();
            });
        }

        void Save()
        {
            // Additions are awaited one at a time, then deletions, all with the cts from the most
            // recent search. If any call throws, the loop stops and neither the refresh message
            // nor the navigation happens; the task's failure reaches WaitForTask.
            var task = Task.Run(async () =>
            {
                foreach(var ma in marketAreasToAdd)
                {
                    await DataSdk.MarketAreas.SaveMarketAreaAsync(ma, cts.Token);
                }

                foreach(var ma in marketAreasToDelete)
                {
                    await DataSdk.MarketAreas.DeleteMarketAreaAsync(ma.MarketAreaId.Value, cts.Token);
                }

                MessageHub.PublishAsync(new FragmentRefreshMessage(this, CommonEnums.RefreshType.MarketAreaChanged));

                NavigationHelper.Back();
            }, cts.Token);
            
            ApplicationContext.Activity.WaitForTask(task.LogExceptions(), "Saving market areas...", "Error saving market areas", null, cts);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.EditStandardActionBarView);
            SetTitle("Edit Market Area");
        }
    }
}
