/*
 * Supplies the pages of a looping view pager from a list of visible pages derived from the user's
 * settings. A page's view is inflated, and its builder created, the first time its position is
 * asked for; after that the view is cached by page kind and reused. Update passes new data to
 * every builder created so far. NotifyDataSetChanged recomputes the visible pages before the pager
 * refreshes, so a change to UserSettings takes effect only after that call. The current page is
 * moved by looking up the pager inside the layout view given to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.ViewPager.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.AmbientEnums;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// The pages of the phone's home screen, as the user's settings show them: search, nearby properties and local market data.
    /// Each page is built once and brought up to date with the screen's data.
    /// </summary>
    public class AmbientPagerAdapter : ViewPagerAdapter
    {
        private readonly View layoutView;
        /// <summary>
        /// Keyed by page kind, not by position, so a page keeps its view when the visible list is
        /// reordered.
        /// </summary>
        private readonly Dictionary<AmbientPage, View> pageViews = new Dictionary<AmbientPage, View>();
        /// <summary>
        /// Holds builders only for pages built so far; a page built later gets the data stored at
        /// that time.
        /// </summary>
        private readonly Dictionary<AmbientPage, AmbientBuilderBase> builders = new Dictionary<AmbientPage, AmbientBuilderBase>();
        private AmbientFragmentBundle data;
        private List<AmbientPage> visiblePages;

        public AmbientPagerAdapter(View layoutView, AmbientFragmentBundle data)
        {
            this.layoutView = layoutView;
            this.data = data;

            UserSettings = AuthContext.Settings;
            // Computed once here; later settings changes are picked up only in
            // NotifyDataSetChanged.
            visiblePages = GetVisiblePages(UserSettings);
        }

        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// The builder of the search page, once that page is built.
        /// </summary>
        public AmbientSearchBuilder SearchBuilder { get; private set; }

        public override int Count => visiblePages.Count;

        /// <summary>
        /// The pages the user's settings show, in their order (the search page when none is).
        /// </summary>
        public static List<AmbientPage> GetVisiblePages()
        {
            return GetVisiblePages(AuthContext.Settings);
        }

        private static List<AmbientPage> GetVisiblePages(UserSettings settings)
        {
            var pages = new List<AmbientPage>();

            if (settings.AmbientSearchPageVisible)
                pages.Add(AmbientPage.Search);

            if (settings.AmbientNearbyPropertiesPageVisible)
                pages.Add(AmbientPage.NearbyProperties);

            if (settings.AmbientLocalMarketDataPageVisible)
                pages.Add(AmbientPage.MarketData);

            // Example: with all three flags false the list is just Search, so Count is never zero.
            if (!pages.Any())
                pages.Add(AmbientPage.Search);

            return pages;
        }

        public override View GetView(int position, ViewPager pager)
        {
            var page = visiblePages[position];

            // A cached view may still be attached from an earlier call, and Android throws when a
            // view with a parent is added again, so it is detached first.
            if (pageViews.TryGetValue(page, out var view))
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                return view;
            }

            view = CreatePage(page);
            pageViews[page] = view;
            return view;
        }

        private View CreatePage(AmbientPage page)
        {
            var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);

            switch (page)
            {
                case AmbientPage.NearbyProperties:
                {
                    var view = inflater.Inflate(Resource.Layout.ambient_page_nearby, null);
                    // Only the nearby page's builder also receives the outer layout view.
                    builders[page] = new AmbientSearchIndicatorBuilder(layoutView, view, data, RedirectPropertySearchCommand.Instance);
                    return view;
                }

                case AmbientPage.MarketData:
                {
                    var view = inflater.Inflate(Resource.Layout.ambient_page_market_data, null);
                    builders[page] = new AmbientIndicatorBuilder(view, data, RedirectPropertySearchCommand.Instance);
                    return view;
                }

                default:
                {
                    // The cast throws if the layout's root is not a ResizedRelativeLayout.
                    var view = (ResizedRelativeLayout)inflater.Inflate(Resource.Layout.ambient_page_search, null);
                    // SearchBuilder stays null until the search page is first built.
                    builders[page] = SearchBuilder = new AmbientSearchBuilder(view, data);
                    return view;
                }
            }
        }

        /// <summary>
        /// Shows the screen's new data on the pages built so far.
        /// </summary>
        public void Update(AmbientFragmentBundle data)
        {
            // Stored so that pages created after this call start from the new data.
            this.data = data;

            foreach (var builder in builders.Values)
            {
                builder.Update(data);
            }
        }

        /// <summary>
        /// Turns to the user's default page.
        /// </summary>
        public void ResetToDefaultPosition(bool smoothScroll)
        {
            // When UserSettings has been set to null, the current AuthContext settings are used
            // instead.
            UpdatePosition((UserSettings ?? AuthContext.Settings).AmbientDefaultPage, smoothScroll);
        }

        public void UpdatePosition(AmbientPage page, bool smoothScroll)
        {
            // A page that is not visible gives IndexOf -1, which is clamped to 0. Example: with
            // visible pages Nearby and MarketData, a Search default lands on index 0.
            SetCurrentItem(System.Math.Max(0, visiblePages.IndexOf(page)), smoothScroll);
        }

        public void UpdateVisibleItem(int index)
        {
            // Out-of-range indexes are ignored without moving the pager.
            if (index >= 0 && index < visiblePages.Count)
            {
                SetCurrentItem(index, false);
            }
        }

        public override void NotifyDataSetChanged()
        {
            visiblePages = GetVisiblePages(UserSettings ?? AuthContext.Settings);
            base.NotifyDataSetChanged();
        }

        private void SetCurrentItem(int index, bool smoothScroll)
        {
            // If the layout holds no pager with that id, nothing happens.
            layoutView.FindViewById<LoopViewPager>(Resource.Id.ambientViewPager)?.SetCurrentItem(index, smoothScroll);
        }
    }
}
