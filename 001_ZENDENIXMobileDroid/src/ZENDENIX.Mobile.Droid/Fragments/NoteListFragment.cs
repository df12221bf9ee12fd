/*
 * Shows a property's notes as a list and lets the user add photo, voice memo or text notes or
 * switch to the report list. Its data tasks load the notes into the shared bundle, and `Display`
 * turns them into grouped rows. A notes-changed message clears the cached notes so that
 * `RefreshRequired` reports true again. The bundle is passed on unchanged when switching to
 * reports, so both screens see the same loaded data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class NoteListFragment : NoteReportListFragmentBase
	{
		override public void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The layout id and analytics view are set after `base.OnCreate`, overwriting anything
			// the base assigns there.
			this.layoutResourceId = Resource.Layout.note_list;
			analyticsView = Message.Analytics.Ui.NoteList;
		}

		public override void SubscribeToMessages()
		{
			base.SubscribeToMessages();
			Subscriptions.Add<FragmentRefreshMessage>((FragmentRefreshMessage m) => {
				// The handler only clears `data.Notes` and does not call `Refresh`, unlike the
				// report list's handler.
				if (m.Content == CommonEnums.RefreshType.NotesChanged) {
					data.Notes = null;
				}
			});
		}

		override protected void Initialize (Bundle savedInstanceState) {
			base.Initialize(savedInstanceState);

			// The address is computed once here and captured by all three click handlers.
			var address = AddressUtilities.FullAddress(data.Property);
			// The button ids do not match the note types they create: this one adds a Photo note
			// and the next adds a VoiceMemo.
			layoutView.FindViewById<DrawableButton>(Resource.Id.note_list_pva_btn).Click += (sender, e) => {
				NoteHelper.AddNote (data.Property.PropertyId, address, NoteType.Photo, this.PropertyMode, data.Source);
			};
			layoutView.FindViewById<DrawableButton>(Resource.Id.note_list_loan_btn).Click += (sender, e) => {
				NoteHelper.AddNote (data.Property.PropertyId, address, NoteType.VoiceMemo, this.PropertyMode, data.Source);
			};
			layoutView.FindViewById<DrawableButton> (Resource.Id.note_list_other_btn).Click += (sender, e) => {
				NoteHelper.AddNote (data.Property.PropertyId, address, NoteType.TextNote, this.PropertyMode, data.Source);
			};

			var reportsButton = layoutView.FindViewById<DrawableButton>(Resource.Id.note_report_switch_btn);
			reportsButton.Text = "Reports";
			if (ScreenHelper.IsTablet) {
				reportsButton.DrawableLeft = Resource.Drawable.Tablet_Tab_Reports_Normal;
				reportsButton.DrawableLeftPressed = Resource.Drawable.Tablet_Tab_Reports_Pressed;
			}
			reportsButton.Click += (sender, e)  => {
				// The same bundle object is handed to the report list, so notes already loaded
				// travel with it.
				var context = NavigationContext.Default(CommonEnums.FragmentTransitionStyle.SlideRight);
				context.Data.PutObject(EXTRA_DATA, data);
				NavigationHelper.Redirect<ReportListFragment>(context);
			};
		}

		override protected List<DataTask> BuildDataTasks()
		{
			var tasks = new List<DataTask>();

			// `GetPropertyNotesAsync` is called right away, so the request starts while the task
			// list is being built. `TaskFactory` only returns that running task.
			var notesTask = DataSdk.PropertyNotes.GetPropertyNotesAsync(data.Property.PropertyId, this.PropertyMode, this.cts.Token);
			tasks.Add(new DataTask {
				TaskFactory = () => notesTask,
				Success = () => { data.Notes = notesTask.Result != null ? notesTask.Result.Select(r => new PropertyNoteView(data.Property.PropertyId, r)).ToList() : null; }});

			return tasks;
		}

		/// <summary>
		/// Created on the first `Display` with notes and reused after that, so later loads only
		/// swap its results.
		/// </summary>
		private NoteListAdapter adapter = null;

		override protected void Display()
		{
			// Nothing is drawn while notes are unloaded or cleared; the previous list stays on
			// screen.
			if (data.Notes != null) {
				var viewData = PropertyNotesGroupView.Get(data.Property.PropertyId, data.Notes);
				if (adapter == null) {
					adapter = new NoteListAdapter (data.Property.PropertyId, viewData) { PropertyMode = this.PropertyMode };
					var listView = layoutView.FindViewById<ListView> (Resource.Id.noteListxxx);
					listView.Adapter = adapter;
				} else {
					adapter.UpdateResults (viewData);
				}
			}
		}

		override protected void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.SetCustomView(Resource.Layout.custom_action_bar_home);
			var textView = actionBar.CustomView.FindViewById<TextView>(Resource.Id.action_bar_home_txt);
			textView.SetTypeface(DefaultTypeface, TypefaceStyle.Normal);
			if (data.Property != null) {
				// For example "<b>Notes | 1 Main St,</b> Springfield, ST 00000": the street
				// address and "Notes" are bold and the city line is plain.
				textView.TextFormatted = ("<b>Notes | " + data.Property.StreetAddress + ",</b> " + data.Property.CityStateZip).ToHtml();
			}
		}

		override protected Boolean RefreshRequired
		{
			// True before any bundle exists or after a notes-changed message has cleared `Notes`.
			get { return data == null || data.Notes == null; }
		}
	}
}
