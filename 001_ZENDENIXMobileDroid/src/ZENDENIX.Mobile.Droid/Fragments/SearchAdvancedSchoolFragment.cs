/*
 * Runs an advanced school search screen with three tabs: nearby, by area and by school district.
 * Two SearchBuilder instances connect the area and district text fields to location suggestions
 * and voice input. Submitting goes through Search, and picking a suggestion goes through
 * SearchInArea. Both build SchoolSearchArgs from the school-type checkboxes and the name field and
 * pass them to SchoolSearchHelper. A district search supplies a callback that stores the request
 * and its results in the fragment's bundle and swaps the search form for a district list, and
 * choosing a district reruns a school search with that district's PlaceId. The bundle also holds
 * the visible tab and the list flag, so Initialize can restore both, and OnBackPressed closes the
 * list before leaving the screen.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid.Fragments
{
  public class SearchAdvancedSchoolFragment : DataFragmentBase<SearchAdvancedSchoolFragmentBundle>
  {
    private TabManager tabManager;

    private SearchBuilder geographySearchBuilder;
    private SearchBuilder schoolDistrictSearchBuilder;

    private ViewGroup searchContainer;
    private EditText geography;
    private EditText schoolDistrictGeography;
    private CustomCheckBox elementary;
    private CustomCheckBox middle;
    private CustomCheckBox high;
    private EditText schoolName;
    private ViewGroup schoolDistrictsContainer;

    public override void OnCreate(Bundle savedInstanceState)
    {
      // A new bundle is created only when none was supplied, so a passed-in bundle keeps its tab
      // and district-list state.
      if (data == null)
        data = new SearchAdvancedSchoolFragmentBundle();

      base.OnCreate(savedInstanceState);
      layoutResourceId = Resource.Layout.SearchAdvanced_SchoolsFragment;

      analyticsView = "Advanced Search Schools";
    }

    protected override void Initialize(Bundle savedInstanceState)
    {
      searchContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.searchContainer);
      geography = layoutView.FindViewById<EditText>(Resource.Id.geography);
      schoolDistrictGeography = layoutView.FindViewById<EditText>(Resource.Id.schoolDistrictGeography);
      elementary = layoutView.FindViewById<CustomCheckBox>(Resource.Id.elementary);
      middle = layoutView.FindViewById<CustomCheckBox>(Resource.Id.middle);
      high = layoutView.FindViewById<CustomCheckBox>(Resource.Id.high);
      schoolName = layoutView.FindViewById<EditText>(Resource.Id.schoolName);
      schoolDistrictsContainer = layoutView.FindViewById<ViewGroup>(Resource.Id.schoolDistricts);

      // The two builders share the suggestions layout and search button ids but differ in text
      // field, clear and loading views, numeric code (1111 vs 2222) and search type. Text
      // submission from either builder calls Search, which acts on whichever tab is visible. A
      // chosen suggestion searches schools for the area builder (true) and districts for the
      // district builder (false).
      geographySearchBuilder = new SearchBuilder(layoutView, Resource.Id.geography, Resource.Id.geographySearchClear, Resource.Id.geographySearchesLayout,
        Resource.Id.geographySearch, Resource.Id.geographySearchLoading, 1111, "Speak address to search",
        LocationSearchType.Geography, searchQuery => Search(), search => SearchInArea(search, true), false, true, true);
      schoolDistrictSearchBuilder = new SearchBuilder(layoutView, Resource.Id.schoolDistrictGeography, Resource.Id.schoolDistrictGeographySearchClear,
        Resource.Id.geographySearchesLayout, Resource.Id.geographySearch, Resource.Id.schoolDistrictGeographySearchLoading, 2222,
        "Speak address to search", LocationSearchType.SchoolDistrict, searchQuery => Search(), search => SearchInArea(search, false), false, true, true);

      geographySearchBuilder.Initialize();
      schoolDistrictSearchBuilder.Initialize();

      SetupTabs();
      SetupEvents();

      // DisplaySchoolDistrictList reads Districts and SearchRequest, which the DisplayDistricts
      // callback in GetArgs stores together with this flag.
      if (data.DistrictListIsVisible)
        DisplaySchoolDistrictList();
    }

    private void SetupTabs()
    {
      // On each tab change the tab is saved to the bundle and the school-name row is hidden on the
      // district tab, where Search clears the name anyway. The nearby tab takes focus off both
      // text fields, and the other two tabs open the keyboard on their own field.
      tabManager = new TabManager((index, tabType) =>
      {
        data.VisibleTab = tabType;

        var searchToHideContainer = schoolName.Parent as ViewGroup;
        searchToHideContainer.Visibility = tabManager.VisibleTab.Type != TabType.SchoolSearchSchoolDistrict ? ViewStates.Visible : ViewStates.Gone;

        switch (tabManager.VisibleTab.Type)
        {
          case TabType.SchoolSearchNearby:
            Blur();
            break;
          case TabType.SchoolSearchGeography:
            geography.ShowKeyboard(Activity);
            break;
          case TabType.SchoolSearchSchoolDistrict:
            schoolDistrictGeography.ShowKeyboard(Activity);
            break;
        }
      }, true);

      // Only the nearby tab is given explicit on and off drawables.
      tabManager.AddTab(new Tab()
      {
        Type = TabType.SchoolSearchNearby,
        ButtonView = layoutView.FindViewById<RelativeLayout>(Resource.Id.nearbyButton),
        ContainerView = layoutView.FindViewById<View>(Resource.Id.nearby),
        DownArrowView = layoutView.FindViewById<CachedImageView>(Resource.Id.nearbyDown),
        DrawableOn = ResourceHelper.GetDrawable(Resource.Drawable.searchadvanced_modetabpressed_shape),
        DrawableOff = ResourceHelper.GetDrawable(Resource.Drawable.searchadvanced_modetab_shape)
      });

      tabManager.AddTab(new Tab()
      {
        Type = TabType.SchoolSearchGeography,
        ButtonView = layoutView.FindViewById<Button>(Resource.Id.geographyButton),
        ContainerView = layoutView.FindViewById<View>(Resource.Id.geography_container),
        DownArrowView = layoutView.FindViewById<CachedImageView>(Resource.Id.geographyDown)
      });

      tabManager.AddTab(new Tab()
      {
        Type = TabType.SchoolSearchSchoolDistrict,
        ButtonView = layoutView.FindViewById<Button>(Resource.Id.schoolDistrictButton),
        ContainerView = layoutView.FindViewById<View>(Resource.Id.schoolDistrict_container),
        DownArrowView = layoutView.FindViewById<CachedImageView>(Resource.Id.schoolDistrictDown)
      });

      // Restores the saved tab; a fresh bundle carries the enum's default TabType value.
      tabManager.UpdateVisibleTab(data.VisibleTab);
    }

    private void SetupEvents()
    {
      // Every checkbox change reruns the school-type check and ignores its result, so clearing the
      // last box shows the warning at once.
      elementary.CheckedChange += (sender, e) => IsValidSchoolType();
      middle.CheckedChange += (sender, e) => IsValidSchoolType();
      high.CheckedChange += (sender, e) => IsValidSchoolType();

      schoolName.KeyPress += (sender, e) =>
      {
        e.Handled = false;
        // Only an Enter key-down starts a search and consumes the event; every other key falls
        // through to normal editing.
        if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
        {
          Search();
          e.Handled = true;
        }
      };

      schoolName.Touch += (sender, e) =>
      {
        // Touching the name field hides the shared suggestion list, and leaving Handled false lets
        // the field still take focus.
        layoutView.FindViewById<RelativeLayout>(Resource.Id.geographySearchesLayout).Visibility = ViewStates.Gone;
        e.Handled = false;
      };

      layoutView.FindViewById<Button>(Resource.Id.geographySearch).Click += (sender, e) => Search();
      layoutView.FindViewById<Button>(Resource.Id.backButton).Click += (sender, e) => NavigationHelper.Back(false, false);
    }

    public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);

      // Both builders use the same suggestions layout, but it is positioned only under the area
      // field.
      SearchMatchesHelper.PositionSearchMatchesUnder(layoutView.FindViewById<ViewGroup>(Resource.Id.geographySearchesLayout), geography);
    }

    /// <summary>
    /// Validates first, then removes focus and dispatches on the visible tab; the nearby search
    /// uses a fixed 5-mile radius.
    /// </summary>
    private void Search()
    {
      if (IsValid())
      {
        Blur();
        switch (tabManager.VisibleTab.Type)
        {
          case TabType.SchoolSearchNearby:
            SearchForSchoolsNearby(5);
            break;
          case TabType.SchoolSearchGeography:
            SearchInArea(geography.Text, true);
            break;
          case TabType.SchoolSearchSchoolDistrict:
            // A district search always sends an empty school name.
            schoolName.Text = string.Empty;
            SearchInArea(schoolDistrictGeography.Text, false);
            break;
        }
      }
    }

    /// <summary>
    /// The area and district tabs need non-empty text, which is checked before the school types, so
    /// a missing area shows only its own message. Every tab needs at least one school type.
    /// </summary>
    private bool IsValid()
    {
      switch (tabManager.VisibleTab.Type)
      {
        case TabType.SchoolSearchGeography:
          if (!geography.ValidateRequired("Please enter an area to search"))
            return false;
          break;
        case TabType.SchoolSearchSchoolDistrict:
          if (!schoolDistrictGeography.ValidateRequired("Please enter an area to search"))
            return false;
          break;
      }

      return IsValidSchoolType();
    }

    private bool IsValidSchoolType()
    {
      if (!elementary.Checked && !middle.Checked && !high.Checked)
      {
        Activity.NotificationDialogBuilder().Warning("Select school type to search", ToastLength.Short);
        return false;
      }

      return true;
    }

    private void SearchForSchoolsNearby(int radiusInMiles)
    {
      // Nearby searches use school args, so no DisplayDistricts callback is attached.
      var args = GetArgs(true);
      args.RadiusInMiles = radiusInMiles;

      SchoolSearchHelper.SearchNearby(args);
    }

    private void SearchInArea(string searchQuery, bool isSchoolSearch)
    {
      var args = GetArgs(isSchoolSearch);
      args.SearchQuery = searchQuery;

      SchoolSearchHelper.SearchInArea(args, isSchoolSearch);
    }

    /// <summary>
    /// Used when a suggestion is picked: the chosen result is passed instead of the typed query.
    /// </summary>
    private void SearchInArea(CombinedSearchResultView search, bool isSchoolSearch)
    {
      SchoolSearchHelper.SearchInArea(GetArgs(isSchoolSearch), search, isSchoolSearch);
    }

    private SchoolSearchArgs GetArgs(bool isSchoolSearch)
    {
      var args = new SchoolSearchArgs
      {
        LayoutView = layoutView,
        IncludeElementarySchools = elementary.Checked,
        IncludeMiddleSchools = middle.Checked,
        IncludeHighSchools = high.Checked,
        SchoolName = schoolName.Text
      };

      // Only district searches get DisplayDistricts; for school searches it stays unset.
      if (!isSchoolSearch)
      {
        args.DisplayDistricts = (request, result) =>
        {
          // State is written to the bundle before drawing, so a recreated view can redraw the list
          // in Initialize.
          data.DistrictListIsVisible = true;
          data.SearchRequest = request;
          data.Districts = result;
          DisplaySchoolDistrictList();
        };
      }

      return args;
    }

    private void DisplaySchoolDistrictList()
    {
      var activity = ApplicationContext.Activity;

      var adapter = new SchoolDistrictListAdapter(Resource.Layout.SearchResults_Cell, data.Districts, schoolDistrict =>
      {
        // The stored request is changed in place: its PlaceId becomes the chosen district's, and
        // it is resent with school args, which carry no district callback. Picking twice therefore
        // overwrites the same request.
        data.SearchRequest.PlaceId = schoolDistrict.PlaceId;
        SchoolSearchHelper.SearchForSchools(GetArgs(true), data.SearchRequest);
      });

      // Header, count and adapter are set and the form is swapped for the list in one RunOnUi
      // block. For example, 3 districts for query "X" show "School Districts in X" and "3 found".
      ActivityExtensions.RunOnUi(activity, () =>
      {
        layoutView.FindViewById<TextView>(Resource.Id.header).Text = "School Districts in " + data.SearchRequest.OriginalQuery;
        layoutView.FindViewById<TextView>(Resource.Id.count).Text = data.Districts.Count.ToString() + " found";
        layoutView.FindViewById<ListView>(Resource.Id.listview).Adapter = adapter;
        searchContainer.Visibility = ViewStates.Gone;
        schoolDistrictsContainer.Visibility = ViewStates.Visible;
      });
    }

    /// <summary>
    /// Both builders receive every activity result before the base class does. The parameter named
    /// data hides the bundle field here.
    /// </summary>
    public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
      geographySearchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
      schoolDistrictSearchBuilder.HandleVoiceCommandResult(requestCode, resultCode, data);
      base.OnActivityResult(requestCode, resultCode, data);
    }

    private void Blur()
    {
      geography.ClearFocus();
      schoolDistrictGeography.ClearFocus();
    }

    public override bool OnBackPressed()
    {
      // When the district list is open, back only closes it and returns true to consume the press;
      // the next back falls to the base class.
      if (data.DistrictListIsVisible)
      {
        data.DistrictListIsVisible = false;
        schoolDistrictsContainer.Visibility = ViewStates.Gone;
        searchContainer.Visibility = ViewStates.Visible;

        return true;
      }

      return base.OnBackPressed();
    }

    protected override void UpdateActionBarView(ActionBar actionBar)
    {
      actionBar.SetCustomView(Resource.Layout.screenheader_search);
      this.SetTitle("School Search", null);
    }
  }

  public class SearchAdvancedSchoolFragmentBundle : FragmentBundle
  {
    public bool DistrictListIsVisible { get; set; }
    public SchoolSearchInputModel SearchRequest { get; set; }
    public List<SchoolDistrictViewModel> Districts { get; set; }
    public TabType VisibleTab { get; set; }
  }
}
