/*
 * Saves and unsaves properties and searches through DataSdk.Saved, running each request as a
 * background task that the current activity waits on with a progress message. Removal runs
 * immediately, while adding first shows a naming dialog whose confirm or remove button runs a
 * saveAction closure. After a successful server call, each path shows a short notification and
 * publishes a FragmentRefreshMessage on the messenger hub. It then invokes the success callback
 * with a SaveResult and, for new saves, logs an analytics event. Property paths pass their failure
 * callback to both the task wrapper and the dialog; search paths take none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class SavedHelper
    {
        public static void ToggleProperty(PropertySearchResultView property,
            Action<SaveResult> success, CancellationTokenSource cts = null, Action failure = null,
            string source = null)
        {
            // A null property is ignored, and no callback runs.
            if (property == null) return;

            ToggleProperty(property.PropertyId, property.PropertyMode,
                property.IsSaved, success, cts, failure, source);
        }

        public static void ToggleProperty(int propertyId, PropertyMode propertyMode, bool isSaved,
            Action<SaveResult> success, CancellationTokenSource cts = null, Action failure = null, string source = null)
        {
            // One token source is created here when none is given, so whichever branch runs uses
            // it.
            cts = cts ?? new CancellationTokenSource();

            // An already-saved property is removed at once, without a dialog.
            if (isSaved)
            {
                RemoveProperty(propertyId, propertyMode, success, cts, failure);
                return;
            }

            AddProperty(propertyId, propertyMode, false, null, success, cts, failure, source);
        }

        /// <summary>
        /// Nothing is sent until the user confirms or removes in the dialog. isEdit and displayName
        /// only shape the dialog, and isEdit also suppresses the analytics event.
        /// </summary>
        public static void AddProperty(int propertyId, PropertyMode propertyMode, bool isEdit, string displayName,
            Action<SaveResult> success, CancellationTokenSource cts = null, Action failure = null,
            string source = null)
        {
            Action<string> saveAction = name =>
            {
                // Created lazily, when the dialog button runs, if the caller supplied none.
                cts = cts ?? new CancellationTokenSource();

                // failure is passed both as the exception handler and as the last argument after
                // cts.
                ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    // An empty name is sent as null; any other name is wrapped in double quotes,
                    // so Beach house is sent as "Beach house".
                    await DataSdk.Saved.SavePropertyAsync(propertyId, string.IsNullOrEmpty(name) ? null : $"\"{name}\"", propertyMode, cts.Token);

                    // Reached only after the save completes; an exception skips the notification,
                    // the refresh message and the success callback.
                    ApplicationContext.Activity.NotificationDialogBuilder()
                    .Ok(Resource.Drawable.light_ic_save_white_24dp,
                        "Added to Saved",
                        ToastLength.Short);

                    UpdatePropertyFragmentHistory(propertyId, true, name);

                    success?.Invoke(new SaveResult { IsSaved = true, UserDisplayName = name });

                    if (!isEdit)
                    {
                        ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent { Action = "Property Saved", Attributes = new Dictionary<string, string> { { "Custom Name", displayName }, { "Source", source ?? "" } } }, true);
                    }
                }, cts.Token)), "Saving property...", "Error saving property", exc => failure?.Invoke(), cts, () => failure?.Invoke());
            };

            // The dialog holds saveAction, so AddProperty returns before any network work starts.
            ShowSaveDialog(true, isEdit, displayName, saveAction, failure);
        }

        public static void RemoveProperty(int propertyId, PropertyMode propertyMode, 
            Action<SaveResult> success, CancellationTokenSource cts = null, Action failure = null)
        {
            cts = cts ?? new CancellationTokenSource();

            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                // Deletes by id and mode; the success result carries IsSaved false and no name.
                await DataSdk.Saved.DeletePropertyAsync(propertyId, propertyMode, cts.Token);

                ApplicationContext.Activity.NotificationDialogBuilder()
                    .Ok(Resource.Drawable.light_ic_save_unmarked_white_24dp, 
                        "Removed from Saved",
                        ToastLength.Short);

                // No display name is passed, so the message's CustomData is null.
                UpdatePropertyFragmentHistory(propertyId, false);

                success?.Invoke(new SaveResult { IsSaved = false });
            }, cts.Token)), "Removing Saved property...", "Error removing saved property", exc => failure?.Invoke(), cts,
                () => failure?.Invoke());
        }

        /// <summary>
        /// Fire-and-forget: PublishAsync is not awaited, and the sender is a throwaway object.
        /// </summary>
        private static void UpdatePropertyFragmentHistory(int propertyId, bool isSaved,
            string displayName = null)
        {
            var message = new FragmentRefreshMessage(new object(), RefreshType.SavedPropertyChanged, propertyId)
            {
                IsSaved = isSaved,
                CustomData = displayName
            };

            ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(message);
        }

        /// <summary>
        /// Removing requires criteria.SourceSearchCriteriaId to have a value. It is read before the
        /// task starts and cleared on the model right away, before the delete finishes.
        /// </summary>
        public static void ToggleSearch(PropertySearchCriteriaModel criteria, bool isSaved, Action<SaveResult> success = null, CancellationTokenSource cts = null, string source = null)
        {
            cts = cts ?? new CancellationTokenSource();

            if (isSaved)
            {
                RemoveSearch(criteria.SourceSearchCriteriaId.Value, success, cts);
                criteria.SourceSearchCriteriaId = null;
                return;
            }

            // Otherwise the search goes through the naming dialog, as properties do.
            AddSearch(criteria, false, null, success, cts, source);
        }

        public static void AddSearch(PropertySearchCriteriaModel criteria, bool isEdit, string displayName,
            Action<SaveResult> success, CancellationTokenSource cts = null, string source = null)
        {
            Action<string> saveAction = name =>
            {
                cts = cts ?? new CancellationTokenSource();

                // Unlike properties, only the token source is passed, so no failure callback
                // exists on this path.
                ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
                {
                    // If the model has a source id, that id is saved and SearchCriteriaId becomes
                    // the source. For example, Source 40 and Search 55 give (40, 55), while Source
                    // null and Search 55 give (55, null).
                    var criteriaId = criteria.SourceSearchCriteriaId ?? criteria.SearchCriteriaId.Value;
                    long? sourceCriteriaId = criteria.SourceSearchCriteriaId.HasValue ? criteria.SearchCriteriaId.Value : (long?)null;

                    // A null name falls back to the criteria's AsUnambiguousString.
                    var saveResult = await DataSdk.Saved.SaveSearchAsync(criteriaId, sourceCriteriaId, name ?? criteria.AsUnambiguousString, cts.Token);

                    // The returned id becomes the model's SourceSearchCriteriaId, which
                    // ToggleSearch later passes to RemoveSearch.
                    criteria.SourceSearchCriteriaId = saveResult;

                    ApplicationContext.Activity.NotificationDialogBuilder()
                    .Ok(Resource.Drawable.light_ic_save_white_24dp,
                        "Added to Saved searches",
                        ToastLength.Short);

                    UpdateSearchFragmentHistory(true, saveResult, name);

                    success?.Invoke(new SaveResult { IsSaved = true, UserDisplayName = name, SavedSearchCriteriaId = saveResult });

                    if (!isEdit)
                    {
                        ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent { Action = "Search Saved", Attributes = new Dictionary<string, string> { { "Custom Name", name}, { "Source", source ?? "" } } }, true);
                    }
                }, cts.Token)), "Saving search...", "Error saving search", cancellationTokenSource: cts);
            };

            ShowSaveDialog(false, isEdit, displayName, saveAction);
        }

        /// <summary>
        /// Deletes the saved search by its id; that id is echoed in both the refresh message and
        /// the SaveResult.
        /// </summary>
        public static void RemoveSearch(long searchCriteriaId, Action<SaveResult> success, CancellationTokenSource cts = null)
        {
            cts = cts ?? new CancellationTokenSource();

            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                await DataSdk.Saved.DeleteSearchAsync(searchCriteriaId, cts.Token);

                ApplicationContext.Activity.NotificationDialogBuilder()
                    .Ok(Resource.Drawable.light_ic_save_unmarked_white_24dp,
                        "Removed from Saved searches",
                        ToastLength.Short);

                UpdateSearchFragmentHistory(false, searchCriteriaId);

                success?.Invoke(new SaveResult { IsSaved = false, SavedSearchCriteriaId = searchCriteriaId });
            }, cts.Token)), "Removing saved search...", "Error removing saved search", cancellationTokenSource: cts);
        }

        /// <summary>
        /// The id goes into the SearchCriteriaId property rather than the constructor, unlike the
        /// property message.
        /// </summary>
        private static void UpdateSearchFragmentHistory(bool isSaved, long searchCriteriaId,
            string displayName = null)
        {
            var message = new FragmentRefreshMessage(new object(), RefreshType.SavedSearchChanged)
            {
                IsSaved = isSaved,
                SearchCriteriaId = searchCriteriaId,
                CustomData = displayName
            };

            ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(message);
        }

        /// <summary>
        /// Builds the naming dialog from SaveDialogView. The dialog's own positive and negative
        /// buttons are hidden, so the layout's confirm, remove and cancel buttons drive it.
        /// </summary>
        private static void ShowSaveDialog(bool isProperty, bool isEdit, string displayName, Action<string> saveAction, Action failure = null)
        {
            var title = "Save this " + (isProperty ? "Property" : "Search");
            // A new property gives Save this Property. An edit with no name gives Add a custom
            // name, and an edit with a name gives Edit custom name.
            if (isEdit) title = string.IsNullOrEmpty(displayName) ? "Add a custom name" : "Edit custom name";

            var view = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.SaveDialogView, null);

            var args = new NotificationArgs
            {
                ImageResourceId = isEdit ? Resource.Drawable.light_ic_edit_white_36dp : Resource.Drawable.light_ic_save_white_36dp,
                Title = title,
                MessageContentView = view,
                HidePositiveButton = true,
                HideNegativeButton = true,
                CustomDialogListener = new KeyboardCleanupCustomNotificationDialogListener()
            };

            var editText = view.FindViewById<EditText>(Resource.Id.bodyText);
            var confirmButton = view.FindViewById<Button>(Resource.Id.confirmButton);
            var removeButton = view.FindViewById<Button>(Resource.Id.removeButton);
            var cancelButton = view.FindViewById<Button>(Resource.Id.cancelButton);

            // Starts empty; only an edit with an existing name pre-fills it.
            editText.Text = string.Empty;

            if (isEdit)
            {
                if (string.IsNullOrEmpty(displayName))
                {
                    confirmButton.Text = "Save";
                    // With no custom name there is nothing to remove, so the remove button is
                    // hidden.
                    removeButton.Visibility = ViewStates.Gone;
                }
                else
                {
                    editText.Text = displayName;
                    confirmButton.Text = "Update";
                    removeButton.Text = "Remove custom name";
                }
            }

            editText.ShowKeyboard();

            confirmButton.Click += (sender, e) =>
            {
                // Passes whatever was typed; for a property, empty text is saved with a null name.
                saveAction(editText.Text);
                Cleanup(editText);
                args.CustomDialogListener.Dismiss();
            };

            removeButton.Click += (sender, e) =>
            {
                // Runs the save with an empty name; for a property, this sends null as the name.
                saveAction(string.Empty);
                Cleanup(editText);
                args.CustomDialogListener.Dismiss();
            };

            cancelButton.Click += (sender, e) =>
            {
                // Reports failure before cancelling the dialog.
                failure?.Invoke();
                Cleanup(editText);
                args.CustomDialogListener.Cancel();
            };

            ApplicationContext.Activity.CustomDialogBuilder().Show(args);

            // Attached after Show; a cancel raised on the dialog itself also reports failure to
            // the caller.
            args.CustomDialogListener.Dialog.CancelEvent += (sender, e) => failure?.Invoke();
        }

        /// <summary>
        /// Drops focus from the text field before the dialog closes.
        /// </summary>
        private static void Cleanup(EditText text)
        {
            text.ClearFocus();
        }
    }

    /// <summary>
    /// Hides the soft keyboard for the dialog before the base Dismiss or Cancel runs, so the
    /// keyboard is closed along with the dialog.
    /// </summary>
    public class KeyboardCleanupCustomNotificationDialogListener : CustomDialogListener
    {
        public override void Dismiss()
        {
            ApplicationContext.Activity.HideKeyboardInDialog(Dialog);
            base.Dismiss();
        }

        public override void Cancel()
        {
            ApplicationContext.Activity.HideKeyboardInDialog(Dialog);
            base.Cancel();
        }
    }

    /// <summary>
    /// Outcome passed to success callbacks: UserDisplayName is set only on saves, and
    /// SavedSearchCriteriaId only on search operations.
    /// </summary>
    public class SaveResult
    {
        public bool IsSaved { get; set; }
        public string UserDisplayName { get; set; }
        public long? SavedSearchCriteriaId { get; set; }
    }
}
