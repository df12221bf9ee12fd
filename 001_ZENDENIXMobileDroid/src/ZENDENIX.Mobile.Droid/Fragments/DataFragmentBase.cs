/*
 * Loads a typed data bundle for a fragment's view and shows it, with storage and background work
 * keyed by the fragment's Guid ids. OnCreate resolves the ids, takes a cancellation source from
 * DataServiceStore, picks up data from the arguments and DataStore, and subscribes to hub
 * messages. OnCreateView inflates the layout once and runs Initialize, then GetOrDisplay either
 * starts the subclass's data tasks behind a wait dialog or calls Display directly. After a load,
 * Display runs when a FragmentDisplayMessage arrives with this instance's id. On pause and resume
 * the data is serialized and deserialized; back press cancels the work and drops the stored
 * entries; IsDestroyed gates every UI callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// T is the bundle holding this fragment's state, and it carries the PropertyMode used for
    /// theming.
    /// </summary>
    public class DataFragmentBase<T> : FragmentBase where T : FragmentBundle
    {
        #region Fields
        /// <summary>
        /// Argument key for a T passed in by the caller; OnCreate reads it with GetObject&lt;T&gt;.
        /// </summary>
        public const string EXTRA_DATA = "zendenix:fragment_data";
        /// <summary>
        /// Argument key for a PropertyMode; it is applied to data only when data exists and the
        /// value isn't Unknown.
        /// </summary>
        public const string EXTRA_PROPERTY_MODE = "zendenix:property_mode";

        /// <summary>
        /// Subclasses set this before the view is created; if inflation fails, the error is
        /// rethrown as ForensicsException with this id in the message.
        /// </summary>
        protected int layoutResourceId;
        /// <summary>
        /// When true, OnCreateView skips GetOrDisplay, so view creation neither loads nor displays.
        /// </summary>
        protected bool disableDataLoad;
        /// <summary>
        /// Reused across view re-creation while its native handle is valid. It is nulled in
        /// OnDestroy, and once initialized, a null here makes IsDestroyed true.
        /// </summary>
        protected View layoutView;
        protected LayoutInflater layoutInflater;
        protected T data;
        /// <summary>
        /// Obtained per InstanceId from DataServiceStore and shared by the data tasks, the wait
        /// dialog's cancel action and the delayed crash-data save.
        /// </summary>
        protected CancellationTokenSource cts;

        /// <summary>
        /// When false, ShowWaitForTask blocks the calling thread on task.Wait instead of showing a
        /// dialog.
        /// </summary>
        protected bool showLoadingDialog = true;
        protected string loadingDataMessage = "Loading data...";
        protected string loadingDataFailedMessage = "Loading data failed";
        /// <summary>
        /// Disabled withholds cts from the dialog so it can't cancel; GoBack also navigates back
        /// after cancelling.
        /// </summary>
        protected CancelBehavior cancelBehavior = CancelBehavior.GoBack;

        /// <summary>
        /// Set after the first inflate and Initialize; a FragmentDisplayMessage displays only after
        /// this.
        /// </summary>
        protected bool isInitialized = false;
        protected bool isLoading = true;
        /// <summary>
        /// OnCreateView waits for any of these keys still in progress in DataServiceStore; OnCreate
        /// adds the InstanceId string.
        /// </summary>
        protected List<string> dataServiceKeys = new List<string>();

        private bool isDestroyed = false;
        /// <summary>
        /// Messages for this fragment that arrive while it isn't resumed; OnResume shows and clears
        /// them.
        /// </summary>
        private List<string> pendingToastMessages = new List<string>();
        #endregion

        #region Lifecycle Methods
        public override void OnCreate(Bundle savedInstanceState)
        {
            // The ids must be known before the cts and DataInstanceId lookups below, since both
            // are keyed by them; base.OnCreate resolves them again.
            CreateIds(savedInstanceState);

            cts = DataServiceStore.GetCancellationTokenSource(InstanceId);

            // Data passed in the arguments wins; without it, any value already set through the
            // Data setter is kept.
            data = Arguments != null && Arguments.ContainsKey(EXTRA_DATA) ? Arguments.GetObject<T>(EXTRA_DATA) : data;
            // DataStore is asked for the DataInstanceId entry with the current value as the second
            // argument, and its result becomes data.
            data = DataStore.Get(DataInstanceId, data);
            // Lets OnCreateView wait on a load started under this instance id, for example one
            // still running when the view is rebuilt.
            this.dataServiceKeys.Add(InstanceId.ToString());

            if (Arguments != null && Arguments.ContainsKey(EXTRA_PROPERTY_MODE) && data != null)
            {
                var propertyMode = Arguments.GetEnum<PropertyMode>(EXTRA_PROPERTY_MODE);

                if (propertyMode != PropertyMode.Unknown)
                {
                    data.CurrentPropertyMode = propertyMode;
                }
            }

            // subscribe to explicit loading messages
            SubscribeToMessages();

            base.OnCreate(savedInstanceState);
        }

        public virtual void SubscribeToMessages()
        {
            // Only messages whose CorrelationId equals InstanceId are handled; Get passes
            // InstanceId to DataServiceStore.Call. isLoading is cleared even when Display is
            // skipped, so the flag doesn't stay set on a destroyed or uninitialized view.
            this.Subscriptions.Add<FragmentDisplayMessage>(m =>
            {
                if (m.CorrelationId == this.InstanceId)
                {
                    RunOnUi(() =>
                    {
                        if (!IsDestroyed && isInitialized)
                        {
                            this.Display();
                            this.SaveCrashData();
                        }

                        this.isLoading = false;
                    });
                }
            });

            // No filtering: every instance recolours its action bar on any property mode refresh.
            this.Subscriptions.Add<PropertyModeRefreshMessage>(m =>
            {
                RunOnUi(() =>
                {
                    this.UpdateActionBarColor();
                });
            });

            // Matching is by Name, the full type name by default, so every live instance of the
            // same fragment type gets the message. It is shown at once if resumed, otherwise
            // queued for OnResume.
            this.Subscriptions.Add<DisplayToastMessage>(m =>
            {
                if (m.FragmentName == this.Name)
                {
                    if (this.IsResumed)
                    {
                        this.RunOnUi(() => this.Activity.NotificationDialogBuilder().Ok(m.Message));
                    }
                    else
                    {
                        this.pendingToastMessages.Add(m.Message);
                    }
                }
            });
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A fresh inflate happens only when there is no usable layout, so Initialize and
            // isInitialized run once per inflated layout.
            if (layoutView == null || !layoutView.Handle.IsValid())
            {
                this.layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
                try
                {
                    layoutView = inflater.Inflate(layoutResourceId, container, false);
                }
                catch(Exception ex)
                {
                    throw new ForensicsException($"DataFragmentBase - OnCreateView - Inflate of layoutResourceId {this.layoutResourceId} in fragment {this.Name} errored: {ex.ToString()}");
                }

                // Initialize runs before GetOrDisplay so subclass view lookups are ready before
                // Display.
                Initialize(savedInstanceState);

                isInitialized = true;
            }

            if (!disableDataLoad)
                GetOrDisplay();

            // For each key still in progress, a task polls every 100 ms until the store reports it
            // done, and ShowWaitForTask covers it with the store's messages, or the defaults when
            // those are null.
            foreach (string key in this.dataServiceKeys)
            {
                if (DataServiceStore.InProgress(key))
                {
                    ShowWaitForTask(
                        Task.Run(async () =>
                        {
                            // The token given to Task.Run only stops the task from starting; once
                            // running, the loop ends when the store reports the key finished.
                            while (DataServiceStore.InProgress(key))
                            {
                                await Task.Delay(100);
                            }
                        }, this.cts.Token).LogExceptions(),
                        DataServiceStore.GetProgressMessage(key),
                        DataServiceStore.GetErrorMessage(key));
                }
            }

            return layoutView;
        }

        /// <summary>
        /// Hook for subclass view setup, called once per inflated layout before any load or
        /// display.
        /// </summary>
        protected virtual void Initialize(Bundle savedInstanceState) { }

        #endregion

        #region Data Display Methods

        /// <summary>
        /// Subclasses return the tasks that DataServiceStore.Call runs in Get; the default list is
        /// empty.
        /// </summary>
        protected virtual List<DataTask> BuildDataTasks()
        {
            return new List<DataTask>();
        }

        /// <summary>
        /// Runs off the UI thread. With the default RefreshRequired, a fragment created with
        /// EXTRA_DATA already has data, so it skips Get and displays at once.
        /// </summary>
        protected virtual void GetOrDisplay()
        {
            Task.Run(() =>
            {
                    if (RefreshRequired)
                    {
                        Get();
                    }
                    else
                    {
                        RunOnUi(() =>
                        {
                            if (!IsDestroyed)
                            {
                                Display();
                                SaveCrashData();
                            }
                        });
                    }
            }).LogExceptions();
        }

        /// <summary>
        /// Loads the appropriate data into local storage then calls Display to update the UI
        /// </summary>
        private void Get()
        {
            if (!IsDestroyed)
            {
                // Display isn't called here; it follows the FragmentDisplayMessage sent for
                // InstanceId.
                this.isLoading = true;
                ShowWaitForTask(Task.Run(async () =>
                {
                    // The callback fills data from DataStore if it is still null and reports
                    // success as data being non-null.
                    await DataServiceStore.Call(InstanceId, Name, BuildDataTasks, cts, () =>
                    {
                        if (this.data == null)
                        {
                            this.data = DataStore.Get<T>(this.DataInstanceId);
                        }

                        return this.data != null;
                    });
                }, cts.Token).LogExceptions());
            }
        }
        #endregion

        #region Standard UI Component Helpers

        /// <summary>
        /// Null messages fall back to the fragment's defaults.
        /// </summary>
        private void ShowWaitForTask(Task task, string progressMessage = null, string errorMessage = null)
        {
            if (this.showLoadingDialog)
            {
                Activity.WaitForTask(task,
                    waitMessage: progressMessage ?? loadingDataMessage,
                    errorMessage: errorMessage ?? loadingDataFailedMessage,
                    cancellationTokenSource: cancelBehavior != CancelBehavior.Disabled ? cts : null,
                    cancelAction: () =>
                    {
                        // Cancels cts at most once. With GoBack, the navigation is posted through
                        // a Handler so it runs in a later pass of the message loop rather than
                        // inside the dialog's callback.
                        if (!IsDestroyed)
                        {
                            if (!cts.IsCancellationRequested)
                            {
                                cts.Cancel();
                            }

                            if (cancelBehavior == CancelBehavior.GoBack)
                            {
                                var handler = new Handler();
                                handler.Post(() => { NavigationHelper.Back(true); });
                            }
                        }
                    });
            }
            else
            {
                task.Wait();
            }
        }

        /// <summary>
        /// Subclasses bind data to views here; it runs on the UI thread only when not destroyed,
        /// and each run is followed by SaveCrashData.
        /// </summary>
        protected virtual void Display() { }

        /// <summary>
        /// Refreshes the data in the view. No caching.
        /// </summary>
        protected virtual void Refresh()
        {
            Get();
        }
        #endregion

        #region ListView Helpers

        /// <summary>
        /// data is expected to derive from ListFragmentBundleBase. The first visible index and the
        /// top offset of the first child are kept, so item 12 scrolled 30 px off the top is stored
        /// as 12 and -30.
        /// </summary>
        protected void SaveListState(ListView listView)
        {
            if(data == null)
            {
                return;
            }

            var b = (object)this.data as ListFragmentBundleBase;

            b.ListViewState = listView.OnSaveInstanceState();
            b.ListViewPosition = listView.FirstVisiblePosition;
            var v = listView.GetChildAt(0);
            b.ListViewItemPosition = v == null ? 0 : v.Top;
        }


        /// <summary>
        /// When both stored values are zero, the list is at its top and no reposition is done.
        /// </summary>
        protected void RestoreListState(ListView listView)
        {
            var b = (object)this.data as ListFragmentBundleBase;

            if(b.ListViewState != null)
            {
                listView.OnRestoreInstanceState(b.ListViewState);
            }

            if (b.ListViewPosition != 0 || b.ListViewItemPosition != 0)
            {
                listView.SetSelectionFromTop(b.ListViewPosition, b.ListViewItemPosition);
            }
        }
        #endregion

        #region Lifecycle Events

        /// <summary>
        /// Data shared with the container is left for the container to persist, because both use
        /// the same DataInstanceId entry.
        /// </summary>
        public override void OnPause()
        {
            if (!SharesDataWithContainer)
                DataStore.Serialize(DataInstanceId);
            base.OnPause();
        }

        /// <summary>
        /// Data is deserialized before base.OnResume, then queued messages are shown as one dialog
        /// each, in arrival order.
        /// </summary>
        public override void OnResume()
        {
            if (!SharesDataWithContainer)
                DataStore.Deserialize<T>(DataInstanceId);

            base.OnResume();

            if (this.pendingToastMessages.Any())
            {
                foreach (var message in this.pendingToastMessages)
                {
                    Activity.NotificationDialogBuilder().Ok(message);
                }

                this.pendingToastMessages.Clear();
            }
        }

        /// <summary>
        /// Cancels pending work and removes this instance's DataServiceStore entry and its own
        /// DataStore entry; a shared entry stays with the container.
        /// </summary>
        public override bool OnBackPressed()
        {
            var handled = base.OnBackPressed();

            if (cts != null)
            {
                if (cts.Token.CanBeCanceled)
                    cts.Cancel();
            }

            DataServiceStore.Remove(InstanceId);
            if (!SharesDataWithContainer)
                DataStore.Remove(DataInstanceId);
            return handled;
        }

        /// <summary>
        /// IsDestroyed is checked both before posting and when the action runs, because the
        /// fragment can be destroyed in between.
        /// </summary>
        public override void RunOnUi(Action action)
        {
            if (!IsDestroyed)
                Activity.RunOnUi(() =>
                {
                    if (!IsDestroyed)
                    {
                        action();
                    }
                });
        }

        /// <summary>
        /// Runs one DataTask under the caller's taskId, with the same data-fill callback as Get,
        /// behind a dialog using the task's own messages and cts.
        /// </summary>
        protected void RunTask(string taskId, DataTask dataTask)
        {
            ActivityExtensions.WaitForTask(
                Activity,
                Task.Run(() => DataServiceStore.Call(taskId, this.Name, () => new List<DataTask>() { dataTask }, this.cts, () =>
                {
                    if (this.data == null)
                    {
                        this.data = DataStore.Get<T>(this.DataInstanceId);
                    }

                    return this.data != null;
                }), this.cts.Token).LogExceptions(),
                dataTask.ProgressMessage,
                dataTask.ErrorMessage,
                null,
                this.cts,
                null
                );
        }

        /// <summary>
        /// isDestroyed is set first so callbacks already queued skip their UI work; data and layout
        /// references are released.
        /// </summary>
        public override void OnDestroy()
        {
            this.isDestroyed = true;
            this.data = default(T);
            this.layoutView = null;
            base.OnDestroy();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// After one second the layout is handed to AppCenterLoggingSink; cancelling cts during the
        /// delay skips the save.
        /// </summary>
        private void SaveCrashData()
        {
            Task.Run(async () =>
            {
                await Task.Delay(1.Seconds(), cts.Token);
                AppCenterLoggingSink.SaveCrashData(layoutView);
            }, cts.Token);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Subclasses override this to force a load even when data exists.
        /// </summary>
        protected virtual bool RefreshRequired
        {
            get
            {
                return data == null && !IsDestroyed;
            }
        }

        public T Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// A fragment sharing data with its container uses the container's id, so both read and
        /// write one DataStore entry.
        /// </summary>
        public Guid DataInstanceId
        {
            get
            {
                if (!this.SharesDataWithContainer)
                {
                    return this.InstanceId;
                }

                return this.ContainerId;
            }
        }

        public override PropertyMode PropertyMode
        {
            get
            {
                if (this.data == null)
                {
                    return base.PropertyMode;
                }

                return this.data.PropertyMode;
            }
        }

        /// <summary>
        /// True when the data's mode differs from AuthContext's, for example data loaded in one
        /// mode after the app switched to another.
        /// </summary>
        protected bool PropertyModeMismatch
        {
            get
            {
                return this.PropertyMode != base.PropertyMode;
            }
        }

        /// <summary>
        /// Also true once the layout is dropped after initialization, so OnDestroy's nulling alone
        /// marks the fragment destroyed.
        /// </summary>
        protected bool IsDestroyed
        {
            get
            {
                return this.isDestroyed || (this.isInitialized && this.layoutView == null);
            }
        }
        #endregion
    }

    /// <summary>
    /// Adds list scroll state to a bundle. The two ints go through Json.NET serialization, while
    /// JsonIgnore keeps the parcelable out of it.
    /// </summary>
    public class ListFragmentBundleBase : FragmentBundle
    {
        public int ListViewPosition;
        public int ListViewItemPosition;

        [Newtonsoft.Json.JsonIgnore]
        public Android.OS.IParcelable ListViewState { get; set; }
    }    
}
