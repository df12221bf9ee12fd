/*
 * Builds the settings view that shows a user's listing sources. Create inflates the layout once
 * and wires the checkbox. Populate fills a new SignupContext from the current profile, hands it to
 * a SignupStep3Builder and sets the initial visibility. The step 3 builder receives
 * UpdateVisibility as its callback, so Populate and that builder apply the same visibility rules.
 * UpdateVisibility reads the view field that Create assigns, so Create has to run before Populate.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ProfileModel = ZENDENIX.Mobile.Shared.Sdk.ProfileModel;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ListingSourcesViewBuilder : SettingsViewBuilderBase
    {
        private SignupContext data;
        private SignupStep3Builder step3Builder;

        public ListingSourcesViewBuilder()
        {
            data = new SignupContext();
        }

        public View Create()
        {
            // Inflation happens only on the first call; later calls return the same view with its
            // handler already attached, so the handler is added once.
            if (view == null)
            {
                var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
                view         = inflater.Inflate(Resource.Layout.listing_sources_view, null);
                view.FindViewById<CheckBox>(Resource.Id.signupMyListingsCheckbox).CheckedChange += (sender, e) =>
                {
                    // Checked shows the text under the checkbox and hides the move-later container
                    // and link point; unchecked does the reverse. The chained assignment gives the
                    // container and the link point the same visibility.
                    view.FindViewById<TextView>(Resource.Id.retsCheckboxText).Visibility = e.IsChecked ? ViewStates.Visible : ViewStates.Gone;
                    view.FindViewById<ViewGroup>(Resource.Id.signupMoveLaterContainer).Visibility =
                    view.FindViewById<CachedImageView>(Resource.Id.updateMyListingLinkPoint).Visibility = !e.IsChecked ? ViewStates.Visible : ViewStates.Gone;
                };
            }
            return view;
        }

        public void Populate(View view)
        {
            var profile              = AuthContext.Profile.DeepClone();
            // Each org agent becomes one ListingSource holding its org name, status and id plus
            // the agent flags. A profile without OrgAgents yields an empty list rather than null,
            // so code that reads Step3.ListingSources gets an empty list.
            data.Step3.ListingSources = profile.OrgAgents != null ? profile.OrgAgents.Select(oa => new ListingSource
                {
                    Organization = new ZENDENIX.Mobile.Shared.Sdk.OrgLookupViewModel
                    {
                        Name       = oa.OrgName,
                        StatusType = oa.OrgStatusType,
                        OrgId      = oa.OrgId
                    },
                    AgentId          = oa.AgentId,
                    IsPreferred      = oa.IsPreferred,
                    IsAdminOverride  = oa.IsAdminOverride
                }).ToList()
                                              : new System.Collections.Generic.List<ListingSource>();
            data.Step1.NrdsId        = profile.NrdsId.ToString();
            data.Step1.LastName      = profile.LastName;

            // The step 3 builder is recreated on every Populate call, with this context and
            // UpdateVisibility as its callback.
            step3Builder = new SignupStep3Builder(ApplicationContext.Activity, view, data, UpdateVisibility);
            step3Builder.Init();
            UpdateVisibility(profile.OrgAgents != null && profile.OrgAgents.Any());
        }

        private void UpdateVisibility(bool hasListingSources)
        {
            // With no sources, the signup checkbox container shows and the move-later container
            // and link point hide; with sources, the reverse.
            view.FindViewById<ViewGroup>(Resource.Id.signupMyListingsContainer).Visibility = !hasListingSources ? ViewStates.Visible : ViewStates.Gone;
            view.FindViewById<ViewGroup>(Resource.Id.signupMoveLaterContainer).Visibility =
            view.FindViewById<CachedImageView>(Resource.Id.updateMyListingLinkPoint).Visibility = hasListingSources ? ViewStates.Visible : ViewStates.Gone;
            if (!hasListingSources)
            {
                // If the box was unchecked, this fires the CheckedChange handler from Create,
                // which shows the text under the checkbox and again hides the same two elements.
                view.FindViewById<CheckBox>(Resource.Id.signupMyListingsCheckbox).Checked = true;
            }
        }
    }
}
