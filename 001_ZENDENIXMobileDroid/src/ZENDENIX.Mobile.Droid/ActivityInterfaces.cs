/*
 * Declares contracts that Android activities, fragments and services implement so other code can
 * reach them. They cover access to the top activity and to a dialog, activity and fragment
 * lifecycle callbacks, a back-event listener, an intent command, a photo-rendering switch, a
 * property search command and a bearing source. Only signatures are given here.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    using ZENDENIX.Mobile.Droid.Adapters;
    using ZENDENIX.Mobile.Droid.Activities;

    public interface ICurrentTopActivity
    {
        Activity Activity { get; }
    }

    public interface ICustomDialogInterface : IDialogInterface
    {
        Dialog Dialog { get; set; }
    }

    public interface IEventBackListener
    {
        void Close();
        void Show();
    }

    public interface IIntegrationIntentCommand
    {
        void Execute();
    }

    public interface IPhotoListAdapter
    {
        bool DisablePhotoRendering { get; set; }
    }

    /// <summary>
    /// Each callback receives the activity whose lifecycle step it reports, so one listener can
    /// observe several activities.
    /// </summary>
    public interface IActivityLifetimeListener
    {
        void OnCreate(Activity activity);
        void OnStart(Activity activity);
        void OnRestart(Activity activity);
        void OnResume(Activity activity);
        void OnPause(Activity activity);
        void OnStop(Activity activity);
        void OnDestroy(Activity activity);
        void OnViewNewIntent(Activity activity);
    }

    /// <summary>
    /// Fragment callbacks receive the fragment, and where relevant the saved or outgoing Bundle.
    /// </summary>
    public interface IFragmentLifetimeListener
    {
        void OnCreate(Fragment fragment, Bundle savedInstanceState);
        void OnInitialize(Fragment fragment, Bundle savedInstanceState);
        void OnSaveInstanceState(Fragment fragment, Bundle outState);
        void OnResume(Fragment fragment);
        void OnPause(Fragment fragment);
        void OnLowMemory(Fragment fragment);
        void OnDestroy(Fragment fragment);
    }

    public interface IPropertySearchBehaviorCommand
    {
        /// <summary>
        /// If no view is given, the search opens in the Map composite view, and off-market
        /// properties are excluded unless requested.
        /// </summary>
        Task SearchAsync(PropertySearchRequestArgs args,
            CompositeFragmentType defaultView = CompositeFragmentType.Map, bool viewOffMarketProperties = false);

        Task SearchAsync(PropertyResultsFragmentBundle bundle);
    }

    /// <summary>
    /// Bearings arrive as floats through BearingChanged. Declination is a settable float next to
    /// them, and Connect returns a bool.
    /// </summary>
    public interface IBearingService
    {
        float Declination { get; set; }

        bool Connect();
        void Disconnect();

        event EventHandler<float> BearingChanged;
    }
}
