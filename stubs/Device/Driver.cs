// Stand-in for the Android host (the device): boots the app as Android would, runs its main thread
// (the UI queue), keeps the activity back stack, and carries out the typed commands. Tests use it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Device
{
    public sealed class DriverOptions
    {
        // The device's data folder (ZENDENIX_DEVICE_DATA); null keeps the environment's (or the default under the temp dir).
        public string DataDirectory { get; set; }

        // Empty the data folder before the app starts (a fresh install).
        public bool Reset { get; set; }

        // The app assembly (default: ZENDENIX.Mobile.Droid).
        public Assembly App { get; set; }

        // Where the app's log (Android.Util.Log) goes; null: nowhere.
        public TextWriter Log { get; set; }

        // A large screen (--tablet): the values-large resources apply, so ScreenHelper.IsTablet holds.
        public bool Tablet { get; set; }

        // No active network (--offline): the device's Wi-Fi and mobile data are off.
        public bool Offline { get; set; }

        // How long `wait` waits at most for the app to settle.
        public TimeSpan WaitTimeout { get; set; } = TimeSpan.FromSeconds(30);
    }

    // A typed command the device cannot carry out (unknown id, no such button, …).
    public sealed class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    public sealed class Driver : IDisposable
    {
        private sealed class Record
        {
            public Activity Activity;
            public Activity Caller;
            public int RequestCode = -1;
            public bool NoHistory;
            public readonly List<Action> PendingResults = new List<Action>();
        }

        private static readonly object Running = new object();
        private static Driver current;

        private readonly DriverOptions options;
        private readonly List<Record> stack = new List<Record>();
        private readonly object hostGate = new object();
        private readonly Queue<Action> hostWork = new Queue<Action>();
        private readonly AutoResetEvent wake = new AutoResetEvent(false);
        private readonly List<string> notes = new List<string>();
        private readonly List<Exception> errors = new List<Exception>();
        private readonly List<Intent> externalIntents = new List<Intent>();
        private readonly List<DeviceHooks.StartRequest> picks = new List<DeviceHooks.StartRequest>();
        private readonly Thread uiThread;
        private long activity;
        private volatile bool stopping;
        private Toast toastShown;

        public Driver() : this(new DriverOptions()) { }

        public Driver(DriverOptions options)
        {
            this.options = options ?? new DriverOptions();
            lock (Running)
            {
                if (current != null)
                {
                    throw new InvalidOperationException("Another Driver is running: the device is one per process (dispose the other first).");
                }
                current = this;
            }
            try
            {
                Android.Content.Res.ResourceValues.LargeScreen = this.options.Tablet;
                Android.Net.ConnectivityManager.Connected = !this.options.Offline;
                // the device's locale: en-US ("$543,000")
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
                if (this.options.DataDirectory != null)
                {
                    System.Environment.SetEnvironmentVariable("ZENDENIX_DEVICE_DATA", Path.GetFullPath(this.options.DataDirectory));
                }
                DataDirectory = Context.DataDirectory;
                if (this.options.Reset)
                {
                    foreach (string entry in Directory.GetFileSystemEntries(DataDirectory))
                    {
                        if (Directory.Exists(entry))
                        {
                            Directory.Delete(entry, true);
                        }
                        else
                        {
                            File.Delete(entry);
                        }
                    }
                }
                // the app's own files (.NET's LocalApplicationData: on Android the app's files folder) live in the device's data folder
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(DataDirectory, "files")).FullName);
                App = this.options.App ?? Assembly.Load("ZENDENIX.Mobile.Droid");
                Resources = new AppResources(App);
                Inflater = new Inflater(Resources);
                Printer = new ScreenPrinter(Resources) { Failed = Crash };

                DeviceHooks.Reset();
                UiQueue.Clear();
                Android.Hardware.SensorManager.SetHeading(null);
                DeviceHooks.StartActivity = (from, intent, requestCode) => StartActivityNow(from, intent, requestCode);
                DeviceHooks.FinishActivity = FinishNow;
                LayoutInflater.InflateHook = Inflater.Inflate;
                MenuInflater.InflateHook = Inflater.InflateMenu;
                Toast.Shown += OnToast;
                Android.Media.MediaPlayer.Reported = text => Note("media: " + text);
                if (this.options.Log != null)
                {
                    Android.Util.Log.Written = entry =>
                    {
                        lock (this.options.Log)
                        {
                            this.options.Log.WriteLine(entry.ToString());
                        }
                    };
                }
            }
            catch
            {
                lock (Running)
                {
                    current = null;
                }
                throw;
            }

            uiThread = new Thread(Loop) { Name = "main", IsBackground = true };
            uiThread.Start();
            Invoke(() => UiQueue.UiThreadId = System.Environment.CurrentManagedThreadId);
        }

        public Assembly App { get; }
        public AppResources Resources { get; }
        public Inflater Inflater { get; }
        public ScreenPrinter Printer { get; }
        public string DataDirectory { get; }
        public Android.App.Application Application { get; private set; }

        // The activities from the bottom of the back stack to the top.
        public IReadOnlyList<Activity> Activities => Invoke(() => stack.Select(r => r.Activity).ToArray());

        public Activity CurrentActivity => Invoke(() => stack.Count == 0 ? null : stack[stack.Count - 1].Activity);

        // The dialogs shown over the top activity (a dialog of an activity further down is behind it).
        public IReadOnlyList<Dialog> Dialogs => Invoke(() => ShownDialogs().ToArray());

        private IEnumerable<Dialog> ShownDialogs()
        {
            Activity top = Top?.Activity;
            return DeviceHooks.Dialogs.Where(d =>
            {
                Activity owner = d.OwnerActivity;
                for (Context context = d.Context; owner == null && context != null; context = (context as ContextWrapper)?.BaseContext)
                {
                    owner = context as Activity;
                }
                return owner == null || owner == top;
            });
        }

        public string LastToast => Toast.LastShown?.Text;

        // Crashes: exceptions the app's code threw on the main thread.
        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (errors)
                {
                    return errors.ToArray();
                }
            }
        }

        // Intents no activity of the app answers (dial, mail, browser, …): the device records them.
        public IReadOnlyList<Intent> ExternalIntents
        {
            get
            {
                lock (externalIntents)
                {
                    return externalIntents.ToArray();
                }
            }
        }

        // ---- the main thread -------------------------------------------------------------------

        private sealed class MainSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiQueue.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (UiQueue.IsUiThread)
                {
                    d(state);
                }
                else
                {
                    current?.Invoke(() => d(state));
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
            while (!stopping)
            {
                bool did = false;
                while (true)
                {
                    Action work;
                    lock (hostGate)
                    {
                        if (hostWork.Count == 0)
                        {
                            break;
                        }
                        work = hostWork.Dequeue();
                    }
                    work();
                    did = true;
                }
                try
                {
                    if (UiQueue.RunPending() > 0)
                    {
                        did = true;
                    }
                }
                catch (Exception e)
                {
                    Crash(e);
                    did = true;
                }
                if (did)
                {
                    Interlocked.Increment(ref activity);
                    continue;
                }
                TimeSpan? next = UiQueue.NextDue;
                int sleep = next == null ? 10 : (int)Math.Max(1, Math.Min(10, next.Value.TotalMilliseconds));
                wake.WaitOne(sleep);
            }
        }

        /// <summary>
        /// An exception that escapes Android's main thread ends the app's process. Here it is
        /// unwrapped, added to Errors, noted once for the next screen and logged, and the app keeps
        /// running.
        /// </summary>
        private void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            lock (errors)
            {
                errors.Add(e);
            }
            Note("crash: " + e.GetType().FullName + ": " + e.Message + FirstFrames(e));
            options.Log?.WriteLine("crash: " + e);
        }

        private static string FirstFrames(Exception e)
        {
            string[] frames = (e.StackTrace ?? string.Empty).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(4).ToArray();
            return frames.Length == 0 ? string.Empty : "\n    " + string.Join("\n    ", frames);
        }

        private void Note(string text)
        {
            lock (notes)
            {
                if (!notes.Contains(text))
                {
                    notes.Add(text);
                }
            }
        }

        private void OnToast(Toast toast)
        {
            toastShown = toast;
        }

        // As Android's "application not responding": how long the host waits for the main thread.
        private static readonly TimeSpan NotResponding = TimeSpan.FromSeconds(60);

        // Runs the function on the main thread and returns its result (exceptions come back to the caller).
        public T Invoke<T>(Func<T> function)
        {
            if (Thread.CurrentThread == uiThread)
            {
                return function();
            }
            T result = default;
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim(false); // not disposed: a late answer may still set it
            lock (hostGate)
            {
                hostWork.Enqueue(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
            }
            wake.Set();
            // Android reports an app as not responding after about 5 s without an answer to input.
            // This host waits 60 s, then throws to the caller, while the queued work stays in
            // place and can still run later.
            if (!done.Wait(NotResponding))
            {
                throw new DeviceException("the app is not responding: its main thread has been busy for " + NotResponding.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s");
            }
            if (failure != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            }
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        // Lets the app run until it is quiet: the main thread has run nothing for QUIET, nothing is queued
        // on it that is due within HORIZON, and no thread-pool thread is busy. While more timers are running
        // than when it began (Task.Delay, request timeouts), quiet must last HORIZON. Returns false on timeout.
        public bool Settle(TimeSpan quiet, TimeSpan timeout, TimeSpan horizon) => Settle(quiet, timeout, horizon, Timer.ActiveCount);

        private bool Settle(TimeSpan quiet, TimeSpan timeout, TimeSpan horizon, long timers)
        {
            DateTime start = DateTime.UtcNow;
            DateTime lastChange = start;
            long seen = Interlocked.Read(ref activity);
            while (true)
            {
                Thread.Sleep(10);
                DateTime now = DateTime.UtcNow;
                long count = Interlocked.Read(ref activity);
                if (count != seen)
                {
                    seen = count;
                    lastChange = now;
                }
                ThreadPool.GetAvailableThreads(out int availableWorkers, out int availableIo);
                ThreadPool.GetMaxThreads(out int maxWorkers, out int maxIo);
                int busy = maxWorkers - availableWorkers - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
                if (busy > 0 || ThreadPool.PendingWorkItemCount > 0)
                {
                    lastChange = now;
                }
                TimeSpan? next = UiQueue.NextDue;
                bool dueSoon = next != null && next.Value <= horizon;
                if (!dueSoon && now - lastChange >= (Timer.ActiveCount > timers ? horizon : quiet))
                {
                    return true;
                }
                if (now - start >= timeout)
                {
                    return false;
                }
            }
        }

        // After a command: a short settle (what the app does at once, and its quick background work).
        public bool Settle() => Settle(Timer.ActiveCount);

        private bool Settle(long timers) => Settle(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(500), timers);

        // `wait`: until the UI queue is empty (work due within 3 s counts) and background tasks settle.
        public bool Wait() => Wait(Timer.ActiveCount);

        private bool Wait(long timers)
        {
            bool settled = Settle(TimeSpan.FromMilliseconds(300), options.WaitTimeout, TimeSpan.FromSeconds(3), timers);
            if (!settled)
            {
                Note("wait: the app did not settle within " + options.WaitTimeout.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s");
            }
            return settled;
        }

        // ---- boot and the activity stack ----------------------------------------------------------

        // Creates the [Application] class, calls OnCreate, starts the MainLauncher activity and waits.
        public void Boot()
        {
            long timers = Timer.ActiveCount;
            try
            {
                Invoke(BootNow);
            }
            catch (Exception e)
            {
                Crash(e);
            }
            Wait(timers);
            EnsureOptionsMenu();
        }

        private void BootNow()
        {
            Type appType = App.GetTypes().FirstOrDefault(t => typeof(Android.App.Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>(false) != null)
                ?? App.GetTypes().FirstOrDefault(t => typeof(Android.App.Application).IsAssignableFrom(t) && !t.IsAbstract)
                ?? typeof(Android.App.Application);
            Application = (Android.App.Application)Construct(appType, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            Android.App.Application.Context = Application;
            Application.OnCreate();
            Type launcher = App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app has no [Activity(MainLauncher = true)].");
            Intent intent = new Intent(Application, launcher);
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivityNow(Application, intent, -1);
        }

        private static object Construct(Type type, object[] javaArgs)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo plain = type.GetConstructor(Flags, null, Type.EmptyTypes, null);
            ConstructorInfo java = type.GetConstructor(Flags, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            try
            {
                return java != null && (plain == null || !plain.IsPublic) ? java.Invoke(javaArgs) : plain != null ? plain.Invoke(null) : throw new MissingMethodException(type.FullName + " has no constructor Android can call.");
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Only an explicit target type or component name finds an activity here; the app's
        /// [IntentFilter]s are consulted only by `open URL`. Android also resolves an implicit
        /// intent against the app's own filters, but here such an intent is recorded as external.
        /// </summary>
        private Type ResolveActivity(Intent intent)
        {
            Type type = intent.TargetType;
            if (type == null && intent.Component?.ClassName != null)
            {
                string name = intent.Component.ClassName;
                type = App.GetType(name) ?? App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                    && (string.Equals(t.GetCustomAttribute<ActivityAttribute>(false)?.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)));
            }
            return type != null && typeof(Activity).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
        }

        private Record Top => stack.Count == 0 ? null : stack[stack.Count - 1];

        // DeviceHooks.StartActivity (on the main thread): the target activity is created and shown.
        private void StartActivityNow(Context from, Intent intent, int requestCode)
        {
            Type type = ResolveActivity(intent);
            if (type == null)
            {
                lock (externalIntents)
                {
                    externalIntents.Add(intent);
                }
                if (requestCode >= 0 && PackageManager.IsPick(intent))
                {
                    // The device's camera or file picker: `pick FILE` answers it.
                    picks.Add(new DeviceHooks.StartRequest(from as Activity ?? Top?.Activity, intent, requestCode));
                    Note("intent: " + DescribeIntent(intent) + " (waiting for pick FILE)");
                    return;
                }
                Note("intent: " + DescribeIntent(intent) + " (no activity of the app answers it)");
                return;
            }
            ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>(false);
            LaunchMode mode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            ActivityFlags flags = intent.Flags;
            Activity caller = from as Activity ?? Top?.Activity;

            // Here the old activities are paused, stopped and destroyed before the new one is
            // created. On Android they are paused first, and are stopped and destroyed only after
            // the new activity has resumed.
            if ((flags & ActivityFlags.NewTask) != 0 && (flags & ActivityFlags.ClearTask) != 0)
            {
                while (stack.Count > 0)
                {
                    Destroy(stack[stack.Count - 1]);
                }
            }

            // An instance already in the stack: singleTask/singleInstance and CLEAR_TOP bring it to the top.
            Record existing = stack.LastOrDefault(r => r.Activity.GetType() == type && !r.Activity.IsFinishing);
            bool singleTop = mode == LaunchMode.SingleTop || (flags & ActivityFlags.SingleTop) != 0;
            // SingleInstance is handled like SingleTask in this one back stack. On Android such an
            // activity lives alone in its own task, so bringing it forward clears nothing from the
            // caller's task.
            if (existing != null && (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || (flags & ActivityFlags.ClearTop) != 0))
            {
                bool reuse = mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || singleTop;
                Record top = Top;
                if (top != existing && top.Activity.State == ActivityState.Resumed)
                {
                    top.Activity.PerformPause();
                }
                // As with a cleared task, the activities above are stopped and destroyed at once.
                // Android does this only after the activity brought forward has resumed.
                while (Top != existing)
                {
                    Destroy(Top);
                }
                if (reuse)
                {
                    if (existing.Activity.State == ActivityState.Resumed)
                    {
                        existing.Activity.PerformPause();
                    }
                    existing.Activity.PerformNewIntent(intent);
                    BringToFront(existing);
                    return;
                }
                Destroy(existing);
            }
            else if (existing != null && singleTop && Top == existing)
            {
                existing.Activity.PerformPause();
                existing.Activity.PerformNewIntent(intent);
                BringToFront(existing);
                return;
            }

            Record previous = Top;
            if (previous != null && previous.Activity.State == ActivityState.Resumed)
            {
                previous.Activity.PerformPause();
            }
            Activity activity = (Activity)Construct(type, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            activity.Intent = intent;
            if (attribute?.Label != null)
            {
                // As the manifest's android:label: the activity's title.
                activity.Title = AppResources.Text(attribute.Label);
            }
            Record record = new Record
            {
                Activity = activity,
                Caller = requestCode >= 0 ? caller : null,
                RequestCode = requestCode,
                NoHistory = attribute?.NoHistory == true || (flags & ActivityFlags.NoHistory) != 0
            };
            stack.Add(record);
            // Every activity is created with no saved state. The bundles saved when an activity is
            // left are discarded, and no activity is ever recreated. Android hands saved state
            // back to OnCreate of a recreated activity.
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
            }
            if (previous != null && !previous.Activity.IsFinishing && stack.Contains(previous))
            {
                previous.Activity.PerformSaveInstanceState(new Bundle());
                previous.Activity.PerformStop();
                if (previous.NoHistory)
                {
                    // As Android: an activity without history is finished once the user leaves it.
                    previous.Activity.Finish();
                }
            }
        }

        private void BringToFront(Record record)
        {
            if (record.Activity.State == ActivityState.Stopped || record.Activity.State == ActivityState.Created)
            {
                record.Activity.PerformStart();
            }
            foreach (Action result in record.PendingResults.ToArray())
            {
                record.PendingResults.Remove(result);
                result();
            }
            if (record.Activity.State != ActivityState.Resumed)
            {
                record.Activity.PerformResume();
            }
        }

        // Stops and destroys an activity and takes it off the stack; its result goes to its caller.
        private void Destroy(Record record)
        {
            Activity activity = record.Activity;
            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started)
            {
                activity.PerformStop();
            }
            stack.Remove(record);
            if (activity.State != ActivityState.Destroyed)
            {
                activity.PerformDestroy();
            }
        }

        // DeviceHooks.FinishActivity (on the main thread).
        private void FinishNow(Activity activity)
        {
            Record record = stack.FirstOrDefault(r => r.Activity == activity);
            if (record == null)
            {
                if (activity.State != ActivityState.Destroyed && activity.State != ActivityState.Initialized)
                {
                    activity.PerformDestroy();
                }
                return;
            }
            bool wasTop = record == Top;
            Record caller = record.Caller == null ? null : stack.FirstOrDefault(r => r.Activity == record.Caller);
            if (caller != null && caller != record)
            {
                int requestCode = record.RequestCode;
                Result resultCode = activity.ResultCode;
                Intent data = activity.ResultData;
                caller.PendingResults.Add(() => caller.Activity.PerformActivityResult(requestCode, resultCode, data));
            }
            if (wasTop)
            {
                if (activity.State == ActivityState.Resumed)
                {
                    activity.PerformPause();
                }
                stack.Remove(record);
                Record below = Top;
                if (below != null)
                {
                    BringToFront(below);
                }
                stack.Add(record);
            }
            Destroy(record);
        }

        private static string DescribeIntent(Intent intent)
        {
            StringBuilder text = new StringBuilder(intent.Action ?? "(no action)");
            if (intent.Data != null)
            {
                text.Append(' ').Append(intent.DataString);
            }
            if (intent.Type != null)
            {
                text.Append(" type=").Append(intent.Type);
            }
            if (intent.Component != null)
            {
                text.Append(" component=").Append(intent.Component.ClassName);
            }
            Bundle extras = intent.Extras;
            if (extras != null)
            {
                foreach (string key in extras.KeySet())
                {
                    text.Append(' ').Append(key).Append('=').Append(ScreenPrinter.Clip(Convert.ToString(extras.Get(key), CultureInfo.InvariantCulture)));
                }
            }
            return text.ToString();
        }

        // ---- the screen -----------------------------------------------------------------------------

        public string Screen()
        {
            return Invoke(() =>
            {
                StringBuilder output = new StringBuilder();
                Record top = Top;
                if (top == null)
                {
                    output.AppendLine("== (no activity: the app is closed) ==");
                }
                else
                {
                    Print(output, () => Printer.PrintActivity(output, top.Activity));
                }
                foreach (Dialog dialog in ShownDialogs())
                {
                    Print(output, () => Printer.PrintDialog(output, dialog));
                }
                Toast toast = toastShown;
                toastShown = null;
                if (toast != null)
                {
                    output.Append("toast: \"").Append(ScreenPrinter.Clip(toast.Text)).AppendLine("\"");
                }
                lock (notes)
                {
                    foreach (string note in notes)
                    {
                        output.AppendLine(note);
                    }
                    notes.Clear();
                }
                return output.ToString();
            });
        }

        // Reading the screen runs the app's adapters: what they throw is a crash, and the rest still prints.
        private void Print(StringBuilder output, Action print)
        {
            try
            {
                print();
            }
            catch (Exception e)
            {
                output.AppendLine("(the screen could not be read to the end)");
                Crash(e);
            }
        }

        // ---- finding views --------------------------------------------------------------------------

        // The visible view with this Resource.Id name ("name" or "name:N" for the N-th, from 0), in the
        // top dialog first, then the activity; a view without id by its class name.
        public View Find(string name)
        {
            return Invoke(() =>
            {
                int index = 0;
                int colon = name.LastIndexOf(':');
                if (colon > 0 && int.TryParse(name.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                {
                    index = n;
                    name = name.Substring(0, colon);
                }
                int id = Resources.IdOf(name);
                // a view the app made without an id is named by its class ("ImageButton:1")
                bool byType = id == 0 && Roots().Any(root => ScreenPrinter.Visible(root, true).Any(v => v.Id == 0 && v.GetType().Name == name));
                if (id == 0 && !byType)
                {
                    throw new DeviceException("no id named '" + name + "' in Resource.Id");
                }
                List<View> found = new List<View>();
                bool hidden = false;
                foreach (View root in Roots())
                {
                    Printer.LayoutRows(root);
                    found.AddRange(ScreenPrinter.Visible(root, true).Where(v => byType ? v.Id == 0 && v.GetType().Name == name : v.Id == id));
                    hidden |= !byType && root.FindViewById(id) != null;
                }
                if (index < found.Count)
                {
                    return found[index];
                }
                throw new DeviceException(found.Count > 0 ? "only " + found.Count + " views #" + name + " are on the screen" : hidden ? "#" + name + " is not visible" : "no view #" + name + " on the screen");
            });
        }

        public T Find<T>(string name) where T : View
        {
            View view = Find(name);
            return view as T ?? throw new DeviceException("#" + name + " is a " + view.GetType().Name + ", not a " + typeof(T).Name);
        }

        private IEnumerable<View> Roots()
        {
            foreach (Dialog dialog in ShownDialogs().Reverse())
            {
                yield return dialog.Window.DecorView;
            }
            if (Top != null)
            {
                yield return Top.Activity.Window.DecorView;
            }
        }

        private Record RequireTop() => Top ?? throw new DeviceException("no activity is on the screen");

        // ---- commands -------------------------------------------------------------------------------

        // A tap: the view's click listener, else the nearest parent that listens, else the list the view is a row of.
        public void Tap(string id)
        {
            View view = Find(id);
            Invoke(() =>
            {
                // A disabled view makes the command fail, and LongTap, TypeText and Check do the
                // same. On Android a tap on a disabled view is taken in silently, with no click.
                if (!view.Enabled)
                {
                    throw new DeviceException("#" + id + " is disabled");
                }
                // No touch events are sent: the click or item click is performed directly. So
                // OnTouch listeners and gesture handling never see a tap, unlike a finger on a
                // device.
                if (view is CompoundButton)
                {
                    view.PerformClick();
                    return;
                }
                for (View target = view; target != null; target = target.Parent as View)
                {
                    if (target is AdapterView list && target != view)
                    {
                        View row = view;
                        while (row.Parent != list)
                        {
                            row = (View)row.Parent;
                        }
                        int position = list.GetPositionForView(row);
                        if (position >= 0 && list.PerformItemClick(row, position, list.GetItemIdAtPosition(position)))
                        {
                            return;
                        }
                    }
                    if (target.HasOnClickListeners && target.Enabled)
                    {
                        target.PerformClick();
                        return;
                    }
                }
                Note("tap: nothing on #" + id + " listens for taps");
            });
        }

        /// <summary>A long press on a view (its LongClick listeners).</summary>
        public void LongTap(string id)
        {
            View view = Find(id);
            Invoke(() =>
            {
                if (!view.Enabled)
                {
                    throw new DeviceException("#" + id + " is disabled");
                }
                if (!view.PerformLongClick())
                {
                    Note("longtap: nothing on #" + id + " listens for long presses");
                }
            });
        }

        public void TypeText(string id, string text)
        {
            TextView view = Find<TextView>(id);
            Invoke(() =>
            {
                if (!view.Enabled)
                {
                    throw new DeviceException("#" + id + " is disabled");
                }
                view.RequestFocus();
                // typing is key events: as on Android, they clear the field's error
                view.Error = null;
                // The whole text replaces the field's content at once. A keyboard on a device
                // instead adds what is typed at the cursor, keeping the text already there.
                view.Text = text ?? string.Empty;
            });
        }

        public void Check(string id)
        {
            View view = Find(id);
            Invoke(() =>
            {
                if (!view.Enabled)
                {
                    throw new DeviceException("#" + id + " is disabled");
                }
                PropertyInfo property = view.GetType().GetProperty("Checked", BindingFlags.Public | BindingFlags.Instance);
                if (view is CompoundButton || (property?.PropertyType == typeof(bool) && view.HasOnClickListeners))
                {
                    view.PerformClick();
                }
                else if (property != null && property.PropertyType == typeof(bool) && property.CanWrite)
                {
                    property.SetValue(view, !(bool)property.GetValue(view));
                }
                else
                {
                    throw new DeviceException("#" + id + " (" + view.GetType().Name + ") cannot be checked");
                }
            });
        }

        public void Item(string id, int position, bool longPress)
        {
            View view = Find(id);
            Invoke(() =>
            {
                if (view is AdapterView list)
                {
                    list.LayoutRows();
                    if (position < 0 || position >= list.Count)
                    {
                        throw new DeviceException("#" + id + " has " + list.Count + " rows");
                    }
                    if (list is ListView rows && !(list is ExpandableListView) && rows.HeaderViewsCount == 0 && rows.Adapter != null && !rows.Adapter.IsEnabled(position))
                    {
                        // as Android: a touch on a row its adapter does not enable selects nothing
                        Note("item: row " + position + " of #" + id + " is not enabled");
                        return;
                    }
                    bool handled = longPress ? list.PerformItemLongClick(position) : list.PerformItemClick(position);
                    if (!handled)
                    {
                        Note((longPress ? "longitem" : "item") + ": #" + id + " does not listen for " + (longPress ? "long presses" : "item taps"));
                    }
                    return;
                }
                if (view is AndroidX.RecyclerView.Widget.RecyclerView recycler)
                {
                    recycler.LayoutRows();
                    IReadOnlyList<AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder> holders = recycler.RowHolders;
                    if (position < 0 || position >= holders.Count)
                    {
                        throw new DeviceException("#" + id + " has " + holders.Count + " rows");
                    }
                    View row = holders[position].ItemView;
                    bool handled = longPress ? row.PerformLongClick() : row.PerformClick();
                    if (!handled)
                    {
                        Note("item: row " + position + " of #" + id + " does not listen for taps");
                    }
                    return;
                }
                throw new DeviceException("#" + id + " (" + view.GetType().Name + ") is not a list");
            });
        }

        // The options menu item with this id: the activity's OnOptionsItemSelected, then its fragments'.
        public void Menu(string id)
        {
            int itemId = Resources.IdOf(id);
            if (itemId == 0)
            {
                throw new DeviceException("no id named '" + id + "' in Resource.Id");
            }
            Invoke(() =>
            {
                Activity activity = RequireTop().Activity;
                EnsureOptionsMenu(activity);
                // An id missing from the built menu still reaches OnOptionsItemSelected through a
                // new item, whereas on a device only an item present in the menu can be chosen.
                IMenuItem item = activity.OptionsMenu.FindItem(itemId) ?? new SimpleMenuItem(0, itemId, id);
                if (!item.IsVisible || !item.IsEnabled)
                {
                    throw new DeviceException("menu item #" + id + " is " + (item.IsVisible ? "disabled" : "hidden"));
                }
                if (Select(activity, item))
                {
                    return;
                }
                foreach (Fragment fragment in Fragments(activity.FragmentManager).Where(f => f.HasOptionsMenu))
                {
                    if (Select(fragment, item))
                    {
                        return;
                    }
                }
                Note("menu: nothing handled #" + id);
            });
        }

        // As Android once an activity is resumed (and again after InvalidateOptionsMenu): the activity
        // and its fragments with a menu build the options menu.
        private void EnsureOptionsMenu(Activity activity)
        {
            if (activity.OptionsMenu == null)
            {
                SimpleMenu menu = new SimpleMenu();
                activity.OptionsMenu = menu;
                // Only OnCreateOptionsMenu runs when the menu is built. Android also calls
                // OnPrepareOptionsMenu each time before the menu is shown, and this host never
                // calls it.
                activity.OnCreateOptionsMenu(menu);
                foreach (Fragment fragment in Fragments(activity.FragmentManager).Where(f => f.HasOptionsMenu))
                {
                    fragment.OnCreateOptionsMenu(menu, activity.MenuInflater);
                }
            }
        }

        private void EnsureOptionsMenu()
        {
            Invoke(() =>
            {
                Activity activity = stack.Count == 0 ? null : stack[stack.Count - 1].Activity;
                if (activity != null && activity.State == ActivityState.Resumed)
                {
                    EnsureOptionsMenu(activity);
                }
            });
        }

        private static bool Select(object target, IMenuItem item)
        {
            MethodInfo method = target.GetType().GetMethod("OnOptionsItemSelected", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IMenuItem) }, null);
            return method != null && method.Invoke(target, new object[] { item }) is bool handled && handled;
        }

        private static IEnumerable<Fragment> Fragments(FragmentManager manager)
        {
            foreach (Fragment fragment in manager.Fragments)
            {
                yield return fragment;
                foreach (Fragment child in Fragments(fragment.ChildFragmentManager))
                {
                    yield return child;
                }
            }
        }

        // Back: the top dialog when one is shown, else the top activity's OnBackPressed.
        public void Back()
        {
            Invoke(() =>
            {
                Dialog dialog = ShownDialogs().LastOrDefault();
                if (dialog != null)
                {
                    dialog.OnBackPressed();
                    return;
                }
                Activity activity = RequireTop().Activity;
                if (ScreenPrinter.Visible(activity.Window.DecorView).OfType<AndroidX.DrawerLayout.Widget.DrawerLayout>().Any(d => d.CloseDrawersOnBack()))
                {
                    return;
                }
                activity.OnBackPressed();
            });
        }

        // A button of the top dialog (positive, negative, neutral) or its list item N.
        public void DialogButton(string which)
        {
            Invoke(() =>
            {
                Dialog dialog = ShownDialogs().LastOrDefault() ?? throw new DeviceException("no dialog is open");
                int button;
                switch (which?.ToLowerInvariant())
                {
                    case "positive":
                        button = Dialog.ButtonPositive;
                        break;
                    case "negative":
                        button = Dialog.ButtonNegative;
                        break;
                    case "neutral":
                        button = Dialog.ButtonNeutral;
                        break;
                    default:
                        if (!int.TryParse(which, NumberStyles.None, CultureInfo.InvariantCulture, out button))
                        {
                            throw new DeviceException("dialog takes positive, negative, neutral or an item number");
                        }
                        break;
                }
                if (!dialog.PerformButton(button))
                {
                    throw new DeviceException("the dialog has no " + which + (button >= 0 ? " item" : " button"));
                }
            });
        }

        // A swipe: a ViewPager turns a page (left = to the next), a SwipeRefreshLayout refreshes (down),
        // other views take it through their own Swipe(bool toNext); a list row (or a view in one) is swiped across by a finger.
        public void Swipe(string id, string direction)
        {
            View view = Find(id);
            bool toNext;
            switch (direction?.ToLowerInvariant())
            {
                case "left":
                    toNext = true;
                    break;
                case "right":
                    toNext = false;
                    break;
                case "down":
                    toNext = false;
                    break;
                default:
                    throw new DeviceException("swipe takes left, right or down");
            }
            Invoke(() =>
            {
                if (view is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresh)
                {
                    refresh.PullToRefresh();
                    return;
                }
                if (view is AndroidX.ViewPager.Widget.ViewPager pager)
                {
                    pager.Swipe(toNext);
                    return;
                }
                MethodInfo swipe = view.GetType().GetMethod("Swipe", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(bool) }, null);
                if (swipe == null && direction.ToLowerInvariant() != "down" && SwipeRow(view, toNext))
                {
                    return;
                }
                if (swipe == null)
                {
                    throw new DeviceException("#" + id + " (" + view.GetType().Name + ") cannot be swiped");
                }
                swipe.Invoke(view, new object[] { toNext });
            });
        }

        // A list row (or a view in one) swiped: a finger slides across the row, the events going to its list as
        // Android hands them to the list's touch listener. Rows get the places a laid-out list gives them (stacked,
        // the list's width) so that the listener finds the row under the finger. False when the view is in no list row.
        private static bool SwipeRow(View view, bool toNext)
        {
            View row = view;
            while (row?.Parent is View parent && !(parent is AbsListView))
            {
                row = parent;
            }
            if (!(row?.Parent is AbsListView list))
            {
                return false;
            }
            int width = list.Width > 0 ? list.Width : Android.Gms.Maps.GoogleMap.DefaultViewportWidth;
            int top = 0;
            for (int i = 0; i < list.ChildCount; i++)
            {
                View child = list.GetChildAt(i);
                int height = child.Height > 0 ? child.Height : 100;
                child.Layout(0, top, width, top + height);
                top += height;
            }
            list.Layout(list.Left, list.Top, list.Left + width, list.Top + Math.Max(list.Height, top));
            int[] at = new int[2];
            list.GetLocationOnScreen(at);
            float y = at[1] + row.Top + row.Height / 2f;
            MotionEvent Touch(MotionEventActions action, double fraction) =>
                new MotionEvent(action, (float)(width * fraction), y - at[1]) { RawX = at[0] + (float)(width * fraction), RawY = y };
            list.DispatchTouchEvent(Touch(MotionEventActions.Down, toNext ? 0.9 : 0.1));
            list.DispatchTouchEvent(Touch(MotionEventActions.Move, toNext ? 0.1 : 0.9));
            list.DispatchTouchEvent(Touch(MotionEventActions.Up, toNext ? 0.1 : 0.9));
            return true;
        }

        public void Geo(double latitude, double longitude)
        {
            Invoke(() => Android.Gms.Location.FusedLocationProviderClient.SetCurrentLocation(latitude, longitude));
        }

        // `heading DEGREES`: the device's compass reads that heading (a device never given one has no compass).
        public void Heading(float degrees)
        {
            Invoke(() => Android.Hardware.SensorManager.SetHeading(degrees));
        }

        // `finger` touches the sensor with the enrolled finger, `finger wrong` with one it does not know.
        public void Finger(bool recognized = true)
        {
            Invoke(() =>
            {
                if (!Android.Hardware.Fingerprints.FingerprintManager.TouchSensor(recognized))
                {
                    Note("finger: nothing is waiting for a fingerprint");
                }
            });
        }

        // `open URL`: a link delivered as Android delivers it: a VIEW intent (browsable) to the app's
        // activity whose [IntentFilter] takes its scheme, host and path; a link no filter takes goes to the browser.
        public void OpenUrl(string url)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            intent.AddCategory(Intent.CategoryBrowsable);
            intent.AddFlags(ActivityFlags.NewTask);
            Type target = App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => Matches(f, url)));
            if (target != null)
            {
                intent.SetComponent(new ComponentName(Application, target));
            }
            Invoke(() => StartActivityNow(Application, intent, -1));
        }

        // `pause`: the app goes to the background (home pressed): the top activity is paused, saves its state and stops.
        public void Pause()
        {
            Invoke(() =>
            {
                Record top = RequireTop();
                if (top.Activity.State != ActivityState.Resumed)
                {
                    throw new DeviceException("the app is not in the foreground");
                }
                top.Activity.PerformPause();
                top.Activity.PerformSaveInstanceState(new Bundle());
                top.Activity.PerformStop();
            });
        }

        // `resume`: the app comes back from the background: the top activity restarts and resumes.
        public void Resume()
        {
            Invoke(() =>
            {
                Record top = RequireTop();
                if (top.Activity.State != ActivityState.Stopped)
                {
                    throw new DeviceException("the app is not in the background");
                }
                BringToFront(top);
            });
        }

        // `shortcut ID`: the launcher's shortcut with this id (the launcher activity's "android.app.shortcuts"
        // meta-data, from Resources/xml): its intents are started as the launcher does, in a new, cleared task.
        public void Shortcut(string id)
        {
            Type launcher = App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
            string resource = launcher?.GetCustomAttributes<MetaDataAttribute>(false).FirstOrDefault(m => m.Name == "android.app.shortcuts")?.Resource
                ?? throw new DeviceException("the launcher activity declares no shortcuts");
            System.Xml.Linq.XDocument xml = Resources.Xml(resource) ?? throw new DeviceException("no resource " + resource);
            System.Xml.Linq.XElement[] shortcuts = xml.Root.Elements("shortcut").Where(e => AppResources.AndroidAttribute(e, "enabled") != "false").ToArray();
            System.Xml.Linq.XElement shortcut = shortcuts.FirstOrDefault(e => AppResources.AndroidAttribute(e, "shortcutId") == id)
                ?? throw new DeviceException("no shortcut '" + id + "'; the shortcuts are: " + string.Join(", ", shortcuts.Select(e => AppResources.AndroidAttribute(e, "shortcutId"))));
            Invoke(() =>
            {
                ActivityFlags flags = ActivityFlags.NewTask | ActivityFlags.ClearTask;
                // Each intent's activity is created and run in turn, each earlier one paused and
                // stopped as the next starts. Android starts a shortcut's intents as a back stack:
                // it creates only the last activity, and the others when the user goes back to
                // them.
                foreach (System.Xml.Linq.XElement element in shortcut.Elements("intent"))
                {
                    Intent intent = new Intent(AppResources.AndroidAttribute(element, "action") ?? Intent.ActionView);
                    string data = AppResources.AndroidAttribute(element, "data");
                    if (data != null)
                    {
                        intent.SetData(Android.Net.Uri.Parse(data));
                    }
                    intent.SetComponent(new ComponentName(AppResources.AndroidAttribute(element, "targetPackage") ?? Application.PackageName, AppResources.AndroidAttribute(element, "targetClass")));
                    intent.AddFlags(flags);
                    flags = ActivityFlags.NewTask;
                    StartActivityNow(Application, intent, -1);
                }
            });
        }

        // As Android's intent resolution for a VIEW link: the action, the scheme, the host and the path.
        private static bool Matches(IntentFilterAttribute filter, string url)
        {
            // Categories are not checked here, though Android needs BROWSABLE (and DEFAULT) in the
            // filter for a link to reach it. Path patterns are not read either.
            if (filter.Actions == null || !filter.Actions.Contains(Intent.ActionView) || filter.DataScheme == null)
            {
                return false;
            }
            int colon = url.IndexOf(':');
            // Scheme and host are compared without regard to case, while Android matches both
            // case-sensitively. A filter host starting with "*" is a wildcard on Android but must
            // match exactly here.
            if (colon <= 0 || !string.Equals(url.Substring(0, colon), filter.DataScheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string rest = url.Substring(colon + 1);
            string host = string.Empty;
            string path = string.Empty;
            if (rest.StartsWith("//", StringComparison.Ordinal))
            {
                int end = rest.IndexOfAny(new[] { '/', '?', '#' }, 2);
                host = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                int at = host.LastIndexOf('@');
                host = at < 0 ? host : host.Substring(at + 1);
                int port = host.IndexOf(':');
                host = port < 0 ? host : host.Substring(0, port);
                path = end < 0 || rest[end] != '/' ? string.Empty : rest.Substring(end).Split('?', '#')[0];
            }
            if (filter.DataHost != null && !string.Equals(host, filter.DataHost, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(filter.DataPath) && path != filter.DataPath)
            {
                return false;
            }
            return string.IsNullOrEmpty(filter.DataPathPrefix) || path.StartsWith(filter.DataPathPrefix, StringComparison.Ordinal);
        }

        // Answers the latest camera, gallery or file request with FILE: the camera writes it to the file the
        // request names (its result holds no data, as a camera given EXTRA_OUTPUT); a picker returns its URI.
        public void Pick(string file)
        {
            string path = Path.GetFullPath(file);
            if (!File.Exists(path))
            {
                throw new DeviceException("no such file: " + path);
            }
            Invoke(() =>
            {
                DeviceHooks.StartRequest request = picks.LastOrDefault(r => stack.Any(record => record.Activity == r.From));
                picks.Clear();
                if (request == null)
                {
                    throw new DeviceException("pick: nothing is waiting for a file");
                }
                Intent asked = request.Intent.Action == Intent.ActionChooser ? (Intent)request.Intent.GetParcelableExtra(Intent.ExtraIntent) : request.Intent;
                Intent data = null;
                if (asked.Action == Android.Provider.MediaStore.ActionImageCapture)
                {
                    Android.Net.Uri output = asked.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
                    using (Stream target = ((Context)request.From).ContentResolver.OpenOutputStream(output))
                    using (Stream source = File.OpenRead(path))
                    {
                        source.CopyTo(target);
                    }
                }
                else
                {
                    // The picker answers with a file: URI. A picker on a device returns a content:
                    // URI, and that URI can be opened only through the ContentResolver.
                    data = new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
                }
                ((Activity)request.From).PerformActivityResult(request.RequestCode, Result.Ok, data);
            });
        }

        // The map of the current screen (the visible MapView, else the last map handed to the app).
        public Android.Gms.Maps.GoogleMap Map()
        {
            return Invoke(() =>
            {
                foreach (View root in Roots())
                {
                    if (ScreenPrinter.Visible(root).OfType<Android.Gms.Maps.MapView>().FirstOrDefault() is Android.Gms.Maps.MapView view)
                    {
                        return view.Map;
                    }
                }
                return Android.Gms.Maps.GoogleMap.Last ?? throw new DeviceException("no map is on the screen");
            });
        }

        public void MapTap(double latitude, double longitude)
        {
            Android.Gms.Maps.GoogleMap map = Map();
            Invoke(() => map.RaiseMapClick(new Android.Gms.Maps.Model.LatLng(latitude, longitude)));
        }

        // A pan and zoom by the user's fingers: a touch goes down on the map, the camera moves there, the touch comes up.
        public void MapMove(double latitude, double longitude, float zoom)
        {
            Android.Gms.Maps.GoogleMap map = Map();
            Invoke(() =>
            {
                View view = Roots().SelectMany(root => ScreenPrinter.Visible(root).OfType<Android.Gms.Maps.MapView>()).FirstOrDefault(v => v.Map == map);
                view?.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 1, 1));
                map.MoveCamera(Android.Gms.Maps.CameraUpdateFactory.NewLatLngZoom(new Android.Gms.Maps.Model.LatLng(latitude, longitude), zoom));
                view?.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 1, 1));
            });
        }

        // A finger goes down on the view at FROM percent of its width, moves to TO percent and comes up (a range bar's thumb dragged).
        // Nothing is laid out, so a view without a width is first laid out across the screen.
        public void Drag(string id, double from, double to)
        {
            View view = Find(id);
            Invoke(() =>
            {
                if (view.Width <= 0)
                {
                    view.Layout(0, 0, Android.Gms.Maps.GoogleMap.DefaultViewportWidth, Math.Max(view.Height, 1));
                }
                float At(double percent) => (float)(view.Width * Math.Max(0, Math.Min(100, percent)) / 100);
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, At(from), 0));
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Move, At(to), 0));
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, At(to), 0));
            });
        }

        // Drags a seek bar's thumb, or spins a number picker, to the value, as the user would.
        public void Slide(string id, int value)
        {
            View view = Find(id);
            Invoke(() =>
            {
                if (view is SeekBar seekBar)
                {
                    seekBar.SlideTo(value);
                }
                else if (view is NumberPicker picker)
                {
                    picker.Value = Math.Max(picker.MinValue, Math.Min(picker.MaxValue, value));
                }
                else
                {
                    throw new DeviceException("#" + id + " is neither a seek bar nor a number picker");
                }
            });
        }

        public void MapMarker(int index)
        {
            Android.Gms.Maps.GoogleMap map = Map();
            Invoke(() =>
            {
                if (index < 0 || index >= map.Markers.Count)
                {
                    throw new DeviceException("the map has " + map.Markers.Count + " markers");
                }
                map.RaiseMarkerClick(index);
            });
        }

        // ---- the typed commands ---------------------------------------------------------------------

        public const string Help = "commands: screen | tap ID | longtap ID | type ID TEXT | check ID | item ID POSITION | longitem ID POSITION | menu ID | back | "
            + "dialog positive|negative|neutral|ITEM | swipe ID left|right|down (also a list row) | geo LAT LNG | heading DEGREES | finger [wrong] | map tap LAT LNG | map marker INDEX | map move LAT LNG ZOOM | slide ID VALUE | drag ID FROM TO | open URL | shortcut ID | pause | resume | pick FILE | wait [SECONDS] | quit";

        // Runs one command line, lets the app settle and returns the screen (errors first).
        public string Execute(string line)
        {
            string[] words = (line ?? string.Empty).Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string error = null;
            long timers = Timer.ActiveCount;
            try
            {
                if (words.Length == 0 || words[0] == "screen")
                {
                    return Screen();
                }
                Run(words, line.Trim());
            }
            catch (DeviceException e)
            {
                error = "error: " + e.Message;
            }
            catch (Exception e) when (!(e is DeviceException))
            {
                Crash(e);
            }
            if (words.Length > 0 && words[0] != "wait")
            {
                Settle(timers);
            }
            EnsureOptionsMenu();
            string screen = Screen();
            return error == null ? screen : error + System.Environment.NewLine + screen;
        }

        private void Run(string[] words, string line)
        {
            string command = words[0].ToLowerInvariant();
            switch (command)
            {
                case "tap":
                    Need(words, 2);
                    Tap(words[1]);
                    break;
                case "longtap":
                    Need(words, 2);
                    LongTap(words[1]);
                    break;
                case "type":
                    Need(words, 2);
                    // TEXT is the rest of the line, spaces kept.
                    int start = line.IndexOf(words[1], line.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length, StringComparison.Ordinal) + words[1].Length;
                    string text = start < line.Length ? line.Substring(start).TrimStart() : string.Empty;
                    TypeText(words[1], text);
                    break;
                case "check":
                    Need(words, 2);
                    Check(words[1]);
                    break;
                case "item":
                case "longitem":
                    Need(words, 3);
                    Item(words[1], Int(words[2]), command == "longitem");
                    break;
                case "menu":
                    Need(words, 2);
                    Menu(words[1]);
                    break;
                case "back":
                    Back();
                    break;
                case "dialog":
                    Need(words, 2);
                    DialogButton(words[1]);
                    break;
                case "swipe":
                    Need(words, 3);
                    Swipe(words[1], words[2]);
                    break;
                case "geo":
                    Need(words, 3);
                    Geo(Number(words[1]), Number(words[2]));
                    break;
                case "heading":
                    Need(words, 2);
                    Heading((float)Number(words[1]));
                    break;
                case "finger":
                    Finger(words.Length < 2 || words[1] != "wrong");
                    break;
                case "map":
                    Need(words, 3);
                    if (words[1] == "tap")
                    {
                        Need(words, 4);
                        MapTap(Number(words[2]), Number(words[3]));
                    }
                    else if (words[1] == "marker")
                    {
                        MapMarker(Int(words[2]));
                    }
                    else if (words[1] == "move")
                    {
                        Need(words, 5);
                        MapMove(Number(words[2]), Number(words[3]), (float)Number(words[4]));
                    }
                    else
                    {
                        throw new DeviceException("map takes: tap LAT LNG | marker INDEX | move LAT LNG ZOOM");
                    }
                    break;
                case "open":
                    Need(words, 2);
                    OpenUrl(words[1]);
                    break;
                case "shortcut":
                    Need(words, 2);
                    Shortcut(words[1]);
                    break;
                case "pause":
                    Pause();
                    break;
                case "resume":
                    Resume();
                    break;
                case "drag":
                    Need(words, 4);
                    Drag(words[1], Number(words[2]), Number(words[3]));
                    break;
                case "slide":
                    Need(words, 3);
                    Slide(words[1], Int(words[2]));
                    break;
                case "pick":
                    Need(words, 2);
                    // FILE is the rest of the line, spaces kept.
                    Pick(line.Substring(line.IndexOf(words[1], words[0].Length, StringComparison.Ordinal)));
                    break;
                case "wait":
                    // `wait SECONDS`: time passes first (the app's timers run), then as `wait`.
                    if (words.Length > 1)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    }
                    Wait();
                    break;
                default:
                    throw new DeviceException("unknown command '" + words[0] + "'. " + Help);
            }
        }

        private static void Need(string[] words, int count)
        {
            if (words.Length < count)
            {
                throw new DeviceException("'" + words[0] + "' needs more. " + Help);
            }
        }

        private static int Int(string word)
        {
            return int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : throw new DeviceException("not a number: " + word);
        }

        private static double Number(string word)
        {
            return double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : throw new DeviceException("not a number: " + word);
        }

        public void Dispose()
        {
            if (stopping)
            {
                return;
            }
            stopping = true;
            wake.Set();
            if (Thread.CurrentThread != uiThread)
            {
                uiThread.Join(TimeSpan.FromSeconds(5));
            }
            Toast.Shown -= OnToast;
            Android.Media.MediaPlayer.Reported = null;
            DeviceHooks.StartActivity = null;
            DeviceHooks.FinishActivity = null;
            LayoutInflater.InflateHook = null;
            MenuInflater.InflateHook = null;
            if (options.Log != null)
            {
                Android.Util.Log.Written = null;
            }
            DeviceHooks.Reset();
            UiQueue.Clear();
            UiQueue.UiThreadId = 0;
            lock (Running)
            {
                current = null;
            }
        }
    }
}
