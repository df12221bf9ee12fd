/*
 * Holds the shared state and actions for note editing screens. NoteFormFragmentBundle carries the
 * property id, the note being edited or a list of notes, and photo options, and it works out add
 * versus edit from whether any note already has a positive id. NoteFormFragmentBase gives
 * subclasses SaveNote, which sends data.Note to the server through a DataTask and goes back on
 * success, and Cancel, which leaves the form.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Exception = System.Exception;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// IsEdit evaluates as (Note set with NoteId &gt; 0) || (any Notes entry with id &gt; 0),
    /// because &amp;&amp; binds tighter than ||. For example, a Note whose NoteId is null plus a
    /// Notes entry with id 7 gives IsEdit true and IsAdd false.
    /// </summary>
    public class NoteFormFragmentBundle : FragmentBundle
    {
        public string Source { get; set; }
        public System.Guid BatchId { get; set; }
        public int PropertyId { get; set; }
        public PropertyNoteView Note { get; set; }
        /// <summary>
        /// Starts empty and has a private setter, so IsEdit can call Any on it without a null
        /// check.
        /// </summary>
        public List<PropertyNoteView> Notes { get; private set; } = new List<PropertyNoteView>();
        public string PhotoFilePath { get; set; }
        public bool ShowAnotherCameraPhotoDialog { get; set; }

        /// <summary>
        /// Does note have an id. Will return false if there are no notes assigned to this fragment.
        /// </summary>
        public bool IsEdit => Note != null && Note.NoteId > 0 || Notes.Any( n => n.NoteId.GetValueOrDefault() > 0 );

        /// <summary>
        /// Opposite of IsEdit.
        /// </summary>
        public bool IsAdd => !IsEdit;
    }

    public abstract class NoteFormFragmentBase : DataFragmentBase<NoteFormFragmentBundle>
    {
        #region Local Methods

        /// <summary>
        /// save to server
        /// </summary>
        protected void SaveNote()
        {
            // TaskFactory reads data.Note only when the task runs, so data.Note must be set by
            // then.
            var task = new DataTask
            {
                TaskFactory = () =>
                {
                    var noteInput = data.Note.ToPropertyNoteInputModel();
                    // Saves against data.PropertyId in the fragment's current PropertyMode, with a
                    // default (never cancelled) token.
                    return DataSdk.PropertyNotes.SavePropertyNoteAsync( data.PropertyId, noteInput, PropertyMode, default(System.Threading.CancellationToken) );
                },
                ProgressMessage = "Saving note...",
                Success = () =>
                {
                    // On success, updates the property's note history and then navigates back.
                    NoteHelper.UpdateFragmentHistory( data.PropertyId );
                    NavigationHelper.Back();
                }
            };
            // The key combines InstanceId with "-Save", so each fragment instance runs its own
            // save task.
            RunTask( InstanceId + "-Save", task );
            // Only new notes log "Note Created", tagged with the bundle's Source and the note
            // type.
            if ( data.IsAdd )
                Analytics.Event( new AnalyticsEvent {Action  = "Note Created" , Attributes = new Dictionary<string, string> {{ "Source", data.Source }, { "Type", data.Note.NoteType.ToString() } } } );
        }
        
        protected virtual void Cancel()
        {
            // A null sender skips the keyboard-hiding step in the two-argument overload.
            Cancel( null, null );
        }

        protected virtual void Cancel( object sender, System.EventArgs e )
        {
            // When Cancel is used as a view event handler, the sender's window token is used to
            // dismiss the soft keyboard.
            if ( sender != null )
            {
                var inputManager = (InputMethodManager) Activity.GetSystemService( Context.InputMethodService );
                inputManager.HideSoftInputFromWindow( (sender as Android.Views.View).WindowToken, HideSoftInputFlags.None );
            }
            NavigationHelper.Back(true, false);
            // Runs after navigating back.
            SecureActivity.UpdateOrientation(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Does note have an id. Will return false if there are no notes assigned to this fragment.
        /// </summary>
        public virtual bool IsEdit => data != null && data.IsEdit;

        /// <summary>
        /// Opposite of IsEdit.
        /// </summary>
        public virtual bool IsAdd => data.IsAdd;

        #endregion
    }
}
