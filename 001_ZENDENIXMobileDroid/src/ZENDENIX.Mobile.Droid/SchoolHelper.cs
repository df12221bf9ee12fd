/*
 * Binds one school view model onto a reusable row view and wires the row's buttons to navigation,
 * property search, report and phone actions. PopulateRow looks up a holder cached in the view's
 * tag. On first use it finds the child views, stores the holder in the tag and attaches click
 * handlers once through SetupEvents. On each later call it writes the current school into the tags
 * of the Navigate, Search and Report views, and the handlers read that tag when clicked, so they
 * act on whichever school was bound last. Each field's visibility depends on whether its data is
 * present, on the screen size and on the basic-fields flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class SchoolHelper
    {
        /// <summary>
        /// Returns the holder so callers can adjust the row further. The optional property is used
        /// only the first time a given view is populated, because the Search handler attached then
        /// captures it; later calls on the same recycled view with a different property do not
        /// change it.
        /// </summary>
        public static SchoolRowViewHolder PopulateRow(View view,
                    SchoolViewModel school,
                    bool showDivider = true,
                    bool onlyShowBasicFields = false, PropertySearchResultView property = null)
        {
            // The holder is cached in the view's tag, so the FindViewById lookups run once per
            // view instead of on every rebind.
            var viewHolder = view.GetTag((Resource.Id.id_tag_school_row_view_holder)).UnWrap<SchoolRowViewHolder>();

            if (viewHolder == null)
            {
                view.SetTag(Resource.Id.id_tag_school_row_view_holder, (viewHolder = new SchoolRowViewHolder
                {
                    Divider = view.FindViewById<CachedImageView>(Resource.Id.divider_school),
                    Navigate = view.FindViewById<TextView>(Resource.Id.school_tv_navigate),
                    Rating = view.FindViewById<CachedImageView>(Resource.Id.img_school_grade),
                    Name = view.FindViewById<TextView>(Resource.Id.school_tv_name),
                    Level = view.FindViewById<TextView>(Resource.Id.school_tv_level),
                    Type = view.FindViewById<TextView>(Resource.Id.school_tv_type),
                    GradesServed = view.FindViewById<TextView>(Resource.Id.school_tv_gradesServed),
                    District = view.FindViewById<TextView>(Resource.Id.school_tv_schoolDistrict),
                    Address1 = view.FindViewById<TextView>(Resource.Id.school_tv_address1),
                    Address2 = view.FindViewById<TextView>(Resource.Id.school_tv_address2),
                    Phone = view.FindViewById<TextView>(Resource.Id.school_tv_phone),
                    Placeholder = view.FindViewById<TextView>(Resource.Id.school_tv_placehoulder),
                    Search = view.FindViewById<DrawableButton>(Resource.Id.school_db_search),
                    Report = view.FindViewById<DrawableButton>(Resource.Id.school_db_report)
                }).Wrap());


                // Handlers are attached only on this first binding; attaching them on every rebind
                // would stack duplicate click handlers on a recycled view.
                SetupEvents(viewHolder,property);
            }

            if (viewHolder.Navigate != null)
            {
                // The click handlers read the school from this tag at click time, so rebinding the
                // row to another school retargets them without reattaching anything.
                viewHolder.Navigate.SetTag(Resource.Id.id_tag_school_model, school.Wrap());
                viewHolder.Navigate.Visibility = CanNavigateToSchool(school) ? ViewStates.Visible : ViewStates.Gone;
            }

            if (viewHolder.Placeholder != null)
            {
                // Invisible rather than Gone keeps the placeholder's space in the layout; only the
                // basic-fields branch below removes that space.
                viewHolder.Placeholder.Visibility = ViewStates.Invisible;
            }

            if (viewHolder.Search != null)
            {
                viewHolder.Search.SetTag(Resource.Id.id_tag_school_model, school.Wrap());
                viewHolder.Search.Visibility = CanSearchFromSchool(school) ? ViewStates.Visible : ViewStates.Gone;
            }

            if (viewHolder.Report != null)
            {
                viewHolder.Report.SetTag(Resource.Id.id_tag_school_model, school.Wrap());
                // The report button shows only in tax record mode, and its click handler checks
                // the same mode again.
                viewHolder.Report.Visibility = AuthContext.PropertyMode == PropertyMode.TaxRecord
                                                   ? ViewStates.Visible
                                                   : ViewStates.Gone;
            }

            if ((viewHolder.Divider != null))
            {
                viewHolder.Divider.Visibility = showDivider ? ViewStates.Visible : ViewStates.Gone;
            }

            // A grade with no matching drawable gives 0, which hides the rating image so the image
            // from a previous binding is not left on screen.
            var gradeImageResId = GetGradeImageResourceId(school.OverallGrade);
            if (gradeImageResId > 0)
            {
                viewHolder.Rating.SetImageResource(gradeImageResId);
            }

            viewHolder.Rating.Visibility = gradeImageResId > 0 ? ViewStates.Visible : ViewStates.Gone;

            viewHolder.Name.Text = school.SchoolName;

            // Every level description of the school is joined into one string with " | " between
            // entries.
            var schoolLevels = school.SchoolLevelDescriptions().Join(" | ");

            viewHolder.Level.TextFormatted = ("<b>Level:</b> " + schoolLevels).ToHtml();
            // The level text is still assigned when hidden; the line disappears only for the
            // Unknown and NotAssigned levels.
            viewHolder.Level.Visibility = (school.SchoolLevel == SchoolLevelFlag.Unknown || school.SchoolLevel == SchoolLevelFlag.NotAssigned) ? ViewStates.Gone: ViewStates.Visible;

            viewHolder.Type.TextFormatted = ("<b>Type:</b> " + school.SchoolType).ToHtml();
            viewHolder.Type.Visibility = school.SchoolType != SchoolType.NotAssigned ? ViewStates.Visible : ViewStates.Gone;

            viewHolder.GradesServed.TextFormatted = ("<b>Grades Served:</b> " + school.GradesServed).ToHtml();
            viewHolder.GradesServed.Visibility = !string.IsNullOrEmpty(school.GradesServed) ? ViewStates.Visible : ViewStates.Gone;

            viewHolder.District.SetKeyValue("<b>School District:</b> ", school.SchoolDistrictName);
            viewHolder.District.Visibility = !string.IsNullOrEmpty(school.SchoolDistrictName) ? ViewStates.Visible : ViewStates.Gone;

            var isTablet = ScreenHelper.IsTablet;
            // On tablets the full address goes on line one and line two is hidden. On phones the
            // street goes on line one and city/state/zip on line two. Line one's visibility
            // depends only on the street address, on either screen size.
            viewHolder.Address1.TextFormatted = ("<b>Address:</b> " + (isTablet ? school.FullAddress() : school.StreetAddress)).ToHtml();
            viewHolder.Address1.Visibility = !string.IsNullOrEmpty(school.StreetAddress) ? ViewStates.Visible : ViewStates.Gone;

            viewHolder.Address2.Text = school.CityStateZip();
            viewHolder.Address2.Visibility = !string.IsNullOrEmpty(school.CityStateZip()) && !isTablet ? ViewStates.Visible : ViewStates.Gone;

            var formatter = new PhoneNumberFormattingTextWatcher();
            // When there is no phone, the whole parent group of the phone text is hidden, not just
            // the text view.
            viewHolder.Phone.Text = formatter.Mask(formatter.Strip(school.Phone));

            (viewHolder.Phone.Parent as ViewGroup).Visibility = !string.IsNullOrEmpty(school.Phone) ? ViewStates.Visible : ViewStates.Gone;

            // Basic mode runs after the normal rules and overrides them. Divider, rating, name,
            // level, type and grades served keep the visibility computed above; everything else is
            // hidden.
            if (onlyShowBasicFields)
            {
                (viewHolder.Phone.Parent as ViewGroup).Visibility =
                viewHolder.Navigate.Visibility =
                viewHolder.Address2.Visibility =
                viewHolder.Address1.Visibility =
                viewHolder.District.Visibility = ViewStates.Gone;

                if (viewHolder.Placeholder != null)
                {
                    viewHolder.Placeholder.Visibility = ViewStates.Gone;
                }

                if (viewHolder.Search != null)
                {
                    viewHolder.Search.Visibility = ViewStates.Gone;
                }

                if (viewHolder.Report != null)
                {
                    viewHolder.Report.Visibility = ViewStates.Gone;
                }
            }

            return viewHolder;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "B-" returns grade_b_minus, while "b-", "F", an
        /// empty string or a null grade fall to default and return 0.
        /// </summary>
        private static int GetGradeImageResourceId(String grade)
        {
            switch (grade)
            {
                case "A+": return Resource.Drawable.grade_a_plus;
                case "A": return Resource.Drawable.grade_a;
                case "A-": return Resource.Drawable.grade_a_minus;
                case "B+": return Resource.Drawable.grade_b_plus;
                case "B": return Resource.Drawable.grade_b;
                case "B-": return Resource.Drawable.grade_b_minus;
                case "C+": return Resource.Drawable.grade_c_plus;
                case "C": return Resource.Drawable.grade_c;
                case "C-": return Resource.Drawable.grade_c_minus;
                case "D+": return Resource.Drawable.grade_d_plus;
                case "D": return Resource.Drawable.grade_d;
                case "D-": return Resource.Drawable.grade_d_minus;
                default: return 0;

            }
        }

        /// <summary>
        /// Each handler fetches its school from a view tag when clicked rather than capturing one
        /// now, so it stays correct after the row is rebound to other data.
        /// </summary>
        private static void SetupEvents(SchoolRowViewHolder viewHolder, PropertySearchResultView property=null)
        {
            if (viewHolder.Navigate != null)
            {
                viewHolder.Navigate.Click += (sender, e) =>
                {
                    var school = viewHolder.Navigate.GetTag(Resource.Id.id_tag_school_model).UnWrap<SchoolViewModel>();

                    // If no current location is available, the click does nothing.
                    var location = GpsHelper.GetCurrentLocation(true);
                    if (location != null)
                    {
                        PropertyActionHelper.Navigate(location, school.Centroid, school.FullAddress());
                    }
                };
            }

            if (viewHolder.Search != null)
            {
                viewHolder.Search.Click += (sender, e) =>
                {
                    var school = viewHolder.Search.GetTag(Resource.Id.id_tag_school_model).UnWrap<SchoolViewModel>();
                    // A school with a search place id searches with default criteria by that
                    // place. Otherwise it falls back to a radius search around the school's
                    // centroid, and PlaceId below is then null.
                    var criteria = school.SearchPlaceId() != null
                                   ? PropertySearchCriteriaBuilder.GetDefaultCriteria(true)
                                   : PropertySearchCriteriaBuilder.BuildForSearchByRadius(school.Centroid, null, null, true);
                    // The school comes first in the sticky results, followed by the property when
                    // one was given at first binding.
                    var stickyResults = new List<SearchResultView> { new SearchResultView(school) };
                    if(property!=null) stickyResults.Add(new SearchResultView(property));
                    var args = new PropertyResultsFragmentBundle
                    {
                        StickyResults = stickyResults,
                        OriginalSearchRequestArgs = new PropertySearchRequestArgs
                        {
                            Criteria = criteria,
                            PlaceId = school.SearchPlaceId()
                        }
                    };

                   RedirectPropertySearchCommand.Instance.SearchAsync(args);
                };
            }

            if (viewHolder.Report != null)
            {
                viewHolder.Report.Click += (sender, e) =>
                {
                    // The mode is checked again at click time, not only when the row was bound, so
                    // a mode change after binding stops the report.
                    if (AuthContext.PropertyMode != PropertyMode.TaxRecord)
                    {
                        return;
                    }

                    var school = viewHolder.Report.GetTag(Resource.Id.id_tag_school_model).UnWrap<SchoolViewModel>();

                    ReportHelper.CreateReport(school, "School Row");
                };
            }

            if(viewHolder.Phone != null)
            {
                viewHolder.Phone.Click += (sender, e) => { 
                    var school = viewHolder.Search.GetTag(Resource.Id.id_tag_school_model).UnWrap<SchoolViewModel>();
                    CallHelper.Call(school.Phone);
                };
            }
        }

        /// <summary>
        /// This mirrors the two branches of the Search handler: a place id or a centroid is enough.
        /// A null school gives false.
        /// </summary>
        public static bool CanSearchFromSchool(SchoolViewModel school)
        {
            return school != null && (school.SearchPlaceId() != null || school.Centroid != null);
        }

        public static bool CanNavigateToSchool(SchoolViewModel school)
        {
            return school != null && school.Centroid != null;
        }
    }

    /// <summary>
    /// Child views of one school row. PopulateRow checks Navigate, Placeholder, Search, Report and
    /// Divider for null before setting them, so layouts may omit those views.
    /// </summary>
    public class SchoolRowViewHolder
    {
        public CachedImageView Divider { get; set; }
        public CachedImageView Rating { get; set; }
        public TextView Navigate { get; set; }
        public TextView Name { get; set; }
        public TextView Level { get; set; }
        public TextView Type { get; set; }
        public TextView GradesServed { get; set; }
        public TextView District { get; set; }
        public TextView Address1 { get; set; }
        public TextView Address2 { get; set; }
        public TextView Phone { get; set; }
        public TextView Placeholder { get; set; }
        public DrawableButton Search { get; set; }
        public DrawableButton Report { get; set; }
        public Button ToggleDetails { get; set; }
    }
}
