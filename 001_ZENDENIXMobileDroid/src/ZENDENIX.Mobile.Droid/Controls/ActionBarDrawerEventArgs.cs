/*
 * Declares shared contracts for custom controls: a page indicator tied to a ViewPager, a location
 * service, state save and restore, and swipe-to-reveal list rows. Each swipe-listener method has a
 * matching stand-alone delegate. A few enums support these contracts.
 */
using System;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);

    /// <summary>
    /// The indicator is itself a ViewPager page-change listener. The two-argument SetViewPager also
    /// selects a starting page.
    /// </summary>
    public interface IPageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);

        int CurrentItem { get; set; }

        void AddOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
        void NotifyDataSetChanged();
    }

    /// <summary>
    /// Names a data operation: get, update or delete, with None as 0.
    /// </summary>
    public enum DataStatus
    {
        None = 0,
        Get = 1,
        Update = 2,
        Delete = 3
    }

    /// <summary>
    /// IDisposable lets users release the location service. Callers connect, start updates, stop
    /// them and disconnect through the methods below.
    /// </summary>
    public interface ILocationService : IDisposable
    {
        event EventHandler<LocationChangedEventArgs> LocationChanged;

        void Connect();
        void Disconnect();
        bool StartLocationUpdates();
        /// <summary>
        /// Thresholds are optional and default to null.
        /// </summary>
        void RestartLocationUpdates(LocationMonitoringThresholds monitoringThreshold = null);
        void StopLocationUpdates();

        ZENDENIX.Mobile.Shared.Sdk.GeoPointModel GetLastLocation();

        LocationMonitoringThresholds MonitoringThreshold { get; set; }
    }

    /// <summary>
    /// Mirrors the activity pattern of saving to a Bundle and restoring from one.
    /// </summary>
    public interface IStatePersistable
    {
        void RestoreState(Bundle bundle);

        void OnSaveInstanceState(Bundle outState);
    }

    public interface ISwipeBehaviorListener
    {
        /// <summary>
        /// Asked before a swipe in a direction proceeds at a given row position.
        /// </summary>
        SwipeabilityResult CanSwipe(int position, SwipeDirection direction, View view);

        void OnSwipeComplete(
            SwipeContainerView view, 
            IndexedBackground indexedBackground, 
            int position, 
            SwipeCompleteState state);

        void OnSwipeMenuItemClick(
            SwipeMenuView view,
            IndexedBackground indexedBackground, 
            int menuIndex, 
            int rowPosition);
    }

    /// <summary>
    /// These three delegates take the same parameters as the three listener methods, for callers
    /// that pass handlers instead of an interface.
    /// </summary>
    public delegate SwipeabilityResult SwipableDelegate(int position, SwipeDirection direction, View view);
    public delegate void SwipeMenuItemClickDelegate(
        SwipeMenuView view, 
        IndexedBackground indexedBackground, 
        int menuIndex, 
        int rowPosition);

    public delegate void SwipeCompleteDelegate(
        SwipeContainerView view, 
        IndexedBackground indexedBackground, 
        int position, 
        SwipeCompleteState state);

    public enum SwipeCompleteState 
    {
        Closed = 0, 
        Open = 1
    }

    /// <summary>
    /// The sign gives the direction: -1 for left, 1 for right, 0 for none.
    /// </summary>
    public enum SwipeDirection
    {
        Left = -1,
        Neutral = 0,
        Right = 1
    }
}
