/*
 * Shows a tablet side panel of ambient indicators drawn by two builders, one for search indicators
 * and one for general indicators. Both builders share the fragment's data and one
 * PropertySearchCriteriaModelEventCommand tied to ContainerId. The fragment loads nothing itself:
 * AmbientDataChangedMessage replaces data.AmbientData and redraws on the UI thread, and
 * pull-to-refresh publishes an AmbientRefreshMessage.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.SwipeRefreshLayout.Widget;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Droid.Fragments
{
  public class TabletAmbientVerticalFragment : AmbientFragmentBase
  {
    /// <summary>
    /// Both builders stay null until Initialize, and Display skips whichever one is still null.
    /// </summary>
    private AmbientVerticalSearchIndicatorBuilder searchIndicatorBuilder = null;
    private AmbientIndicatorBuilder indicatorBuilder = null;

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SetHasOptionsMenu(false);
    }

    public override void SubscribeToMessages()
    {
      base.SubscribeToMessages();

      Subscriptions.Add<AmbientDataChangedMessage>(m => 
      {
        data.AmbientData = m.Data;
        RunOnUi(() => Display());
      });

      Subscriptions.Add<PropertyModeRefreshMessage>(m => RunOnUi(() => searchIndicatorBuilder.ResetDefaults()));
    }

    protected override void Initialize(Bundle savedInstanceState)
    {
      base.Initialize(savedInstanceState);

      // A single command instance is passed to both builders.
      var eventCommand = new PropertySearchCriteriaModelEventCommand(ContainerId);

      var searchIndicatorContainerView = layoutView.FindViewById<ViewGroup>(Resource.Id.tabletSearchIndicatorContainer);
      searchIndicatorBuilder = new AmbientVerticalSearchIndicatorBuilder(layoutView, searchIndicatorContainerView, data, eventCommand);

      var indicatorContainerView = layoutView.FindViewById<ViewGroup>(Resource.Id.tabletIndicatorContainer);
      indicatorBuilder = new AmbientIndicatorBuilder(indicatorContainerView, data, eventCommand);
      
      SetupPullToRefresh(layoutView);
    }

    public override void SetupPullToRefresh(View view)
    {
      var swipeView = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);
      swipeView.SetColorSchemeResources(Resource.Color.swipeColor1, Resource.Color.swipeColor2, Resource.Color.swipeColor3, Resource.Color.swipeColor4);

      // PublishAsync is not awaited, so the spinner is cleared as soon as the message is sent, not
      // when any refresh finishes.
      swipeView.Refresh += (sender, e) =>
      {
        swipeView.Refreshing = true;
        MessageHub.PublishAsync(new AmbientRefreshMessage(this));
        swipeView.Refreshing = false;
      };
    }

    /// <summary>
    /// An empty task list means no data is fetched here; content arrives only through subscribed
    /// messages.
    /// </summary>
    protected override List<DataTask> BuildDataTasks()
    {
      return new List<DataTask>();
    }

    protected override void Display()
    {
      if (searchIndicatorBuilder != null)
        searchIndicatorBuilder.Update(data);

      if (indicatorBuilder != null)
        indicatorBuilder.Update(data);
    }

    public void ResetDefaults()
    {
      searchIndicatorBuilder.ResetDefaults();
    }

    /// <summary>
    /// Redraws both builders from the current data.
    /// </summary>
    public void RefreshNoLocationMessage()
    {
      Display();
    }

    /// <summary>
    /// Empty override: no fragment tag is set here.
    /// </summary>
    protected override void SetFragmentTag()
    {
    }
  }
}
