/*
 * Shows a list of recent property notes and opens the note list for the property behind a tapped
 * row. The base fragment drives the order: OnCreate makes sure a bundle exists, BuildDataTasks
 * fetches notes into data.Notes, and Display binds them to the list view. When a NotesChanged
 * message arrives, the handler clears data.Notes, which makes RefreshRequired true so the notes
 * are fetched again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using RefreshType = ZENDENIX.Mobile.Shared.CommonEnums.RefreshType;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class RecentNotesFragment : DataFragmentBase<RecentNotesFragmentBundle>
	{
		private ListView listView;

		public override void OnCreate(Bundle savedInstanceState)
		{
			// The bundle is created before base.OnCreate runs, and a bundle that is already set is
			// kept as it is.
			if (data == null)
			{
				data = new RecentNotesFragmentBundle();
			}
			base.OnCreate(savedInstanceState);
			layoutResourceId = 2131427560;
			analyticsView = "Recent Note List";
		}

		public override void SubscribeToMessages()
		{
			base.SubscribeToMessages();
			base.Subscriptions.Add<FragmentRefreshMessage>(delegate(FragmentRefreshMessage m)
			{
				if (m.Content == RefreshType.NotesChanged)
				{
					data.Notes = null;
				}
			});
		}

		protected override void Initialize(Bundle savedInstanceState)
		{
			listView = layoutView.FindViewById<ListView>(2131231638);
			listView.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs e)
			{
				// Ignores taps that arrive before the notes have loaded, and taps on positions
				// past the end of the list.
				if (data.Notes != null && e.Position < data.Notes.Count)
				{
					PropertyWithNotesViewModel recentNote = data.Notes[e.Position];
					RedirectToNoteList(recentNote);
				}
			};
		}

		protected override List<DataTask> BuildDataTasks()
		{
			List<DataTask> list = new List<DataTask>();
			// The call is made while the task list is built, and TaskFactory returns that same
			// task instead of starting a new one. The arguments 0 and 50 are passed unchanged.
			Task<PropertiesWithNotesViewModel> task = DataSdk.PropertyNotes.GetRecentPropertyNotesAsync(0, 50, base.PropertyMode, cts.Token);
			list.Add(new DataTask
			{
				TaskFactory = () => task,
				Success = delegate
				{
					// A null result leaves Notes null, so RefreshRequired stays true and Display
					// binds no adapter.
					data.Notes = ((task.Result != null) ? task.Result.Properties : null);
				}
			});
			return list;
		}

		protected override void Display()
		{
			if (data.Notes != null)
			{
				listView.Adapter = new RecentNoteListAdapter(2131427561, data.Notes);
			}
		}

		private void RedirectToNoteList(PropertyWithNotesViewModel recentNote)
		{
			PropertySearchResultView propertySearchResultView = recentNote.ToPropertySearchResultView();
			NavigationContext navigationContext = NavigationContext.Default();
			navigationContext.Data.PutObject(EXTRA_DATA, new NoteReportListFragmentBundle
			{
				Property = propertySearchResultView,
				Source = "Recent Notes"
			});
			NavigationHelper.Redirect<NoteListFragment>(navigationContext);
		}

		protected override void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.SetCustomView(2131427403);
			SetTitle("Recent Notes");
		}

		protected override bool RefreshRequired => data == null || data.Notes == null;

		public RecentNotesFragment()
		{
		}
	}
}
