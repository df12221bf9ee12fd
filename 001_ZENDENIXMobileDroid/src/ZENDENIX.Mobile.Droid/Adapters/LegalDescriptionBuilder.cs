/*
 * Builds the rows of the legal description section: one row per legal description and, when the
 * data has a plat map link, one extra final row holding a download button. Create chooses the
 * layout by position and wires the button. Update fills only the description rows through
 * KeyValueBuilder and leaves the plat map row as Create made it.
 */
using Android.Views;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using System;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class LegalDescriptionBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle, int childPosition)
        {
            var data = bundle.Data;

            var layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            View view = null;
            // With 3 descriptions and a plat map link, children 0–2 are description rows and child
            // 3 is the download row. Without a link, every child is a description row.
            if (!data.HasPlatMapLink || childPosition < data.LegalDescriptions.Count)
            {
                view = layoutInflater.Inflate(Resource.Layout.include_legal_description_row, null);
            }
            else
            {
                view = layoutInflater.Inflate(Resource.Layout.include_plat_map_download_row, null);
                SetupEvents(data, view);
            }

            return view;
        }

        private static void SetupEvents(PropertyDetailsFragmentBundle data, View view)
        {
            var downloadButton = view.FindViewById<DrawableButton>(Resource.Id.downloadButton);
            // The address and URL are stored in PermissionRequestData before the permission check,
            // so they are kept even when the check fails and this handler returns without
            // downloading.
            downloadButton.Click += (sender, e) =>
            {
                PermissionRequestData.PropertyAddress = data.Property.StreetAddress;
                PermissionRequestData.PlatMapUrl = data.FullDetails.LegalDescription.PlatMapDownloadLink();

                var hasPermission = PermissionHelper.Check(new[] { Android.Manifest.Permission.WriteExternalStorage }, 522,
                    Resource.String.permission_android_write_external_store_plat_map, true);

                // Without write permission nothing is downloaded, and the analytics event is
                // recorded only after a download has been started.
                if (!hasPermission) return;

                PropertyActionHelper.DownloadPlatMap(data.Property.StreetAddress, PermissionRequestData.PlatMapUrl);
                ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Plat Map Viewed"), true);
            };
        }

        public static void Update(PropertyDetailsAdapterBundle bundle, View view, int childPosition)
        {
            var data = bundle.Data;
            var hasPlatMapLink = data.HasPlatMapLink;
            if (!hasPlatMapLink || childPosition < data.LegalDescriptions.Count)
            {
                var row = data.LegalDescriptions[childPosition];
                // A description row counts as last only when no plat map row follows it.
                var lastPosition = !hasPlatMapLink && childPosition == data.LegalDescriptions.Count - 1;
                KeyValueBuilder.Update(view, PropertyDetailsEnums.Section.LegalDescription, row, lastPosition);
            }
        }
    }
}
