/*
 * Builds the grouped property-details screen for an Android expandable list: a header of basic
 * facts, a footer of buttons and one collapsible section per kind of property data that is
 * present. CreateGroups decides which sections exist and in what order, from the fragment bundle's
 * data. For each child row, the base adapter asks ReuseChildView whether a recycled view fits,
 * then calls CreateChildView for a new one, while UpdateChildView fills rows that carry per-row
 * content. Builders created along the way are kept in fields so that OnDestroy can dispose or
 * destroy them, together with the list, header and footer views, before the adapter disposes
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.PropertyDetailsEnums;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyDetailsListAdapter : BaseListExpandableAdapter<PropertyDetailsEnums.Section>
    {
        /// <summary>
        /// Wraps the fragment data together with the list, header and footer views, and is the
        /// argument handed to most section builders; OnDestroy sets it to null.
        /// </summary>
        private PropertyDetailsAdapterBundle bundle;
        /// <summary>
        /// The same fragment data the bundle was built from; CreateGroups returns no groups once
        /// OnDestroy has set this to null.
        /// </summary>
        private PropertyDetailsFragmentBundle data;

        private ButtonsBuilder buttonsBuilder;
        private BasicFactsBuilder basicFactsBuilder;
        private LocationDetailsBuilder locationDetailsBuilder;

        /// <summary>
        /// Collects every KeyValueBuilder made in CreateChildView, so that OnDestroy can call
        /// Destroy on each of them; the list only grows while the adapter lives.
        /// </summary>
        private List<KeyValueBuilder> keyValueBuilders = new List<KeyValueBuilder>();

        /// <summary>
        /// One instance each is shared by all child rows of its section, unlike the key/value
        /// builders, which are made per row.
        /// </summary>
        private PriorSalesTransactionsBuilder priorSalesTransactionsBuilder = new PriorSalesTransactionsBuilder();
        private SchoolsBuilder schoolsBuilder = new SchoolsBuilder();

        /// <summary>
        /// Runtime constructor for wrapping an existing Java peer; only the field initializers run,
        /// so bundle, data and the header builder stay null.
        /// </summary>
        protected PropertyDetailsListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Only this constructor sets ListView, FooterView and locationDetailsBuilder, which
        /// ExpandOrCollapseGroups, the footer's scroll action and LocationDetails rows need.
        /// </summary>
        public PropertyDetailsListAdapter(PropertyDetailsFragmentBundle data, ExpandableListView listView, View headerView, View footerView)
        {
            this.data = data;
            bundle = new PropertyDetailsAdapterBundle(data)
            {
                ListView = listView,
                HeaderView = headerView,
                FooterView = footerView
            };
            // The header builder is created here but draws nothing until CreateHeader or
            // CreatePhotoPager is called.
            basicFactsBuilder = new BasicFactsBuilder(bundle, headerView, "Property Details", false);
            locationDetailsBuilder = new LocationDetailsBuilder();
        }

        /// <summary>
        /// Header-only form: ListView, FooterView and locationDetailsBuilder stay null, so
        /// CreateFooter, ExpandOrCollapseGroups and LocationDetails children have no list or footer
        /// to work with.
        /// </summary>
        public PropertyDetailsListAdapter(PropertyDetailsFragmentBundle data, View headerView)
        {
            this.data = data;
            bundle = new PropertyDetailsAdapterBundle(data)
            {
                HeaderView = headerView
            };

            basicFactsBuilder = new BasicFactsBuilder(bundle, headerView, "Property Details", false);
        }

        /// <summary>
        /// Draws the basic-facts header into the view that was passed to the constructor.
        /// </summary>
        public void CreateHeader()
        {
            basicFactsBuilder.BuildForPropertyDetails();
        }

        /// <summary>
        /// Builds the footer buttons with an action that scrolls the list back to its first row;
        /// after this call Initialized becomes true and UpdateFooter may be used.
        /// </summary>
        public void CreateFooter()
        {
            buttonsBuilder = new ButtonsBuilder(bundle, bundle.FooterView, () =>
            {
                // Any failure in the scroll action, including the two explicit null checks below,
                // is wrapped in a further ForensicsException by the catch, so those checks end up
                // as the inner exception.
                try
                {
                    if (bundle == null)
                    {
                        throw new ForensicsException($"{nameof(PropertyDetailsListAdapter)} {nameof(CreateFooter)} ScrollToTop - {nameof(bundle)} is null");
                    }
                    else if (bundle.ListView == null)
                    {
                        throw new ForensicsException($"{nameof(PropertyDetailsListAdapter)} {nameof(CreateFooter)} ScrollToTop - bundle.ListView is null");
                    }

                    // Puts list position 0 at the very top with zero pixel offset, which also
                    // brings the header back into view.
                    bundle.ListView.SetSelectionFromTop(0, 0);
                }
                catch(Exception e)
                {
                    throw new ForensicsException($"{nameof(PropertyDetailsListAdapter)} {nameof(CreateFooter)} ScrollToTop Action Crash", e);
                }
            },
            false);
        }

        public void UpdateHeaderOverlay()
        {
            basicFactsBuilder.UpdateOverlay();
        }

        /// <summary>
        /// Needs CreateFooter to have run first, because buttonsBuilder is only assigned there.
        /// </summary>
        public void UpdateFooter()
        {
            buttonsBuilder.UpdateButtons();
        }

        /// <summary>
        /// Each section is added only when its data is present, and the order of the checks below
        /// is the order the sections are shown in; a null data field gives an empty list.
        /// </summary>
        protected override List<GroupHeader<PropertyDetailsEnums.Section>> CreateGroups()
        {
            List<GroupHeader<PropertyDetailsEnums.Section>> groups = new List<GroupHeader<PropertyDetailsEnums.Section>>();

            if (data == null)
            {
                return groups;
            }

            if (data.FullDetails.OpenHouses != null && data.FullDetails.OpenHouses.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.OpenHouseDetails, "Open Houses"));
            }

            if (PropertyUtilities.IsListed(data.Property) && data.FullDetails.ListingDetails != null)
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.ListingDetails, "Listing Details"));
            }

            if (data.FullDetails.ConfidentialListingData != null && data.FullDetails.ConfidentialListingData.Any())
            {
                // One more child than there are confidential fields, for example 5 fields give 6
                // children; ConfidentialFieldsBuilder receives every position, including the last
                // one. This group alone starts collapsed.
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.ConfidentialListingData, "Additional Information", data.FullDetails.ConfidentialListingData.Count + 1)
                {
                    IsExpandedDefault = false
                });
            }

            if (!string.IsNullOrEmpty(data.HeaderDetails.PublicRemarks))
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.Description, "Description"));
            }

            // Suites appear only for commercial properties, while Units appear for any mode that
            // has them.
            if (data.FullDetails.Suites != null && data.FullDetails.Suites.Any() && data.Property.PropertyMode == PropertyMode.Commercial)
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.Suites, "Suites"));
            }

            if (data.FullDetails.Units != null && data.FullDetails.Units.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.Units, "Units"));
            }

            if (data.Property.Centroid != null && data.FullDetails.LocationDetails != null)
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.LocationDetails, "Location Details"));
            }

            if (data.HomeownerFacts != null && data.HomeownerFacts.Any())
            {
                // The title depends on the property mode. One child per fact, plus one more when
                // tenant data exists: 3 facts with tenant data give 4 children, and position 3 is
                // built by HomeownerFactsBuilder.
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.HomeownerFacts,
                    data.Property.PropertyMode == PropertyMode.Residential ? "Homeowner Facts" : "Owner Facts", data.HomeownerFacts.Count + (data.FullDetails.HasTenantData ? 1 : 0)));
            }

            if (data.HomeFacts != null && (data.HomeFacts.HasPublicRecords || data.HomeFacts.HasListingRecords))
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.HomeFacts,
                           data.Property.PropertyMode == PropertyMode.Residential ? "Home Facts" : "Property Facts"));
            }

            if (data.Property.PropertyMode == PropertyMode.Residential && data.LeaseDetails != null && data.LeaseDetails.Any())
            {
                // Lease details and HOA info are shown only for residential properties, with one
                // key/value row per entry.
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.LeaseDetails, "Lease Details", data.LeaseDetails.Count));
            }

            if (data.Property.PropertyMode == PropertyMode.Residential && data.HomeownerAssociationInfo != null && data.HomeownerAssociationInfo.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.HomeownerAssociationInfo,
                    "Homeowners Association Info", data.HomeownerAssociationInfo.Count));
            }

            if (!string.IsNullOrEmpty(data.FullDetails.EstimatedHomeValuesChartUrl))
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.EstimatedHomeValues, "Median Estimated Home Value"));
            }

            if (data.FullDetails.PriceChangeHistory != null && data.FullDetails.PriceChangeHistory.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.PriceChangeHistory, "Price Change History"));
            }

            if (data.PriorSalesTransactions != null && 
                (data.PriorSalesTransactions.PublicRecords.Any() ||
                 data.PriorSalesTransactions.MlsRecords.Any()))
            {
                // Resets the prior-sales facet to the first key every time groups are built, so
                // the section opens on that facet. ElementAt throws if the faceted list has no
                // keys, and the check above needs both record lists to be non-null.
                var firstFacet = data.PriorSalesTransactions.ActiveFacetedList.Keys.ElementAt(0);
                data.PriorSalesTransactions.ActiveFacetedList.ActiveFacet = firstFacet;
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.PriorSalesTransactions, "Prior Sales Transactions"));
            }

            if ((data.SchoolsListing != null && data.SchoolsListing.Any()) ||
                ((data.SchoolsLocation != null && data.SchoolsLocation.Any())))
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.Schools, "Schools"));
            }

            if (data.PropertyMode == PropertyMode.Residential && !string.IsNullOrEmpty(data.FullDetails.AarpLivabilityIndexChartUrl))
            {
                // The title includes the property's zip code, and the section is only added in
                // residential mode.
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.AarpLivabilityIndex, $"AARP Livability™ Index for {data.Property.Zip()}"));
            }

            if (data.FullDetails.Rooms != null && data.FullDetails.Rooms.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.RoomDetails, "Room Details", data.FullDetails.Rooms.Count));
            }

            // The distressed, mortgage and tax sections each need at least one non-empty list, as
            // counted by ListsWithValuesCount.
            if (data.DistressedRecords != null && data.DistressedRecords.ListsWithValuesCount > 0)
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.DistressedInfo, "Distressed Info"));
            }

            if (data.FullDetails.InteriorFeatures != null && data.FullDetails.InteriorFeatures.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.InteriorFeatures, "Interior Features", data.InteriorFeatures.Count));
            }

            if (data.FullDetails.ExteriorFeatures != null && data.FullDetails.ExteriorFeatures.Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.ExteriorFeatures, "Exterior Features", data.ExteriorFeatures.Count));
            }

            if ((data.LegalDescriptions != null && data.LegalDescriptions.Any()) || 
                (data.FullDetails.LegalDescription != null && !string.IsNullOrEmpty(data.FullDetails.LegalDescription.PlatMapUrl)))
            {
                // The child count comes from LegalDescriptionRecordCount. The group is added
                // either for description records or for a plat map URL alone.
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.LegalDescription, "Legal Description", data.LegalDescriptionRecordCount));
            }

            if (data.MortgageRecords != null && data.MortgageRecords.ListsWithValuesCount > 0)
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.MortgageRecords, "Mortgage Records"));
            }

            if (data.TaxRecords != null && data.TaxRecords.ListsWithValuesCount > 0)
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.TaxInfo, "Tax Info"));
            }

            if (data.FullDetails.PlaceOverview != null && data.FullDetails.PlaceOverview.ChartEnumerator().Any())
            {
                groups.Add(new GroupHeader<PropertyDetailsEnums.Section>(PropertyDetailsEnums.Section.TradeAreaComparison, "How this Trade Area Compares"));
            }

            return groups;
        }

        /// <summary>
        /// A new group view is inflated on every call and convertView is not used, so each layout
        /// gets exactly one click handler attached below.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            GroupHeader<PropertyDetailsEnums.Section> group = GetGroupAt(groupPosition);
            GroupHeaderArgs args = new GroupHeaderArgs()
            {
                Title = group.Title,
                IsExpanded = isExpanded
            };

            // Only LocationDetails and Schools get their own header layouts, with the extra button
            // that the second switch wires up; other sections keep the default LayoutResourceId
            // passed to InflateGroupView.
            switch (group.Type)
            {
                case PropertyDetailsEnums.Section.LocationDetails:
                    args.LayoutResourceId = Resource.Layout.listitem_groupheadeviewmore;
                    break;
                case PropertyDetailsEnums.Section.Schools:
                    args.LayoutResourceId = Resource.Layout.listitem_groupheadeviewschools;
                    break;
                default:
                    break;
            }

            View layout = InflateGroupView(args);

            switch (group.Type)
            {
                case PropertyDetailsEnums.Section.LocationDetails:
                    DrawableButton btnLocationDetails = layout.FindViewById<DrawableButton>(Resource.Id.vgvm);

                    // Opens the map fragment for this property, passing it through the navigation
                    // context under the fragment_data key.
                    void btnLocationDetails_Click(object sender, EventArgs e)
                    {
                        NavigationContext navigationContext = NavigationContext.Default();
                        navigationContext.Data.PutObject("zendenix:fragment_data", new PropertyDetailsMapFragmentBundle() { Property = bundle.Data.Property });
                        NavigationHelper.Redirect<PropertyDetailsMapFragment>(navigationContext);
                    };

                    btnLocationDetails.Click += btnLocationDetails_Click;
                    break;
                case PropertyDetailsEnums.Section.Schools:
                    DrawableButton btnSchoolDetails = layout.FindViewById<DrawableButton>(Resource.Id.layout_header_rb);

                    // Flips the schools detail flag and refreshes the adapter, so this header is
                    // inflated again with the opposite button text and icon, and the school rows
                    // are redrawn.
                    void SchooloDetails_Click(object sender, EventArgs e)
                    {
                        data.ShowSchoolDetails = !data.ShowSchoolDetails;
                        NotifyDataSetChanged();
                    };

                    btnSchoolDetails.Click += SchooloDetails_Click;
                    btnSchoolDetails.Text = data.ShowSchoolDetails ? "Hide Details" : "Show Full Details";
                    btnSchoolDetails.DrawableRight = data.ShowSchoolDetails ? Resource.Drawable.ic_expand_less_24dp : Resource.Drawable.ic_expand_more_24dp;
                    // The schools toggle shows only while the group is expanded, and never on
                    // tablets.
                    btnSchoolDetails.Visibility = isExpanded && !ScreenHelper.IsTablet ? ViewStates.Visible : ViewStates.Gone;
                    break;
                default:
                    break;
            }

            return layout;
        }

        /// <summary>
        /// Applies each group's IsExpandedDefault to the list; with the current groups, that
        /// collapses only the Additional Information section. It needs the ListView from the
        /// four-argument constructor.
        /// </summary>
        public void ExpandOrCollapseGroups()
        {
            List<GroupHeader<Section>> groups = Groups;

            // The loop index doubles as the list's group position, which holds because Groups is
            // in display order.
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i].IsExpandedDefault) {
                    bundle.ListView.ExpandGroup(i);
                } else {
                    bundle.ListView.CollapseGroup(i);
                }
            }
        }

        /// <summary>
        /// Builds the group list again from the current data instead of reading Groups, so it also
        /// resets the prior-sales active facet as a side effect.
        /// </summary>
        public int GetGroupIndex(PropertyDetailsEnums.Section section)
        {
            return CreateGroups().IndexOf(g => g.Type == section);
        }

        /// <summary>
        /// A recycled row is reused only if its tag names the same section. Rows built without a
        /// tag, such as extra school rows and the plat map row, are never reused.
        /// </summary>
        protected override bool ReuseChildView(View convertView, int groupPosition, int childPosition)
        {
            GroupHeader<PropertyDetailsEnums.Section> group = GetGroupAt(groupPosition);
            Java.Lang.Object tag = convertView.GetTag(Resource.Id.tag_key);

            if (tag != null)
            {
                // The tag holds the section enum's name as a string, set in CreateChildView, so
                // the two are compared by name.
                if (group.Type.ToString() == tag.ToString())
                {
                    // Confidential rows are always rebuilt, even when the section matches, so each
                    // position gets a fresh view from ConfidentialFieldsBuilder.
                    return group.Type != PropertyDetailsEnums.Section.ConfidentialListingData;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the row's layout for its section; for several sections the per-row values are
        /// filled in afterwards by UpdateChildView.
        /// </summary>
        protected override View CreateChildView(int groupPosition, int childPosition)
        {
            GroupHeader<PropertyDetailsEnums.Section> group = GetGroupAt(groupPosition);
            View view = null;

            IAnalyticsService mAnalyticsService = ServiceLocator.Get<IAnalyticsService>();

            switch (group.Type)
            {
                case PropertyDetailsEnums.Section.ListingDetails:
                    view = ListingDetailsBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.Description:
                    view = DescriptionBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.LocationDetails:
                    view = locationDetailsBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.OpenHouseDetails:
                    view = OpenHouseBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.LeaseDetails:
                case PropertyDetailsEnums.Section.HomeownerAssociationInfo:
                case PropertyDetailsEnums.Section.InteriorFeatures:
                case PropertyDetailsEnums.Section.ExteriorFeatures:
                    // These four sections get an empty key/value row here, which UpdateChildView
                    // then fills from the matching list entry; the builder is tracked so that
                    // OnDestroy can destroy it.
                    KeyValueBuilder kvb = new KeyValueBuilder();
                    keyValueBuilders.Add(kvb);
                    view = kvb.Create();
                    break;
                case PropertyDetailsEnums.Section.HomeownerFacts:
                    // Positions below the fact count are ordinary key/value rows, and the single
                    // extra position for tenant data is built whole by HomeownerFactsBuilder.
                    if (childPosition < data.HomeownerFacts.Count)
                    {
                        KeyValueBuilder hfkvb = new KeyValueBuilder();
                        keyValueBuilders.Add(hfkvb);
                        view = hfkvb.Create();
                    }
                    else
                    {
                        HomeownerFactsBuilder builder = new HomeownerFactsBuilder();
                        view = builder.Create(data);
                    }
                    break;
                case PropertyDetailsEnums.Section.ConfidentialListingData:
                    view = ConfidentialFieldsBuilder.Create(bundle, childPosition);
                    break;
                case PropertyDetailsEnums.Section.HomeFacts:
                    HomeFactsBuilder hfb = new HomeFactsBuilder();

                    View mainLayout = hfb.Create(bundle.Data.Property, bundle.Data.HomeFacts, null);

                    view = mainLayout;
                    break;
                case PropertyDetailsEnums.Section.EstimatedHomeValues:
                    view = EstimatedHomeValuesBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.PriceChangeHistory:
                    view = PriceChangeHistoryBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.PriorSalesTransactions:
                    view = priorSalesTransactionsBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.Schools:
                    view = schoolsBuilder.Create(bundle, childPosition);
                    break;
                case PropertyDetailsEnums.Section.AarpLivabilityIndex:
                    view = AarpLivabilityIndexBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.Suites:
                    view = SuitesBuilder.Create(bundle);
                    break;
                case PropertyDetailsEnums.Section.Units:
                    view = UnitsBuilder.Create(bundle);
                    break;
                // Each record section becomes a pager over its record lists, made by a new
                // KeyValueBuilder that is tracked like the others.
                case PropertyDetailsEnums.Section.DistressedInfo:
                    KeyValueBuilder distressedKvb = new KeyValueBuilder();
                    keyValueBuilders.Add(distressedKvb);
                    view = distressedKvb.CreatePager(PropertyDetailsEnums.Section.DistressedInfo, data.DistressedRecords);
                    break;
                case PropertyDetailsEnums.Section.MortgageRecords:
                    KeyValueBuilder mortgageKvb = new KeyValueBuilder();
                    keyValueBuilders.Add(mortgageKvb);
                    view = mortgageKvb.CreatePager(PropertyDetailsEnums.Section.MortgageRecords, data.MortgageRecords);
                    break;
                case PropertyDetailsEnums.Section.TaxInfo:
                    KeyValueBuilder taxKvb = new KeyValueBuilder();
                    keyValueBuilders.Add(taxKvb);
                    view = taxKvb.CreatePager(PropertyDetailsEnums.Section.TaxInfo, data.TaxRecords);
                    break;
                case PropertyDetailsEnums.Section.RoomDetails:
                    view = RoomDetailsBuilder.Create();
                    break;
                case PropertyDetailsEnums.Section.LegalDescription:
                    view = LegalDescriptionBuilder.Create(bundle, childPosition);
                    break;
                case PropertyDetailsEnums.Section.TradeAreaComparison:
                    view = TradeAreaComparisonBuilder.Create(bundle);
                    break;
            }

            // The tag set here is what ReuseChildView compares against, so leaving it out stops
            // that row from ever being recycled.
            if (group.Type == PropertyDetailsEnums.Section.Schools)
            {
                // Only school rows below the count of schools from location are tagged; rows past
                // that count are always rebuilt.
                if (childPosition < data.FullDetails.SchoolsFromLocation.Count)
                {
                    view.SetTag(Resource.Id.tag_key, group.Type.ToString());
                }
            }
            else if (group.Type == PropertyDetailsEnums.Section.LegalDescription)
            {
                // Without a plat map link every row is tagged. With a link, rows at or beyond the
                // description count, which means the plat map row, stay untagged and are rebuilt
                // each time.
                if (!data.HasPlatMapLink || childPosition < data.LegalDescriptions.Count)
                {
                    view.SetTag(Resource.Id.tag_key, group.Type.ToString());
                }
            }
            else
            {
                view.SetTag(Resource.Id.tag_key, group.Type.ToString());
            }

            return view;
        }

        /// <summary>
        /// Fills rows that CreateChildView left generic or that change per position; sections not
        /// listed here get all their content when created.
        /// </summary>
        protected override void UpdateChildView(View view, int groupPosition, int childPosition)
        {
            Section section = GetGroupAt(groupPosition).Type;

            switch (section)
            {
                case PropertyDetailsEnums.Section.LeaseDetails:
                    var ld = data.LeaseDetails[childPosition];
                    // The last-row flag is true only at the final index, for example childPosition
                    // 3 when there are 4 leases.
                    KeyValueBuilder.Update(view, PropertyDetailsEnums.Section.LeaseDetails, ld, childPosition == (data.LeaseDetails.Count - 1));
                    break;
                case PropertyDetailsEnums.Section.HomeownerFacts:
                    // The guard skips the extra tenant row, which HomeownerFactsBuilder already
                    // filled when it was created; the last-row flag is only set for residential
                    // properties.
                    if (childPosition < data.HomeownerFacts.Count)
                    {
                        var hof = data.HomeownerFacts[childPosition];
                        KeyValueBuilder.Update(view, PropertyDetailsEnums.Section.HomeownerFacts, hof, 
                                               data.Property.PropertyMode == PropertyMode.Residential 
                                               && childPosition == (data.HomeownerFacts.Count - 1));
                    }
                    break;

                case PropertyDetailsEnums.Section.HomeownerAssociationInfo:
                    // Indexing by childPosition relies on the group count set in CreateGroups,
                    // which equals this list's length.
                    var hoa = data.HomeownerAssociationInfo[childPosition];
                    KeyValueBuilder.Update(view, PropertyDetailsEnums.Section.HomeownerFacts, hoa, childPosition == (data.HomeownerAssociationInfo.Count - 1));
                    break;
                case PropertyDetailsEnums.Section.InteriorFeatures:
                    var intf = data.InteriorFeatures[childPosition];
                    KeyValueBuilder.Update(view, PropertyDetailsEnums.Section.HomeownerFacts, intf, childPosition == (data.FullDetails.InteriorFeatures.Count - 1));
                    break;
                case PropertyDetailsEnums.Section.ExteriorFeatures:
                    var extf = data.ExteriorFeatures[childPosition];
                    KeyValueBuilder.Update(view, PropertyDetailsEnums.Section.HomeownerFacts, extf, childPosition == (data.FullDetails.ExteriorFeatures.Count - 1));
                    break;
                // The builders below fill the row from the bundle using only the child position.
                case PropertyDetailsEnums.Section.ConfidentialListingData:
                    ConfidentialFieldsBuilder.Update(bundle, view, childPosition);
                    break;
                case PropertyDetailsEnums.Section.Schools:
                    schoolsBuilder.Update(bundle, view, childPosition);
                    break;
                case PropertyDetailsEnums.Section.RoomDetails:
                    RoomDetailsBuilder.Update(bundle, view, childPosition);
                    break;
                case PropertyDetailsEnums.Section.LegalDescription:
                    LegalDescriptionBuilder.Update(bundle, view, childPosition);
                    break;
            }
        }

        /// <summary>
        /// Forwards to the header builder, which renders the photo pager in the requested display
        /// and view type.
        /// </summary>
        public void CreatePhotoPager(PropertyDetailsEnums.PhotoPagerDisplay pagerDisplay, bool showFullScreen, PhotoViewType currentViewType)
        {
            basicFactsBuilder.BuildPhotoPager(pagerDisplay, showFullScreen, currentViewType);
        }

        public PhotoViewType PhotoViewType
        {
            get
            {
                // Falls back to PhotoView when there is no header builder, for example after
                // OnDestroy has cleared it.
                return basicFactsBuilder == null ? PhotoViewType.PhotoView : basicFactsBuilder.PhotoViewType;
            }
        }

        /// <summary>
        /// The caller's cancellation source is passed straight through, so the caller can cancel
        /// the header's map-view check.
        /// </summary>
        public void CheckMapViewAvailability(CancellationTokenSource cts)
        {
            basicFactsBuilder.CheckMapViewAvailability(cts);
        }

        /// <summary>
        /// Tears down in order: base cleanup, then each builder, then the list's adapter and the
        /// views held in the bundle, then the data references, and finally this adapter itself.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (buttonsBuilder != null) {
                buttonsBuilder.Dispose();
                buttonsBuilder = null;
            }

            if (basicFactsBuilder != null) {
                basicFactsBuilder.Dispose();
                basicFactsBuilder = null;
            }

            if (locationDetailsBuilder != null) {
                locationDetailsBuilder.Dispose();
                locationDetailsBuilder = null;
            }

            if (keyValueBuilders != null && keyValueBuilders.Any()) {
                keyValueBuilders.ForEach(kvb => kvb.Destroy());
            }

            if (priorSalesTransactionsBuilder != null) {
                priorSalesTransactionsBuilder.Destroy();
            }

            // bundle is dereferenced here without a check, so this block needs a bundle that has
            // not yet been cleared by an earlier OnDestroy.
            if ( bundle.ListView != null) {
                if ( bundle.ListView.Adapter != null) {
                    bundle.ListView.Adapter.Dispose();
                }
                bundle.ListView.Dispose();
            }
            if ( bundle.HeaderView != null) {
                bundle.HeaderView.Dispose();
            }
            if ( bundle.FooterView != null) {
                bundle.FooterView.Dispose();
            }

            // With data null, any later CreateGroups call returns no groups.
            bundle = null;
            data = null;

            Dispose();
        }

        /// <summary>
        /// True once CreateFooter has built the footer, and false again after OnDestroy.
        /// </summary>
        public bool Initialized
        {
            get { return buttonsBuilder != null; }
        }
    }
}
