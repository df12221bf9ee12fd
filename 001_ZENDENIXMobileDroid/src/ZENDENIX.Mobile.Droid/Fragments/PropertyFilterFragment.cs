/*
 * Edits property search filters, either for the current search or as the user's saved defaults.
 * Initialize builds three helpers over the layout, for status and type, basic filters and
 * keywords, and they work on data.Settings. The apply button validates the status builder and
 * saves both builders. It then either saves Settings as defaults or publishes a
 * SearchCriteriaSettingsChangedMessage carrying CallerId. The residential/commercial toggle saves
 * the profile's preferred mode and then broadcasts PropertyModeRefreshMessage, which this fragment
 * also handles by reloading settings. Price groups are shown or hidden, and their ranges reset, as
 * the transaction types change.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Point = Android.Graphics.Point;
using Android.Animation;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// CallerId travels with the changed-settings message; IsCompSearch or IsBuyerTour hides the
    /// mode toggle and changes the title.
    /// </summary>
    public class PropertyFilterFragmentBundle : FragmentBundle
    {
        public SearchCriteriaSettings Settings { get; set; }
        public bool SavingUserDefaults { get; set; }
        public bool IsCompSearch { get; set; }
        public bool IsBuyerTour { get; set; }
        public Guid CallerId { get; set; }
        public bool ClosedDateViewRange { get; set; }
        public int? ClosedDateRecentIndex { get; set; }
        public DateTime? ClosedDateRangeFrom { get; set; }
        public DateTime? ClosedDateRangeTo { get; set; }
    }
    
    public class PropertyFilterFragment : DataFragmentBase<PropertyFilterFragmentBundle>, DatePickerDialog.IOnDateSetListener
    {
        #region Fields

        PropertyStatusAndTypeBuilder propertyStatusAndTypeBuilder;
        BasicPropertyFiltersBuilder basicPropertyFiltersBuilder;
        SearchMultiValueBuilder multiValueBuilder;
        private CustomToggleSwitch includePropertiesWithNoValueToggle;

        #endregion

        #region Override Methods

        public override void OnCreate( Bundle savedInstanceState )
        {
            base.OnCreate( savedInstanceState );

            layoutResourceId = Resource.Layout.PropertyFilterFragment;
            analyticsView = "Property Results Filters";
        }

        protected override void Initialize( Bundle savedInstanceState )
        {
            // Both builders receive the same bundle; the status builder also gets this fragment.
            propertyStatusAndTypeBuilder = new PropertyStatusAndTypeBuilder( this, layoutView, data );
            basicPropertyFiltersBuilder = new BasicPropertyFiltersBuilder( layoutView, data );
            multiValueBuilder = new SearchMultiValueBuilder( layoutView, "keyword" );
            // The keyword list is seeded from the current Settings.Keywords.
            multiValueBuilder.Initialize( data.Settings.Keywords );
            includePropertiesWithNoValueToggle = layoutView.FindViewById<CustomToggleSwitch>(Resource.Id.fragment_property_filter_include_null_values);
            SetupEvents();
            // Called once so the initial visibility matches Settings before any Changed event
            // fires.
            UpdateFieldsBasedOnPropertyStatuses();
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // This handler also receives the message this fragment publishes after a mode switch.
            // It reloads Settings from storage and rebuilds the status and basic filter views on
            // the UI thread.
            Subscriptions.Add<PropertyModeRefreshMessage>( m =>
                                                           {
                                                               data.Settings = SearchCriteriaSettings.Get();
                                                               RunOnUi( () =>
                                                                        {
                                                                            propertyStatusAndTypeBuilder.Reset( data.Settings );
                                                                            basicPropertyFiltersBuilder.Update( data );
                                                                        } );
                                                           } );
        }

        private void SetupEvents()
        {
            var propertyModeToggle = layoutView.FindViewById<CustomToggleSwitch>( Resource.Id.fragment_property_filter_mode_toggle );
            // Checked means Residential; unchecked means Commercial.
            propertyModeToggle.Checked = PropertyMode == PropertyMode.Residential;
            propertyModeToggle.CheckedChange += ( sender, e ) =>
            {
                var propertyMode = e ? PropertyMode.Residential : PropertyMode.Commercial;
                // The refresh message is published only from the success callback, after the
                // profile has been saved.
                SaveProfile( propertyMode, () => MessageHub.PublishAsync( new PropertyModeRefreshMessage( this ) ) );
            };

            if ( data.IsCompSearch || data.IsBuyerTour )
                ((ViewGroup)propertyModeToggle.Parent).Visibility = Android.Views.ViewStates.Gone;

            // The same button applies the filters or saves the defaults, depending on
            // SavingUserDefaults.
            layoutView.FindViewById<Button>( Resource.Id.fragment_property_filter_apply_filters_button ).Text = !data.SavingUserDefaults ? "Apply Filters" : "Save Defaults";
            layoutView.FindViewById<Button>( Resource.Id.fragment_property_filter_apply_filters_button ).Click += ( sender, e ) =>
            {
                // If the status and type selection is invalid, nothing is saved and the screen
                // stays open.
                if ( propertyStatusAndTypeBuilder.IsValid() )
                {
                    propertyStatusAndTypeBuilder.Save();
                    basicPropertyFiltersBuilder.Save();
                    // Both builders save before OnFiltersChanged reads Settings; then the screen
                    // goes back.
                    OnFiltersChanged( data.Settings );
                    NavigationHelper.Back();
                    if ( data.SavingUserDefaults )
                    {
                        // Defaults mode also shows a confirmation and logs analytics on a default
                        // criteria object filled from Settings.
                        ApplicationContext.Activity.NotificationDialogBuilder().Ok( Resource.Drawable.checkbox_check, "Your default search has been updated", ToastLength.Short );
                        var criteria = PropertySearchCriteriaUtilities.Default();
                        data.Settings.CopyToCriteria( criteria );
                        PropertySearchUtilities.LogAnalytics( "Property Search Defaults Updated", criteria );
                    }
                }
            };

            layoutView.FindViewById<Button>( Resource.Id.fragment_property_filter_reset_button ).Click += ( sender, e ) =>
            {
                // Reset keeps the current SearchType, replaces Settings with that type's defaults
                // and pushes the new object to both builders and the keyword list.
                data.Settings = SearchCriteriaSettings.Default( data.Settings.SearchType );
                propertyStatusAndTypeBuilder.Reset( data.Settings );
                basicPropertyFiltersBuilder.Reset(data.Settings);
                multiValueBuilder.UpdateValues( data.Settings.Keywords );
            };

            propertyStatusAndTypeBuilder.Changed += ( sender, e ) => UpdateFieldsBasedOnPropertyStatuses();

            includePropertiesWithNoValueToggle.CheckedChange += (o, e) =>
            {
                // Written to Settings right away, not when Apply is pressed.
                data.Settings.IncludePropertiesWithNoValue = includePropertiesWithNoValueToggle.Checked;
            };
        }

        private void UpdateFieldsBasedOnPropertyStatuses()
        {
            var pricingGroup = layoutView.FindViewById<ViewGroup>( Resource.Id.fragment_property_filter_list_and_close_price_group );
            // The price group is visible if any of for sale, for lease or public records is
            // included; when it is hidden, its range is reset.
            pricingGroup.Visibility = data.Settings.IncludeTransactionTypeForSale || data.Settings.IncludeTransactionTypeForLease || data.Settings.IncludeTransactionTypePublicRecords ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            if ( pricingGroup.Visibility == Android.Views.ViewStates.Gone )
                basicPropertyFiltersBuilder.ResetPriceRange();
            var leasePriceGroup = layoutView.FindViewById<ViewGroup>( Resource.Id.fragment_property_filter_lease_price_group );
            // The lease price group is visible only when for lease is included, and its range is
            // reset when it is hidden.
            leasePriceGroup.Visibility = data.Settings.IncludeTransactionTypeForLease ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            if ( leasePriceGroup.Visibility == Android.Views.ViewStates.Gone )
                basicPropertyFiltersBuilder.ResetLeasePriceRange();
            propertyStatusAndTypeBuilder.UpdateClosedDateVisibility();
        }

        private void OnFiltersChanged(SearchCriteriaSettings filterSettings)
        {
            // Null settings are ignored. Defaults mode saves them; otherwise the message goes out
            // addressed with CallerId.
            if (filterSettings != null)
            {
                if (data.SavingUserDefaults)
                    filterSettings.Save();
                else
                    MessageHub.PublishAsync(new SearchCriteriaSettingsChangedMessage(this, data.CallerId,filterSettings));
            }
        }

        private void SaveProfile( PropertyMode propertyMode, Action success )
        {
            // The mode is written onto the current AuthContext.Profile object before it is saved.
            var profile = AuthContext.Profile;

            var activity = ApplicationContext.Activity;
            activity.WaitForTask( TaskActionsDroid.LogExceptions( Task.Run( async () =>
            {
                profile.PreferredPropertyMode = propertyMode;
                await AuthContext.SaveProfileAsync( profile );
                // success is posted to the UI thread, and the analytics mode change follows.
                activity.RunOnUi( () => success() );
                Analytics.ChangeApplicationMode( propertyMode );
            }, cts.Token ) ), "Switching mode...", "Error switching mode", null, cts, null );
        }

        protected override void UpdateActionBarView( ActionBar actionBar )
        {
            actionBar.SetCustomView( Resource.Layout.DefaultActionBarView );
            var title = "Search Filters";
            // Title precedence is defaults, then comps, then buyer tour, then the plain title.
            if (data.SavingUserDefaults) title = "Search Defaults";
            else if(data.IsCompSearch) title = "Search Filters (Comps)";
            else if(data.IsBuyerTour) title = "Search Filters (Buyer Tour)";
            SetTitle(title);
        }

        public void OnDateSet( DatePicker view, int year, int monthOfYear, int dayOfMonth )
        {
            // DatePicker months are zero-based, so monthOfYear is incremented; for example, index
            // 0 becomes month 1, January.
            var date = new DateTime( year, ++monthOfYear, dayOfMonth );
            propertyStatusAndTypeBuilder.SetDateRangeValue( date );
        }

        /// <summary>
        /// Slides by the full screen height over 300 ms: in from the bottom on enter, out to the
        /// bottom on exit.
        /// </summary>
        public override Animator OnCreateAnimator( FragmentTransit transit, bool enter, int nextAnim )
        {
            var display = Activity.WindowManager.DefaultDisplay;
            var size = new Point();
            display.GetSize( size );
            var height = size.Y;
            var animator = enter
                               ? ObjectAnimator.OfFloat( this, "translationY", height, 0 )
                               : ObjectAnimator.OfFloat( this, "translationY", 0, height );
            animator.SetDuration( 300 );
            return animator;
        }

        #endregion
    }
}
