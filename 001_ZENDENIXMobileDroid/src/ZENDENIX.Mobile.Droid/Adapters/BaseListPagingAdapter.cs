/*
 * Extends the list adapter with paging: items come from an IPagedSearchResults object, and while
 * more pages remain the list shows one extra row past the last item that loads the next page as
 * soon as it is bound. An optional header, built by CreateHeaderView, shows a title, subtitle,
 * result count and show-more button, and switches to a progress state while a page loads. Both the
 * button and the extra row run LoadNextPage on a background task. That task shows progress and
 * awaits the paging object, then Refresh posts to the UI thread to update the button and redraw
 * the list. Row kinds are told apart by a view-type tag set in CreateView and checked in
 * ReuseView.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public abstract class BaseListPagingAdapter<T> : BaseListAdapter<T>
    {
        protected IPagedSearchResults pagingResponse;
        protected int pagingHeaderResourceId;
        /// <summary>
        /// Layout that contains the list; it is searched for an optional OSMHeader view, which is
        /// hidden while loading and shown again with the results.
        /// </summary>
        protected View layoutView;
        protected View headerView;
        /// <summary>
        /// When false, the header is made invisible and an empty list draws a blank view instead of
        /// the no-results row.
        /// </summary>
        protected bool showContent = true;
        /// <summary>
        /// When false, GetCount never adds the loading row, so only the pages loaded so far are
        /// listed.
        /// </summary>
        protected bool pagingEnabled;
        private Button showMoreButton;

        public BaseListPagingAdapter(View layoutView, int rowResourceId, IPagedSearchResults pagingResponse, List<T> results, bool pagingEnabled = true) : base(rowResourceId, results)
        {
            this.layoutView = layoutView;
            this.pagingResponse = pagingResponse;
            this.pagingHeaderResourceId = Resource.Layout.list_header_row_with_paging;
            this.pagingEnabled = pagingEnabled;
        }

        public virtual View CreateHeaderView(string title = null, string subtitle = null)
        {
            // headerView is assigned before ShowOverlayResults runs, because that method returns
            // early while headerView is null.
            headerView = layoutInflater.Inflate(pagingHeaderResourceId, null);

            ShowOverlayResults(title, subtitle);

            showMoreButton = headerView.FindViewById<Button>(Resource.Id.ShowMoreButton);
            // The button is disabled at once so repeated taps cannot queue more loads. Refresh
            // re-enables it afterwards unless every page is loaded, on success and on failure
            // alike.
            showMoreButton.Click += (sender, e) =>
            {
                showMoreButton.Enabled = false;
                var cts = new CancellationTokenSource();
                TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    try
                    {
                        await LoadNextPage(cts.Token);
                        Refresh();
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is logged and toasted, and Refresh still runs so
                        // the button state and list are restored.
                        TaskActionsDroid.ProcessError(ex);
                        TaskActionsDroid.ToastError("Error retrieving next page of results");
                        Refresh();
                    }
                }, cts.Token));
            };

            return headerView;
        }

        public void ShowHeaderProgress()
        {
            // Posted to the UI thread because it is called from the background load; it needs
            // headerView to be set, which LoadNextPage checks first.
            ApplicationContext.Activity.RunOnUi(() =>
            {
                var osmHeader = layoutView.FindViewById<ViewGroup>(Resource.Id.OSMHeader);
                if (osmHeader != null)
                {
                    osmHeader.Visibility = ViewStates.Invisible;
                }

                headerView.FindViewById<TextView>(Resource.Id.Title).Text = "";
                headerView.FindViewById<TextView>(Resource.Id.TitleOverlay).Text = "";
                headerView.FindViewById<ViewGroup>(Resource.Id.HeaderOverlay).Visibility = ViewStates.Invisible;
                headerView.FindViewById<ViewGroup>(Resource.Id.HeaderProgressGroup).Visibility = ViewStates.Visible;
            });
        }

        public void ShowOverlayResults(string title, string subtitle = null)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (headerView == null)
                    return;

                var resultTitle = headerView.FindViewById<TextView>(Resource.Id.Title);
                var headerOverlay = headerView.FindViewById<ViewGroup>(Resource.Id.HeaderOverlay);
                var resultCount = headerView.FindViewById<TextView>(Resource.Id.ResultCount);
                var showMoreButton = headerView.FindViewById<Button>(Resource.Id.ShowMoreButton);
                var progressGroup = headerView.FindViewById<ViewGroup>(Resource.Id.HeaderProgressGroup);

                resultTitle.Text = title;
                var resultSubtitle = headerView.FindViewById<TextView>(Resource.Id.TitleOverlay);
                resultSubtitle.Text = subtitle;
                resultSubtitle.Visibility = !string.IsNullOrEmpty(resultSubtitle.Text) ? ViewStates.Visible : ViewStates.Gone;
                // An empty title hides the overlay but keeps its space, since Invisible is used
                // rather than Gone.
                headerOverlay.Visibility = !string.IsNullOrEmpty(title) ? ViewStates.Visible : ViewStates.Invisible;

                resultCount.Text = pagingResponse != null ? PropertySearchCriteriaUtilities.Format(pagingResponse.Paging, pagingResponse.ItemCount) : string.Empty;
                // More pages can be requested only when a paging object exists and reports that it
                // is not fully loaded.
                showMoreButton.Enabled = pagingResponse != null && !pagingResponse.FullyLoaded;
                progressGroup.Visibility = ViewStates.Gone;
                headerView.Visibility = showContent ? ViewStates.Visible : ViewStates.Invisible;

                var osmHeader = layoutView.FindViewById<ViewGroup>(Resource.Id.OSMHeader);
                if (osmHeader != null)
                {
                    osmHeader.Visibility = ViewStates.Visible;
                }
            });
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // GetCount here includes the loading row, so an empty list that still has pages to
            // load shows the loading row, not the placeholder. Example: ItemCount 0, not fully
            // loaded and paging enabled gives 1, and position 0 becomes the indicator.
            if (GetCount() == 0)
            {
                if (showContent)
                {
                    View noResultsView = layoutInflater.Inflate(Resource.Layout.empty_results_row, null);
                    noResultsView.FindViewById<TextView>(Resource.Id.Title).Text = noResultsMessage;

                    if (noResultsTip != null)
                    {
                        noResultsView.FindViewById<View>(Resource.Id.icon).Visibility = ViewStates.Visible;
                        noResultsView.FindViewById<TextView>(Resource.Id.Details).TextFormatted = noResultsTip;
                        noResultsView.FindViewById<TextView>(Resource.Id.Details).Visibility = ViewStates.Visible;
                    }

                    return noResultsView;
                }
                else
                {
                    // A blank view fills the one row that Count still reports, without showing the
                    // message.
                    return new View(ApplicationContext.Activity);
                }
            }
            else
            {
                T result;
                // The loading row sits one past the last item, so it has no item and gets the
                // default value of T.
                if (position >= results.Count)
                {
                    result = default(T);
                }
                else
                {
                    result = results[position];
                }

                var view = !ReuseView(convertView, result, position) ? CreateView(result, position, parent) : convertView;
                // Example: with 20 items loaded and more pending, positions 0 to 19 are records
                // bound by UpdateView. Position 20 is the loading indicator, and binding it starts
                // the next page load.
                switch (GetViewType(position))
                {
                    case UIEnums.ChildViewType.Record:
                        UpdateView(view, result, position, parent);
                        break;

                    case UIEnums.ChildViewType.LoadingIndicator:
                        // The load starts each time the loading row is bound. It runs in the
                        // background, so GetView returns the indicator immediately.
                        TaskActionsDroid.LogExceptions(Task.Run(async () =>
                        {
                            try
                            {
                                await LoadNextPage(CancellationToken.None);
                                ApplicationContext.Activity.RunOnUi(() =>
                                {
                                    if (showMoreButton != null)
                                    {
                                        showMoreButton.Enabled = !pagingResponse.FullyLoaded;
                                    }
                                });
                            }
                            catch (Exception ex)
                            {
                                TaskActionsDroid.ProcessError(ex);
                                TaskActionsDroid.ToastError("Error retrieving next page of results");
                                if (showMoreButton != null)
                                {
                                    showMoreButton.Enabled = !pagingResponse.FullyLoaded;
                                }
                            }
                        }));
                        break;
                }

                return view;
            }
        }

        protected override bool ReuseView(View convertView, T result, int position)
        {
            var viewType = GetViewType(position);
            // A recycled view is kept only when the type stored by CreateView matches this
            // position's type, so a loading row is never rebound as a record, nor the reverse.
            return convertView != null && viewType == convertView.GetTag(Resource.Id.viewholder).UnWrap<UIEnums.ChildViewType>();
        }

        protected override View CreateView(T result, int position, ViewGroup parent)
        {
            var view = (View)null;
            var viewType = GetViewType(position);
            switch (viewType)
            {
                case UIEnums.ChildViewType.Record:
                    view = layoutInflater.Inflate(rowResourceId, null);
                    break;

                case UIEnums.ChildViewType.LoadingIndicator:
                    view = layoutInflater.Inflate(Resource.Layout.list_loading_indicator, null);
                    break;
            }

            // Tags the view with its type for the check in ReuseView.
            view.SetTag(Resource.Id.viewholder, JavaObjectWrapper<UIEnums.ChildViewType>.Create(viewType));
            return view;
        }

        private async Task LoadNextPage(CancellationToken cancellationToken)
        {
            // The header is optional; without it no progress state is shown.
            if (headerView != null)
            {
                ShowHeaderProgress();
            }

            await pagingResponse.LoadNextPage(cancellationToken);
            Refresh();
        }

        protected virtual void Refresh()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (showMoreButton != null && pagingResponse != null)
                {
                    showMoreButton.Enabled = !pagingResponse.FullyLoaded;
                }

                // Notifies only while Handle.IsValid holds, since this runs after a background
                // load and the adapter may no longer be in use by then.
                if (Handle.IsValid())
                    NotifyDataSetChanged();
            });
        }

        private UIEnums.ChildViewType GetViewType(int position)
        {
            // Any position at or beyond ItemCount is the loading row; for example, with ItemCount
            // 20, position 20 is the indicator.
            if (position > pagingResponse.ItemCount - 1)
            {
                return UIEnums.ChildViewType.LoadingIndicator;
            }

            return UIEnums.ChildViewType.Record;
        }

        public override int GetCount()
        {
            if (pagingResponse == null)
                return 0;

            // One is added for the loading row only while paging is enabled and pages remain.
            // Example: 20 items not fully loaded gives 21; fully loaded gives 20.
            return pagingResponse.FullyLoaded || !pagingEnabled ? pagingResponse.ItemCount : pagingResponse.ItemCount + 1;
        }

        public View HeaderView
        {
            get
            {
                return headerView;
            }
        }
    }
}
