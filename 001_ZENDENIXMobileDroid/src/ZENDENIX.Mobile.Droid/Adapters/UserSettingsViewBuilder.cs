/*
 * Builds and drives an Android user-settings screen with these parts: an override location with
 * address search, four sliders for search radius and for residential and commercial new-listing
 * and recently-closed durations, and switches for which ambient pages are shown. Create inflates
 * the layout once, wires events and switches, then loads lookups in the background; the sliders
 * are built only when the lookups arrive on the UI thread, and a Populate that came too early is
 * replayed then through waitingToPopulate. Edits write straight into the settings objects read
 * from AuthContext, while manualUpdate keeps Populate's own slider moves from writing back. Save
 * may first validate a typed override location, then persists everything, and Saved refreshes the
 * ambient screen and records an analytics event.
 */
namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Activities;
	using Android.App;
	using Android.Content;
	using Android.Views;
	using Android.Widget;
	using Fragments;
	using ZENDENIX.Mobile.Shared;
	using ZENDENIX.Mobile.Shared.Sdk;

	/// <summary>
	/// Depends on base-class state it shares with the screen: view, switches, manualUpdate and
	/// IsDirty are read and written here but declared in SettingsViewBuilderBase.
	/// </summary>
	public class UserSettingsViewBuilder : SettingsViewBuilderBase
	{
		/// <summary>
		/// The settings object held by AuthContext, not a copy, so every switch and slider change
		/// lands in it before Save is pressed.
		/// </summary>
		UserSettings settings;
		PropertyStatusDurationSettingsViewModel residentialPropertyStatusDurationSettings;
		PropertyStatusDurationSettingsViewModel commercialPropertyStatusDurationSettings;
		LookupsViewModel lookups;
		/// <summary>
		/// Owns the address box, its clear, spinner and speech buttons and its results list;
		/// rebuilt only when the view is first inflated.
		/// </summary>
		SearchBuilder locationSearchBuilder;
		SeekBar nearbyBar;
		SeekBar newListingsBarResidential;
		SeekBar recentlyClosedBarResidential;
		SeekBar newListingsBarCommercial;
		SeekBar recentlyClosedBarCommercial;
		/// <summary>
		/// Set by any text change in the address box and cleared once a location is accepted from
		/// the results or validated, so Save only re-validates text that changed.
		/// </summary>
		bool overrideLocationIsDirty;
		/// <summary>
		/// Records that Populate was called before the lookups, and so the sliders, were ready; the
		/// GetData callback in Create then runs Populate.
		/// </summary>
		bool waitingToPopulate;

		/// <summary>
		/// Takes the current settings objects from AuthContext; Refresh repeats this when they have
		/// been replaced.
		/// </summary>
		public UserSettingsViewBuilder()
		{
			settings = AuthContext.Settings;
			residentialPropertyStatusDurationSettings = AuthContext.ResidentialPropertyStatusDurationSettings;
			commercialPropertyStatusDurationSettings = AuthContext.CommercialPropertyStatusDurationSettings;
		}

		/// <summary>
		/// The view is inflated only on the first call; later calls return the same view and ignore
		/// inContainer, so the button container is hidden or kept only by the first caller.
		/// </summary>
		public View Create(bool inContainer)
		{
			if (view == null)
			{
				var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
				view = inflater.Inflate(Resource.Layout.view_user_settings, null);

				if (inContainer)
				{
					view.FindViewById<LinearLayout>(Resource.Id.userSettingsButtonContainer).Visibility = ViewStates.Gone;
				}

				// The first callback runs when a query is submitted, the second when the user
				// picks one of the listed results.
				locationSearchBuilder = new SearchBuilder(
					view,
					Resource.Id.userSettingsAddress,
					Resource.Id.userSettingsAddressClear,
					Resource.Id.spinnerHome,
					Resource.Id.speechButtonHome,
					Resource.Id.userSettingsAddressResultsContainer,
					1111, //Speak address intent code
					"Speak address to search",
					LocationSearchType.Property,
					(userQuery) =>
					{
						// Only text typed since the last accepted location is validated; a failed
						// validation leaves the flag set, so Save tries again.
						if (overrideLocationIsDirty)
						{
							// Try to validate the location when search results are submitted.
							SaveOverrideLocation(() => overrideLocationIsDirty = false);
						}
					},
					(search) =>
					{
						// Location search results were accepted by the user, we can remove delay on saving.
						view.FindViewById<EditText>(Resource.Id.userSettingsAddress).Text = search.Description;
						// The box shows the result's description while the stored address comes
						// from the result's Location, and the coordinates come from that
						// location's centroid.
						settings.AmbientOverrideLocationAddress = search.Location.Description;
						settings.AmbientOverrideLocationLatitude = search.Location.Centroid.Latitude;
						settings.AmbientOverrideLocationLongitude = search.Location.Centroid.Longitude;
						overrideLocationIsDirty = false;
					}, false, true, false); // keep the chosen location in the box: clearing it would count as a new, empty, location

				// Switches and events need only the inflated view, so they are set up now; the
				// bars need the lookup lists, so they wait for GetData's callback on the UI
				// thread.
				SetupEvents();
				BuildSwitches();
				GetData(() => {
					BuildBars();

					if (waitingToPopulate)
					{
						Populate(view);
					}
				});
			}

			return view;
		}

		/// <summary>
		/// Fetches the lookups on a thread-pool thread and hands control back to the UI thread for
		/// success. If the lookups come back null, success is never called, so the bars are not
		/// built and a deferred Populate never runs.
		/// </summary>
		void GetData(Action success)
		{
			Task.Run(async () =>
			{
				lookups = await DataSdk.Settings.GetLookupsAsync();

				if (lookups != null)
				{
					ApplicationContext.Activity.RunOnUi(() => success());
				}
			});
		}

		/// <summary>
		/// Wires the address box and the two reset buttons. Each reset button calls Populate before
		/// setting IsDirty, because Populate ends by clearing IsDirty and the restored defaults
		/// still need saving.
		/// </summary>
		void SetupEvents()
		{
			view.FindViewById<EditText>(Resource.Id.userSettingsAddress).TextChanged += (sender, e) =>
			{
				// Also fires when Populate or a chosen search result sets the box's Text, not only
				// when the user types.
				IsDirty = overrideLocationIsDirty = true;
			};

			view.FindViewById<Button>(Resource.Id.userSettingsSetDefaultsButton).Click += (sender, e) =>
			{
				// Restores the override location (flag, address and both coordinates) and the
				// search radius, then both duration settings, leaving the page switches alone.
				settings.ResetToDefaultValue("AmbientOverrideLocation");
				settings.ResetToDefaultValue("AmbientOverrideLocationAddress");
				settings.ResetToDefaultValue("AmbientOverrideLocationLatitude");
				settings.ResetToDefaultValue("AmbientOverrideLocationLongitude");
				settings.ResetToDefaultValue("SearchRadiusInMiles");
				residentialPropertyStatusDurationSettings.Reset();
				commercialPropertyStatusDurationSettings.Reset();
				Populate(view);
				IsDirty = true;
			};

			view.FindViewById<Button>(Resource.Id.userSettingsResetEverythingButton).Click += (sender, e) =>
			{
				// Restores only the three ambient page visibility settings.
				settings.ResetToDefaultValue("AmbientSearchPageVisible");
				settings.ResetToDefaultValue("AmbientNearbyPropertiesPageVisible");
				settings.ResetToDefaultValue("AmbientLocalMarketDataPageVisible");
				Populate(view);
				IsDirty = true;
			};
		}

		/// <summary>
		/// Builds the four switches in a fixed order that Populate relies on: index 0 override
		/// location, 1 search page, 2 nearby page, 3 market data page.
		/// </summary>
		public override void BuildSwitches()
		{
			var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
			switches = new List<SettingsSwitch>
			{
				new SettingsSwitch
				{
					Input = view.FindViewById<CustomToggleSwitch>(Resource.Id.userSettingsOverrideLocationEnabled),
					GetSetting = () => settings.AmbientOverrideLocation,
					SetSetting = value => {
						// Turning the override on or off also enables or disables the address box.
						settings.AmbientOverrideLocation = value;
						view.FindViewById<EditText>(Resource.Id.userSettingsAddress).Enabled = value;
						IsDirty = true;
					}
				},
				new SettingsSwitch
				{
					Input = view.FindViewById<CustomToggleSwitch>(Resource.Id.userSettingsSearchEnabled),
					GetSetting = () => settings.AmbientSearchPageVisible,
					SetSetting = value => {
						settings.AmbientSearchPageVisible = value;
						IsDirty = true;
					},
					DefaultButton = view.FindViewById<Button>(Resource.Id.userSettingsSetSearchPageToDefaultButton)
				},
				new SettingsSwitch
				{
					Input = view.FindViewById<CustomToggleSwitch>(Resource.Id.userSettingsNearbyEnabled),
					GetSetting = () => settings.AmbientNearbyPropertiesPageVisible,
					SetSetting = value => {
						settings.AmbientNearbyPropertiesPageVisible = value;
						IsDirty = true;
					},
					DefaultButton = view.FindViewById<Button>(Resource.Id.userSettingsSetNearbyPageToDefaultButton)
				},
				new SettingsSwitch
				{
					Input = view.FindViewById<CustomToggleSwitch>(Resource.Id.userSettingsLocationDataEnabled),
					GetSetting = () => settings.AmbientLocalMarketDataPageVisible,
					SetSetting = value => {
						settings.AmbientLocalMarketDataPageVisible = value;
						IsDirty = true;
					},
					DefaultButton = view.FindViewById<Button>(Resource.Id.userSettingsSetLocationDataToDefaultButton)
				}
			};

			// Only the three page switches have a default button; clicking it only shows a dialog
			// with a single OK button and changes no setting.
			foreach (var sw in switches.Where(sw => sw.DefaultButton != null))
			{
				sw.DefaultButton.Click += (sender, e) =>
				{
					ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs
					{
						MessageContentView = inflater.Inflate(Resource.Layout.view_ambient_default_disabled, null),
						PositiveButtonText = "OK, I get it",
						HideNegativeButton = true
					});
				};
			}

			// Called last, once the switches list exists.
			SetupSwitches();
		}

		/// <summary>
		/// Each bar callback maps progress to a value, writes it to settings unless Populate is
		/// driving the bar, refreshes its label, and returns whether the value equals the default,
		/// which BuildBar uses to pick the thumb image. The container is made visible only at the
		/// end, and Populate uses that visibility to tell whether the bars exist.
		/// </summary>
		void BuildBars()
		{
			var barsContainer = view.FindViewById<ViewGroup>(Resource.Id.userSettingsBarsContainer);
			nearbyBar = barsContainer.FindViewById<SeekBar>(Resource.Id.userSettingsNearbyBar);
			var nearbyBarValue = barsContainer.FindViewById<TextView>(Resource.Id.userSettingsNearbyBarValue);
			// Max 5 gives six steps, matching the six cases of GetSearchRadiusInMiles; for example
			// progress 4 gives 5 and the label reads "5 miles", and progress 0 reads "0.5 miles".
			BuildBar(nearbyBar, 5, UIEnums.SeekBarColor.Black, (progress) =>
			{
				var nearbyMiles = GetSearchRadiusInMiles(progress);

				if (!manualUpdate)
				{
					settings.SearchRadiusInMiles = nearbyMiles;
				}

				nearbyBarValue.Text = nearbyMiles + (nearbyMiles == 1 ? " mile" : " miles");
				return settings.IsDefaultValue<double>("SearchRadiusInMiles");
			});

			newListingsBarResidential = barsContainer.FindViewById<SeekBar>(Resource.Id.userSettingsNewListingsBarResidential);
			var newListingsBarValueResidential = barsContainer.FindViewById<TextView>(Resource.Id.userSettingsNewListingsBarValueResidential);
			// Max is Count - 1, so every progress value is a valid index into the lookup list read
			// by GetNewListingsInDays.
			BuildBar(newListingsBarResidential, lookups.PropertyStatusDurationActiveNewLookups.Count - 1, UIEnums.SeekBarColor.Blue, (progress) =>
			{
				var newListings = GetNewListingsInDays(progress);

				if (!manualUpdate)
				{
					residentialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays = newListings;
				}

				newListingsBarValueResidential.Text = newListings + (newListings == 1 ? " day" : " days");
				return residentialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays == residentialPropertyStatusDurationSettings.DefaultActiveNewWithinDurationInDays;
			});

			recentlyClosedBarResidential = barsContainer.FindViewById<SeekBar>(Resource.Id.userSettingsRecentlyClosedBarResidential);
			var recentlyClosedBarValueResidential = barsContainer.FindViewById<TextView>(Resource.Id.userSettingsRecentlyClosedBarValueResidential);
			// Same indexing rule as above, against the recently-closed lookup list.
			BuildBar(recentlyClosedBarResidential, lookups.PropertyStatusDurationRecentlyClosedLookups.Count - 1, UIEnums.SeekBarColor.Blue, (progress) =>
			{
				var recentlyClosed = GetRecentlyClosedInDays(progress);

				if (!manualUpdate)
				{
					residentialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays = recentlyClosed;
				}

				recentlyClosedBarValueResidential.Text = recentlyClosed + (recentlyClosed == 1 ? " day" : " days");
				return residentialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays == residentialPropertyStatusDurationSettings.DefaultRecentlyClosedWithinDays;
			});

			newListingsBarCommercial = barsContainer.FindViewById<SeekBar>(Resource.Id.userSettingsNewListingsBarCommercial);
			var newListingsBarValueCommercial = barsContainer.FindViewById<TextView>(Resource.Id.userSettingsNewListingsBarValueCommercial);
			// The commercial bars share the residential lookup lists and differ only in colour and
			// in the settings object they write.
			BuildBar(newListingsBarCommercial, lookups.PropertyStatusDurationActiveNewLookups.Count - 1, UIEnums.SeekBarColor.Red, (progress) =>
			{
				var newListings = GetNewListingsInDays(progress);

				if (!manualUpdate)
				{
					commercialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays = newListings;
				}

				newListingsBarValueCommercial.Text = newListings + (newListings == 1 ? " day" : " days");
				return commercialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays == commercialPropertyStatusDurationSettings.DefaultActiveNewWithinDurationInDays;
			});

			recentlyClosedBarCommercial = barsContainer.FindViewById<SeekBar>(Resource.Id.userSettingsRecentlyClosedBarCommercial);
			var recentlyClosedBarValueCommercial = barsContainer.FindViewById<TextView>(Resource.Id.userSettingsRecentlyClosedBarValueCommercial);
			BuildBar(recentlyClosedBarCommercial, lookups.PropertyStatusDurationRecentlyClosedLookups.Count - 1, UIEnums.SeekBarColor.Red, (progress) =>
			{
				var recentlyClosed = GetRecentlyClosedInDays(progress);

				if (!manualUpdate)
				{
					commercialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays = recentlyClosed;
				}

				recentlyClosedBarValueCommercial.Text = recentlyClosed + (recentlyClosed == 1 ? " day" : " days");
				return commercialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays == commercialPropertyStatusDurationSettings.DefaultRecentlyClosedWithinDays;
			});

			barsContainer.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Installs the touch listener, sets the step count, and on every progress change runs the
		/// callback, sets the progress track for the colour and chooses the thumb. The "set" thumb
		/// is used when the callback reports the default value, and for black that is the disabled
		/// thumb. Every change marks the screen dirty, including ones made by Populate.
		/// </summary>
		void BuildBar(SeekBar seekBar, int max, UIEnums.SeekBarColor color, Func<int, bool> progressChanged)
		{
			seekBar.SetOnTouchListener(new SettingsSliderListener());
			seekBar.Max = max;
			seekBar.ProgressChanged += (sender, e) =>
			{
				var isSet = progressChanged(e.Progress);

				seekBar.ProgressDrawable = ResourceHelper.GetDrawable(color == UIEnums.SeekBarColor.Red ? Resource.Drawable.slider_progress_red :
					color == UIEnums.SeekBarColor.Blue ? Resource.Drawable.slider_progress_blue : Resource.Drawable.SliderProgress);
				seekBar.SetThumb(ResourceHelper.GetDrawable(isSet ? color == UIEnums.SeekBarColor.Red ? Resource.Drawable.slider_thumb_set_red :
					color == UIEnums.SeekBarColor.Blue ? Resource.Drawable.slider_thumb_set_blue : Resource.Drawable.SliderThumbDisabled
					: color == UIEnums.SeekBarColor.Red ? Resource.Drawable.slider_thumb_red :
					color == UIEnums.SeekBarColor.Blue ? Resource.Drawable.slider_thumb_blue : Resource.Drawable.SliderThumb));
				IsDirty = true;
			};
		}

		/// <summary>
		/// Copies the settings into the controls. While the bars container is still Gone the
		/// lookups are missing, so the call is only remembered. manualUpdate is held true
		/// throughout so the ProgressChanged callbacks update labels and thumbs without writing
		/// back into settings.
		/// </summary>
		public void Populate(View view)
		{
			if (view.FindViewById<ViewGroup>(Resource.Id.userSettingsBarsContainer).Visibility == ViewStates.Gone)
			{
				waitingToPopulate = true;
				return;
			}

			waitingToPopulate = false;

			manualUpdate = true;
			var overrideLocation = view.FindViewById<CustomEditText>(Resource.Id.userSettingsAddress);
			overrideLocation.Enabled = settings.AmbientOverrideLocation;
			// Setting Text fires the TextChanged handler and so sets overrideLocationIsDirty.
			overrideLocation.Text = settings.AmbientOverrideLocationAddress ?? string.Empty;
			locationSearchBuilder.Initialize();

			var nearbyMiles = GetProgressFromSearchRadiusInMiles(settings.SearchRadiusInMiles);
			nearbyBar.Progress = nearbyMiles == 0 ? 1 : 0; // Needed to make it trigger the move graphic, if it's already at zero it won't trigger.
			nearbyBar.Progress = nearbyMiles;
			var nearbyBarValue = view.FindViewById<TextView>(Resource.Id.userSettingsNearbyBarValue);
			// Labels are written directly after the bar moves, so a value that is not one of the
			// steps still shows; for example a radius of 7 maps to progress 0, whose callback
			// writes "0.5 miles", and this line then replaces it with "7 miles".
			nearbyBarValue.Text = settings.SearchRadiusInMiles + (settings.SearchRadiusInMiles == 1 ? " mile" : " miles");

			// A duration that was never set falls back to its default, whose Value must then be
			// present.
			var newListingsResidential = residentialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays ?? residentialPropertyStatusDurationSettings.DefaultActiveNewWithinDurationInDays.Value;
			var newListingsProgress = GetProgressFromNewListingsInDays(newListingsResidential);
			newListingsBarResidential.Progress = newListingsProgress == 0 ? 1 : 0; // Needed to make it trigger the move graphic, if it's already at zero it won't trigger.
			newListingsBarResidential.Progress = newListingsProgress;
			var newListingsBarValueResidential = view.FindViewById<TextView>(Resource.Id.userSettingsNewListingsBarValueResidential);
			newListingsBarValueResidential.Text = newListingsResidential + (newListingsResidential == 1 ? " day" : " days");

			var newListingsCommercial = commercialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays ?? commercialPropertyStatusDurationSettings.DefaultActiveNewWithinDurationInDays.Value;
			newListingsProgress = GetProgressFromNewListingsInDays(newListingsCommercial);
			newListingsBarCommercial.Progress = newListingsProgress == 0 ? 1 : 0; // Needed to make it trigger the move graphic, if it's already at zero it won't trigger.
			newListingsBarCommercial.Progress = newListingsProgress;
			var newListingsBarValueCommercial = view.FindViewById<TextView>(Resource.Id.userSettingsNewListingsBarValueCommercial);
			newListingsBarValueCommercial.Text = newListingsCommercial + (newListingsCommercial == 1 ? " day" : " days");

			var recentlyClosedResidential = residentialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays ?? residentialPropertyStatusDurationSettings.DefaultRecentlyClosedWithinDays.Value;
			var recentlyClosedProgress = GetProgressFromRecentlyClosedInDays(recentlyClosedResidential);
			recentlyClosedBarResidential.Progress = recentlyClosedProgress == 0 ? 1 : 0; // Needed to make it trigger the move graphic, if it's already at zero it won't trigger.
			recentlyClosedBarResidential.Progress = recentlyClosedProgress;
			var recentlyClosedBarValueResidential = view.FindViewById<TextView>(Resource.Id.userSettingsRecentlyClosedBarValueResidential);
			recentlyClosedBarValueResidential.Text = recentlyClosedResidential + (recentlyClosedResidential == 1 ? " day" : " days");

			var recentlyClosedCommercial = commercialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays ?? commercialPropertyStatusDurationSettings.DefaultRecentlyClosedWithinDays.Value;
			recentlyClosedProgress = GetProgressFromRecentlyClosedInDays(recentlyClosedCommercial);
			recentlyClosedBarCommercial.Progress = recentlyClosedProgress == 0 ? 1 : 0; // Needed to make it trigger the move graphic, if it's already at zero it won't trigger.
			recentlyClosedBarCommercial.Progress = recentlyClosedProgress;
			var recentlyClosedBarValueCommercial = view.FindViewById<TextView>(Resource.Id.userSettingsRecentlyClosedBarValueCommercial);
			recentlyClosedBarValueCommercial.Text = recentlyClosedCommercial + (recentlyClosedCommercial == 1 ? " day" : " days");

			// Every switch is shown first and its default button hidden; the switch statement
			// below then swaps in the default button for whichever page is the default one.
			switches.ForEach(sw =>
			{
				sw.PopulateSwitchViewFromSetting();
				sw.Input.Visibility = ViewStates.Visible;

				if (sw.DefaultButton != null)
				{
					sw.DefaultButton.Visibility = ViewStates.Gone;
				}
			});

			// Page values other than these three leave all switches visible.
			switch (settings.AmbientDefaultPage)
			{
				case Shared.AmbientEnums.AmbientPage.Search:
					switches[1].Input.Visibility = ViewStates.Gone;
					switches[1].DefaultButton.Visibility = ViewStates.Visible;
					break;
				case Shared.AmbientEnums.AmbientPage.NearbyProperties:
					switches[2].Input.Visibility = ViewStates.Gone;
					switches[2].DefaultButton.Visibility = ViewStates.Visible;
					break;
				case Shared.AmbientEnums.AmbientPage.MarketData:
					switches[3].Input.Visibility = ViewStates.Gone;
					switches[3].DefaultButton.Visibility = ViewStates.Visible;
					break;
			}
			// Both flags are cleared last because the Text and Progress changes above have set
			// IsDirty through their handlers.
			manualUpdate = false;
			IsDirty = false;
		}

		/// <summary>
		/// Maps steps 0 to 5 to 0.5, 1, 2, 3, 5 and 10 miles; any other progress gives 0.5.
		/// </summary>
		decimal GetSearchRadiusInMiles(int progress)
		{
			switch (progress)
			{
				case 0:
					return 0.5m;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 5;
				case 5:
					return 10;
				default :
					return 0.5m;
			}
		}

		/// <summary>
		/// Inverse of GetSearchRadiusInMiles; a radius that is not one of the six steps lands on
		/// step 0.
		/// </summary>
		int GetProgressFromSearchRadiusInMiles(decimal searchRadiusInMiles)
		{
			switch (searchRadiusInMiles)
			{
				case 0.5m:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 5:
					return 4;
				case 10:
					return 5;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Progress is the index into the lookup list; the bar's Max keeps it inside the list.
		/// </summary>
		int GetNewListingsInDays(int progress)
		{
			return lookups.PropertyStatusDurationActiveNewLookups[progress].Value;
		}

		/// <summary>
		/// Finds the step whose lookup Value equals the stored days.
		/// </summary>
		int GetProgressFromNewListingsInDays(int newListingsInDays)
		{
			return lookups.PropertyStatusDurationActiveNewLookups.IndexOf(l => l.Value == newListingsInDays);
		}

		int GetRecentlyClosedInDays(int progress)
		{
			return lookups.PropertyStatusDurationRecentlyClosedLookups[progress].Value;
		}

		int GetProgressFromRecentlyClosedInDays(int recentlyClosedInDays)
		{
			return lookups.PropertyStatusDurationRecentlyClosedLookups.IndexOf(l => l.Value == recentlyClosedInDays);
		}

		/// <summary>
		/// Validation runs only when the override switch is on and the address text changed; the
		/// settings are then saved only from the success callback, so a location that cannot be
		/// validated blocks the whole save.
		/// </summary>
		public void Save()
		{
			if (view.FindViewById<CustomToggleSwitch>(Resource.Id.userSettingsOverrideLocationEnabled).Checked && overrideLocationIsDirty)
			{
				// Try to validate the location when the save button is pressed.
				SaveOverrideLocation(() =>
				{
					overrideLocationIsDirty = false;
					SaveUserSettings();
				});
			}
			else
			{
				SaveUserSettings();
			}
		}

		/// <summary>
		/// Turns the typed address into a stored address and coordinates. Empty or whitespace text
		/// clears all three and calls success at once. Otherwise a cancellable background task,
		/// shown with a waiting message, tries location suggestions first and then address
		/// standardization; success runs on that background thread and only when one of them yields
		/// a location.
		/// </summary>
		void SaveOverrideLocation(Action success)
		{
			var userQuery = view.FindViewById<EditText>(Resource.Id.userSettingsAddress).Text;

			if (!string.IsNullOrWhiteSpace(userQuery))
			{
				CancellationTokenSource cts = new CancellationTokenSource();
				ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
				{
					// The search is centred on the device position, or on the signed-in user's
					// centroid when no position is available.
					var userCentroid = GpsHelper.GetCurrentLocation(false) ?? AuthContext.SigninData.UserCentroid;
					var searches = await DataSdk.Places.GetLocationSuggestionsAsync(AuthContext.PropertyMode, userQuery, userCentroid.Latitude, userCentroid.Longitude, LocationSearchType.Property, cts.Token);

					if (searches != null && searches.Any())
					{
						// The first suggestion is taken as the match without asking the user.
						var matchingLocation = searches.First();
						settings.AmbientOverrideLocationAddress = matchingLocation.Description;
						settings.AmbientOverrideLocationLatitude = matchingLocation.Centroid.Latitude;
						settings.AmbientOverrideLocationLongitude = matchingLocation.Centroid.Longitude;
					}
					else
					{
						var input = new PropertyAddressStandardizationInputModel
						{
							Criteria = PropertySearchCriteriaBuilder.BuildForUserQuery(userQuery, true)
						};
						var searchResult = await DataSdk.PropertySearches.StandardizeUserQueryAsync(userCentroid.Latitude, userCentroid.Longitude, input, cts.Token);

						// Standardization counts only when it yields a single match with criteria;
						// its coordinates prefer the criteria's map centroid and otherwise use the
						// match's own centroid.
						if (searchResult.SingleMatch != null && searchResult.SingleMatchCriteria != null)
						{
							settings.AmbientOverrideLocationAddress = searchResult.SingleMatch.Description;
							settings.AmbientOverrideLocationLatitude = searchResult.SingleMatchCriteria.SearchArea?.MapCentroid?.Latitude ?? searchResult.SingleMatch.Centroid.Latitude;
							settings.AmbientOverrideLocationLongitude = searchResult.SingleMatchCriteria.SearchArea?.MapCentroid?.Longitude ?? searchResult.SingleMatch.Centroid.Longitude;
						}
						else
						{
							ApplicationContext.Activity.NotificationDialogBuilder().Warning("Unable to validate location", ToastLength.Short);
							// Returning here skips success, so nothing is saved and
							// overrideLocationIsDirty stays set.
							return;
						}
					}

					success();
				}, cts.Token)), "Validating location...", "Unable to validate location", cancellationTokenSource: cts);
			}
			else
			{
				settings.AmbientOverrideLocationAddress = null;
				settings.AmbientOverrideLocationLatitude = null;
				settings.AmbientOverrideLocationLongitude = null;
				success();
			}
		}

		/// <summary>
		/// Copies the switch states into settings first. If all three pages end up hidden, the
		/// search page is forced back on and made the default, and Populate redraws the switches to
		/// match. The saves then run in order on a background task behind a waiting message, and
		/// Saved runs only after all of them finish.
		/// </summary>
		void SaveUserSettings()
		{
			switches.ForEach(sw => sw.PopulateSettingFromSwitchView());

			if (!settings.AmbientSearchPageVisible && !settings.AmbientNearbyPropertiesPageVisible && !settings.AmbientLocalMarketDataPageVisible)
			{
				settings.AmbientSearchPageVisible = true;
				settings.AmbientDefaultPage = Shared.AmbientEnums.AmbientPage.Search;
				Populate(view);
			}

			ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
			{
				// The duration objects are put back into AuthContext before the server saves, so
				// the rest of the app sees the edited values.
				settings.SaveClientSettings();
				AuthContext.ResidentialPropertyStatusDurationSettings = residentialPropertyStatusDurationSettings;
				AuthContext.CommercialPropertyStatusDurationSettings = commercialPropertyStatusDurationSettings;
				await AuthContext.SaveUserSettingsAsync(settings.ServerSettings);
				// Residential is saved before commercial; each call sends recently-closed days,
				// new-listing days and the off-market days value, which this screen never edits.
				await DataSdk.Properties.SaveUserPropertyStatusDurationSettingsAsync(PropertyMode.Residential, residentialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays,
					residentialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays, residentialPropertyStatusDurationSettings.NoLongerOffMarketListingOrSaleAfterDays);
				await DataSdk.Properties.SaveUserPropertyStatusDurationSettingsAsync(PropertyMode.Commercial, commercialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays,
					commercialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays, commercialPropertyStatusDurationSettings.NoLongerOffMarketListingOrSaleAfterDays);
				Saved();
			})), "Saving user settings...", "Error saving user settings");
		}

		/// <summary>
		/// Refreshes the ambient screen so the new settings take effect; on phones the fragment is
		/// found by the AmbientFragment tag, on tablets by the composite fragment's tag, and a
		/// missing fragment is skipped.
		/// </summary>
		void Saved()
		{
			Activity activity = ApplicationContext.Activity;
			if (!ScreenHelper.IsTablet)
			{
				var ambientFragment = activity.FragmentManager.FindFragmentByTag(typeof(AmbientFragment).FullName) as AmbientFragmentBase;
				if (ambientFragment != null)
				{
					ambientFragment.ResetAndRefresh();
				}
			}
			else
			{
				var tabletAmbientFragment = activity.FragmentManager.FindFragmentByTag(typeof(TabletAmbientCompositeFragment).FullName) as TabletAmbientCompositeFragment;
				if (tabletAmbientFragment != null)
				{
					tabletAmbientFragment.RequeryData();
				}
			}

			ApplicationContext.Activity.NotificationDialogBuilder().Ok("Your user settings have been updated");
			IsDirty = false;

			// Most attributes record "True" when a setting differs from its default rather than
			// its value; the duration attributes record the raw days, and an unset duration gives
			// an empty string.
			ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent
			{
				Action = "User Settings Updated",
				Attributes = new Dictionary<string, string>
				{
					{ "Override Location Enabled", (!settings.IsDefaultValue<bool>("AmbientOverrideLocation")).ToString() },
					{ "Override Location", (!settings.IsDefaultValue<string>("AmbientOverrideLocationAddress")).ToString() },
					{ "Search Radius In Miles", (!settings.IsDefaultValue<double>("SearchRadiusInMiles")).ToString() },
					{ "New Listings In Days (Residential)", residentialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays.ToString() },
					{ "Recently Closed In Days (Residential)", residentialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays.ToString() },
					{ "New Listings In Days (Commercial)", commercialPropertyStatusDurationSettings.ActiveNewWithinDurationInDays.ToString() },
					{ "Recently Closed In Days (Commercial)", commercialPropertyStatusDurationSettings.RecentlyClosedWithinDurationInDays.ToString() },
					{ "Ambient Search Enabled", (!settings.IsDefaultValue<bool>("AmbientSearchPageVisible")).ToString() },
					{ "Ambient Location Market Data Enabled", (!settings.IsDefaultValue<bool>("AmbientLocalMarketDataPageVisible")).ToString() },
					{ "Ambient Nearby Properties Enabled", (!settings.IsDefaultValue<bool>("AmbientNearbyPropertiesPageVisible")).ToString() }
				}
			});
		}

		/// <summary>
		/// Re-reads the settings objects from AuthContext without touching the view; the screen
		/// shows them only after the next Populate.
		/// </summary>
		public void Refresh()
		{
			settings = AuthContext.Settings;
			residentialPropertyStatusDurationSettings = AuthContext.ResidentialPropertyStatusDurationSettings;
			commercialPropertyStatusDurationSettings = AuthContext.CommercialPropertyStatusDurationSettings;
		}
	}
}
