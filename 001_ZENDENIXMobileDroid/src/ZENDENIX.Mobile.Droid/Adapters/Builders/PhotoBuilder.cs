/*
 * Drives the photo header of a property details view. It switches the shared area between a photo
 * pager, an overhead view and a street view, and keeps the four toggle button images in step with
 * the view that is shown. The constructor finds the buttons and the pager in the header view,
 * creates the overhead and street view builders, and attaches the click handlers. The photo
 * buttons do nothing until BuildPhotoPager has created an adapter; that method replaces any
 * earlier adapter and then chooses the starting view. CurrentViewType holds the last view set by
 * UpdateVisibility, and Destroy disposes the owned views and builders and clears their references.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.PropertyDetailsEnums;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class PhotoBuilder
	{
		View headerView;
		PropertyDetailsAdapterBundle bundle;
		/// <summary>
		/// Set on each BuildPhotoPager call. While it is true, the photo buttons switch to the
		/// photo view but leave the pager layout as it is, and neither photo button image is shown
		/// as on.
		/// </summary>
		bool showFullScreen;
		/// <summary>
		/// Guards SetupButtonEvents so each button gets its click handler only once.
		/// </summary>
		bool attachedEvents;

		ViewPager photoPager;
		PhotoPagerAdapter photoAdapter;

		OverheadViewBuilder overheadViewBuilder;
		StreetViewBuilder streetViewBuilder;

		#region Buttons

		CachedImageView toggleStreetViewButton;
		CachedImageView toggleOverheadButton;
		CachedImageView toggleOnePhotoButton;
		CachedImageView toggleFourPhotosButton;

		#endregion

		public PhotoBuilder(PropertyDetailsAdapterBundle bundle, View headerView)
		{
			this.bundle = bundle;
			this.headerView = headerView;

			toggleStreetViewButton = headerView.FindViewById<CachedImageView>(Resource.Id.toggle_streetview_button);
			toggleOverheadButton = headerView.FindViewById<CachedImageView>(Resource.Id.toggle_overhead_view_button);
			toggleOnePhotoButton = headerView.FindViewById<CachedImageView>(Resource.Id.toggle_one_photo_button);
			toggleFourPhotosButton = headerView.FindViewById<CachedImageView>(Resource.Id.toggle_four_photo_button);
			photoPager = headerView.FindViewById<ViewPager>(Resource.Id.pager);
			overheadViewBuilder = new OverheadViewBuilder(bundle, headerView);
			streetViewBuilder = new StreetViewBuilder(bundle, headerView);

			SetupButtonEvents();
		}

		/// <summary>
		/// Both photo buttons bring back the photo view first if another view is shown, and only
		/// then change the pager layout. The overhead and street buttons delegate to their display
		/// routines; street view falls back to whatever view was current before the click.
		/// </summary>
		void SetupButtonEvents()
		{
			if (attachedEvents)
				return;
			attachedEvents = true;

			toggleOnePhotoButton.Click += (sender, e) =>
			{
				if (photoAdapter == null)
					return;
				if (CurrentViewType != PhotoViewType.PhotoView)
				{
					UpdateVisibility(PhotoViewType.PhotoView);
				}

				if (!showFullScreen)
					photoAdapter.ToggleDisplay(PhotoPagerDisplay.Single);
			};

			toggleFourPhotosButton.Click += (sender, e) =>
			{
				if (photoAdapter == null)
					return;
				if (CurrentViewType != PhotoViewType.PhotoView)
				{
					UpdateVisibility(PhotoViewType.PhotoView);
				}
				if (!showFullScreen)
					photoAdapter.ToggleDisplay(PhotoPagerDisplay.FourWay);
			};

			toggleOverheadButton.Click += (sender, e) =>
			{
				DisplayOverheadView();
			};

			toggleStreetViewButton.Click += (sender, e) =>
			{
				DisplayStreetView(CurrentViewType);
			};
		}

		/// <summary>
		/// Maps a requested view type to the routine that shows it. For street view it falls back
		/// to the overhead view and shows a failure notice. Any other value throws
		/// NotSupportedException.
		/// </summary>
		void UpdateViewType(PhotoViewType viewType)
		{
			switch (viewType)
			{
				case PhotoViewType.PhotoView:
					UpdateVisibility(PhotoViewType.PhotoView);
					break;

				case PhotoViewType.OverheadView:
					DisplayOverheadView();
					break;

				case PhotoViewType.StreetView:
					DisplayStreetView(PhotoViewType.OverheadView, true);
					break;

				default:
					throw new NotSupportedException("Unable to support photo view type {0}".WithFormat(viewType));
			}
		}

		/// <summary>
		/// Does nothing while the pager is null; otherwise it records the new type in
		/// CurrentViewType. It then makes exactly one of the pager, the overhead view or the street
		/// view visible and restyles the buttons. For an unknown type, CurrentViewType is still set
		/// before the throw.
		/// </summary>
		void UpdateVisibility(PhotoViewType viewType)
		{
			if (photoPager == null)
				return;

			CurrentViewType = viewType;
			switch (viewType)
			{
				case PhotoViewType.PhotoView:
					photoPager.IfValid(v => v.Visibility = ViewStates.Visible);
					overheadViewBuilder.UpdateVisibility(false);
					streetViewBuilder.UpdateVisibility(false);
					UpdatePagerVisibility(true);
					break;

				case PhotoViewType.OverheadView:
					photoPager.IfValid(v => v.Visibility = ViewStates.Gone);
					overheadViewBuilder.UpdateVisibility(true);
					streetViewBuilder.UpdateVisibility(false);
					UpdatePagerVisibility(false);
					break;

				case PhotoViewType.StreetView:
					photoPager.IfValid(v => v.Visibility = ViewStates.Gone);
					overheadViewBuilder.UpdateVisibility(false);
					streetViewBuilder.UpdateVisibility(true);
					UpdatePagerVisibility(false);
					break;

				default:
					throw new NotSupportedException("Unable to support photo view type {0}".WithFormat(viewType));
			}
			UpdateButtonStyles(viewType);
		}

		/// <summary>
		/// Enables or disables all four toggle buttons together. Street view loading uses it
		/// through its first callback.
		/// </summary>
		void UpdateButtonsEnabled(bool enabled)
        {
            toggleOnePhotoButton.Enabled = toggleFourPhotosButton.Enabled = enabled;
			toggleStreetViewButton.Enabled = toggleOverheadButton.Enabled = enabled;
        }

		/// <summary>
		/// Each case turns on only the image of the active view. The photo button images change
		/// only once an adapter exists. Any exception from setting images goes to ProcessError
		/// instead of propagating.
		/// </summary>
		void UpdateButtonStyles(PhotoViewType viewType)
		{
			try
			{
				switch (viewType)
				{
					case PhotoViewType.PhotoView:
						toggleStreetViewButton.SetImageResource(Resource.Drawable.property_details_streetview_off);
						toggleOverheadButton.SetImageResource(Resource.Drawable.property_details_overhead_off);
						if (photoAdapter != null)
						{
							// Example: with Display Single and showFullScreen false, the one-photo
							// image is on and the four-photo image is off; with showFullScreen
							// true, both are off.
							toggleOnePhotoButton.SetImageResource(photoAdapter.Display == PhotoPagerDisplay.Single && !showFullScreen
																  ? Resource.Drawable.property_details_one_photo_on
																  : Resource.Drawable.property_details_one_photo_off);
							toggleFourPhotosButton.SetImageResource(photoAdapter.Display == PhotoPagerDisplay.FourWay && !showFullScreen
																    ? Resource.Drawable.property_details_four_photos_on
																    : Resource.Drawable.property_details_four_photos_off);
						}
						break;

					case PhotoViewType.OverheadView:
						toggleStreetViewButton.SetImageResource(Resource.Drawable.property_details_streetview_off);
						toggleOverheadButton.SetImageResource(Resource.Drawable.property_details_overhead_on);
						if (photoAdapter != null)
						{
							toggleOnePhotoButton.SetImageResource(Resource.Drawable.property_details_one_photo_off);
							toggleFourPhotosButton.SetImageResource(Resource.Drawable.property_details_four_photos_off);
						}
						break;

					case PhotoViewType.StreetView:
						toggleStreetViewButton.SetImageResource(Resource.Drawable.property_details_streetview_on);
						toggleOverheadButton.SetImageResource(Resource.Drawable.property_details_overhead_off);
						if (photoAdapter != null)
						{
							toggleOnePhotoButton.SetImageResource(Resource.Drawable.property_details_one_photo_off);
							toggleFourPhotosButton.SetImageResource(Resource.Drawable.property_details_four_photos_off);
						}
						break;
				}
			}
			catch (Exception e)
			{
				e.ProcessError();
			}
		}

		/// <summary>
		/// Hides only the street view button; the other buttons keep their state.
		/// </summary>
		public void ResetVisibility()
		{
			toggleStreetViewButton.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Resets the overhead builder and shows the overhead button on every call. With images, it
		/// rebuilds the pager adapter and goes to the requested view. Without images, it hides the
		/// photo buttons and uses overhead or street view.
		/// </summary>
		public void BuildPhotoPager(PhotoPagerDisplay photoPagerDisplay, bool showFullScreen, PhotoViewType viewType = PhotoViewType.PhotoView, bool isMiniDetails = false)
		{
			this.showFullScreen = showFullScreen;
			overheadViewBuilder.Reset();
			toggleOverheadButton.Visibility = ViewStates.Visible;

			PropertySearchResultView result = bundle.Data.Property;
			if (result.ImageUrls != null && result.ImageUrls.Any())
			{
				toggleOnePhotoButton.Visibility = toggleFourPhotosButton.Visibility = ViewStates.Visible;

				if (photoAdapter != null)
				{
					// The earlier adapter is destroyed before its replacement is created. A
					// garbage collection is then requested five seconds later on a background
					// task, and exceptions from that task are logged.
					photoAdapter.Destroy(false);
					photoAdapter = null;

					Task.Run(async () =>
					{
						await Task.Delay(5.Seconds());
						System.GC.Collect();
					}).LogExceptions();
				}

				photoPager.Adapter = photoAdapter = new PhotoPagerAdapter(headerView, photoPager, result, photoPagerDisplay, isMiniDetails);
				// Asks the parent not to intercept touches so that swipes stay with the pager.
				// Handled stays false so the pager still handles the event itself.
				photoPager.Touch += (sender, e) =>
				{
					photoPager.Parent.RequestDisallowInterceptTouchEvent(true);
					e.Handled = false;
				};
				// Sets the starting page before the view type is applied.
				photoAdapter.SetDefaultItemPosition();
				UpdateViewType(viewType);
			}
			else
			{
				toggleOnePhotoButton.Visibility = toggleFourPhotosButton.Visibility = ViewStates.Gone;
				if (viewType == PhotoViewType.OverheadView)
				{
					UpdateViewType(viewType);
				}
				else
				{
					// Any requested type other than overhead ends in street view here, and a
					// failure silently falls back to the overhead view.
					DisplayStreetView(PhotoViewType.OverheadView, false);
				}
			}
		}

		void UpdatePagerVisibility(bool visible)
		{
			if (photoAdapter != null)
			{
				photoAdapter.UpdatePagerVisibility(visible);
			}
		}

		/// <summary>
		/// Returns Single when there is no pager or no adapter. Otherwise it reads Display from the
		/// adapter, cast to PhotoPagerAdapter.
		/// </summary>
		public PhotoPagerDisplay PhotoPagerDisplay
		{
			get
			{
				if (photoPager == null || photoPager.Adapter == null)
					return PhotoPagerDisplay.Single;
				return (photoPager.Adapter as PhotoPagerAdapter).Display;
			}
		}

		/// <summary>
		/// Each call sends a "Property Overhead View Viewed" analytics event after the view is
		/// shown.
		/// </summary>
		void DisplayOverheadView()
		{
			if (overheadViewBuilder == null)
				return;

			UpdateVisibility(PhotoViewType.OverheadView);
			overheadViewBuilder.Display();
			ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Overhead View Viewed"), true);
		}

		/// <summary>
		/// The overhead button is shown only when the property has a centroid. The street view
		/// button starts hidden and is shown only if the availability check calls back; the token
		/// source is passed on to that check.
		/// </summary>
		public void CheckMapViewAvailability(CancellationTokenSource cts)
		{
			GeoPointModel center = bundle.Data.Property.Centroid;
			toggleOverheadButton.Visibility = center != null ? ViewStates.Visible : ViewStates.Gone;
			toggleStreetViewButton.Visibility = ViewStates.Gone;

			if (center != null)
			{
				// Get streetview availability
				streetViewBuilder.CheckStreetViewAvailability(cts, () =>
				{
					toggleStreetViewButton.Visibility = ViewStates.Visible;
				});
			}
		}

		/// <summary>
		/// Shows the street view area at once, before loading ends. The first callback enables or
		/// disables the buttons. The second reverts on the UI thread to the photo or overhead view;
		/// any other fallback value leaves street view shown. It also shows a short notice when
		/// notifyFailure is true.
		/// </summary>
		void DisplayStreetView(PhotoViewType fallbackViewType, bool notifyFailure = true)
		{
			UpdateVisibility(PhotoViewType.StreetView);
			streetViewBuilder.Display(enabled =>
			{
				UpdateButtonsEnabled(enabled);
			}, () =>
			{
				// StreetView failed to load so revert to the fallback view
				ApplicationContext.Activity.RunOnUi(() =>
				{
					switch (fallbackViewType)
					{
						case PhotoViewType.PhotoView:
							UpdateVisibility(fallbackViewType);
							break;

						case PhotoViewType.OverheadView:
							DisplayOverheadView();
							break;
					}
				});
			
				if (notifyFailure)
				{
					ApplicationContext.Activity.NotificationDialogBuilder().Ok(Resource.Drawable.information, Resource.String.unable_to_display_streetview, ToastLength.Short);
				}
			});
		}

		/// <summary>
		/// Only UpdateVisibility sets this value.
		/// </summary>
		public PhotoViewType CurrentViewType
		{
			get;
			private set;
		}

		/// <summary>
		/// Each reference is cleared after it is disposed, so a repeated call skips what is already
		/// gone. The bundle is dropped but not disposed.
		/// </summary>
		public void Destroy()
		{
			if (photoAdapter != null)
			{
				photoAdapter.Dispose();
				photoAdapter = null;
			}

			if (photoPager != null)
			{
				photoPager.Dispose();
				photoPager = null;
			}

			if (overheadViewBuilder != null)
			{
				overheadViewBuilder.Dispose();
				overheadViewBuilder = null;
			}

            if (streetViewBuilder != null)
			{
				streetViewBuilder.Destroy();
				streetViewBuilder = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			bundle = null;
		}
	}
}
