/*
 * Binds a recent-search model to a reusable list row using the view-holder pattern. On first use
 * of a row, PopulateRow looks up the child views, stores the holder in a view tag and wires the
 * edit-save click once. On every bind it stores the current model in a second tag, which the click
 * handler reads so a recycled row acts on the search it shows. Saving with a new name updates the
 * model and the row's description on the UI thread.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared.Sdk;
using System;

namespace ZENDENIX.Mobile.Droid
{
	public static class RecentHelper
	{
		public static SearchWithDetailsViewHolder PopulateRow(View view, RecentSearchViewModel search)
		{
			// A null row yields null, and nothing is bound.
			if (view == null)
			{
				return null;
			}

			var viewHolder = view.GetTag(Resource.Id.list_item_view_holder).UnWrap<SearchWithDetailsViewHolder>();

			// A missing holder means this row view has not been set up yet; later binds of the
			// same view skip this block.
			if (viewHolder == null)
			{
				viewHolder = new SearchWithDetailsViewHolder
				{
					SaveIcon = view.FindViewById<CachedImageView>(Resource.Id.list_item_save),
					SaveEditIcon = view.FindViewById<CachedImageView>(Resource.Id.list_item_save_edit),
					Type = view.FindViewById<TextView>(Resource.Id.list_item_type),
					Description = view.FindViewById<TextView>(Resource.Id.list_item_description),
					Date = view.FindViewById<TextView>(Resource.Id.list_item_date),
					SourceIcon = view.FindViewById<CachedImageView>(Resource.Id.list_item_source_icon),
					Border = view.FindViewById<CachedImageView>(Resource.Id.list_item_border)
				};

				view.SetTag(Resource.Id.list_item_view_holder, JavaObjectWrapper<SearchWithDetailsViewHolder>.Create(viewHolder));

				// The handler is attached only here, once per view, so rebinding a recycled row
				// does not stack click handlers.
				SetupEvents(view, viewHolder);
			}

			// The model tag is replaced on every bind, which is how the single click handler finds
			// the search currently shown.
			view.SetTag(Resource.Id.list_item_model, JavaObjectWrapper<RecentSearchViewModel>.Create(search));

			// The save and edit icons appear together, only for saved searches.
			viewHolder.SaveIcon.Visibility = viewHolder.SaveEditIcon.Visibility = search.IsSaved ? ViewStates.Visible : ViewStates.Gone;
			viewHolder.Type.Text = search.Type;
			// A user-given name takes priority over the generated description.
			viewHolder.Description.Text = !string.IsNullOrEmpty(search.UserDisplayName) ? search.UserDisplayName : search.Description;
			// The format is month/day/year with no leading zeros on month, day or hour, a 12-hour
			// clock and AM/PM.
			viewHolder.Date.Text = search.SearchDateTime.ToString("M/d/yyyy h:mm tt");

			return viewHolder;
		}

		private static void SetupEvents(View view, SearchWithDetailsViewHolder viewHolder)
		{
			viewHolder.SaveEditIcon.Click += (sender, e) =>
			{
				// The model comes from the tag rather than from PopulateRow's argument because the
				// row may have been rebound since the handler was attached.
				var search = view.GetTag(Resource.Id.list_item_model).UnWrap<RecentSearchViewModel>();
				SavedHelper.AddSearch(new PropertySearchCriteriaModel { SearchCriteriaId = search.SearchCriteriaId }, true, !string.IsNullOrEmpty(search.UserDisplayName) ? search.UserDisplayName : search.Description, (result) =>
				{
					search.UserDisplayName = result.UserDisplayName;
					// The callback may not run on the UI thread, so the label update is posted to
					// it.
					ApplicationContext.Activity.RunOnUi(() =>
					{
						viewHolder.Description.Text = !string.IsNullOrEmpty(search.UserDisplayName) ? search.UserDisplayName : search.Description;
					});
				});
			};
		}
	}

	/// <summary>
	/// Holds the child views of one recent-search row so they are looked up only once per view.
	/// </summary>
	public class SearchWithDetailsViewHolder
	{
		public CachedImageView Border { get; set; }
		public CachedImageView SaveIcon { get; set; }
		public CachedImageView SaveEditIcon { get; set; }
		public TextView Type { get; set; }
		public TextView Description { get; set; }
		public TextView Date { get; set; }
		public CachedImageView SourceIcon { get; set; }
	}
}
