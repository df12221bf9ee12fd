/*
 * Lists the reports for the property in the shared bundle, and lets the user create a report,
 * switch back to notes or pull down to reload. A reports-changed message clears `data.Reports`
 * and, if this fragment is on top, reloads at once. Pull-to-refresh removes the cached report
 * entry first, so the next load does not reuse it. `Display` builds a new adapter every time it
 * runs, choosing a tablet or phone row layout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class ReportListFragment : NoteReportListFragmentBase
	{
		override public void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			this.layoutResourceId = Resource.Layout.report_list;
			analyticsView = Message.Analytics.Ui.ReportList;
		}

		public override void SubscribeToMessages()
		{
			base.SubscribeToMessages();
			Subscriptions.Add<FragmentRefreshMessage>((FragmentRefreshMessage m) => {
				if (m.Content == CommonEnums.RefreshType.ReportsChanged) {
					data.Reports = null;
					// Only the top fragment reloads now. Otherwise the cleared `Reports` makes
					// `RefreshRequired` true for later.
					if (IsTopFragment) Refresh();
				}
			});
		}

		override protected void Initialize (Bundle savedInstanceState) {
			base.Initialize(savedInstanceState);

			// Creating a report records the report list as its analytics source.
			layoutView.FindViewById<DrawableButton>(Resource.Id.report_list_report_btn).Click += (sender, e) => ReportHelper.CreateReport(data.Property, source: Message.Analytics.Ui.ReportList);

			var notesBtn = layoutView.FindViewById<DrawableButton>(Resource.Id.note_report_switch_btn);
			notesBtn.Text = "Notes";
			if (ScreenHelper.IsTablet) {
				notesBtn.DrawableLeft = Resource.Drawable.Tablet_Tab_Notes_Normal;
				notesBtn.DrawableLeftPressed = Resource.Drawable.Tablet_Tab_Notes_Pressed;
			}
			notesBtn.Click += (sender, e)  => {
				var context = NavigationContext.Default(CommonEnums.FragmentTransitionStyle.SlideRight);
				// Passes the same bundle back, so notes loaded earlier are kept.
				context.Data.PutObject(EXTRA_DATA, data);
				NavigationHelper.Redirect<NoteListFragment>(context);
			};
			SetupPullToRefresh(layoutView);
		}

		protected void SetupPullToRefresh(Android.Views.View view)
		{
			var swipeView = view.FindViewById<SwipeRefreshLayout>(Resource.Id.report_list_referesh_pulldown);
			swipeView.SetColorSchemeResources(
				Resource.Color.pull_to_refresh_1,
				Resource.Color.pull_to_refresh_2,
				Resource.Color.pull_to_refresh_3,
				Resource.Color.pull_to_refresh_4);
			swipeView.Refresh += (object sender, EventArgs e) =>  {
				// Removes the cache entry named after the report query before `Refresh`, so the
				// reload does not reuse the cached list.
				Cache.Remove("GetMyReportsByPropertyAsync", true);
				this.Refresh();
				// The spinner is hidden as soon as `Refresh()` returns; it is not tied to the data
				// tasks finishing.
				swipeView.Refreshing = false;
			};
		}

		protected override List<DataTask> BuildDataTasks()
		{
			var tasks = new List<DataTask>();

			// The request starts here, while the task list is built. The property mode is
			// converted to a report mode for the SDK call.
			var reportTask = ZENDENIX.Mobile.Shared.DataSdk.Reports.GetMyReportsByPropertyAsync(data.Property.PropertyId, PropertyMode.ToReportMode(), cts.Token);
			tasks.Add(new DataTask {
				TaskFactory = () => reportTask,
				Success = () => {
					// A null result keeps `Reports` null, so `RefreshRequired` stays true.
					data.Reports = reportTask.Result;
				}});

			return tasks;
		}

		override protected void Display()
		{
			if (data.Reports != null) {
				// A new adapter is built on every display. Tablets use `report_list_item` rows and
				// phones use `row_report`.
				var adapter = new ReportListAdapter(ScreenHelper.IsTablet ? Resource.Layout.report_list_item : Resource.Layout.row_report, data.Reports);
				var listView = layoutView.FindViewById<ListView>(Resource.Id.report_list_report_list);
				listView.Adapter = adapter;
			}
		}

		override protected void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.SetCustomView(Resource.Layout.custom_action_bar_home);
			var textView = actionBar.CustomView.FindViewById<TextView>(Resource.Id.action_bar_home_txt);
			textView.SetTypeface(DefaultTypeface, TypefaceStyle.Normal);
			if (data.Property != null) {
				textView.TextFormatted = ("<b>Reports | " + data.Property.StreetAddress + ",</b> " + data.Property.CityStateZip).ToHtml();
			}
		}

		override protected Boolean RefreshRequired
		{
			// True before a bundle exists or after `Reports` was cleared by a message.
			get { return data == null || data.Reports == null; }
		}
	}
}
