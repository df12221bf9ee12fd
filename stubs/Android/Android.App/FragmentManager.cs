// Stand-in for Android.App.FragmentManager and FragmentTransaction (Mono.Android): transactions
// add, replace, remove, show and hide fragments, put their views in their containers and keep a back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum PopBackStackFlags
    {
        None = 0,
        Inclusive = 1
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly Fragment parent;
        private readonly List<Fragment> added = new List<Fragment>();
        private readonly List<BackStackRecord> backStack = new List<BackStackRecord>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private FragmentState state;
        private int nextCommitId;

        internal FragmentManager(Activity activity, Fragment parent)
        {
            this.activity = activity;
            this.parent = parent;
        }

        private Activity HostActivity => activity ?? parent?.Activity;

        public int BackStackEntryCount => backStack.Count;

        // The fragments added now, in the order they were added.
        public IList<Fragment> Fragments => added.ToList();

        public event EventHandler BackStackChanged;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
            {
                return null;
            }
            for (int i = added.Count - 1; i >= 0; i--)
            {
                if (added[i].Tag == tag)
                {
                    return added[i];
                }
            }
            foreach (BackStackRecord record in Enumerable.Reverse(backStack))
            {
                Fragment found = record.Fragments.LastOrDefault(f => f.Tag == tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public Fragment FindFragmentById(int id)
        {
            for (int i = added.Count - 1; i >= 0; i--)
            {
                if (added[i].Id == id)
                {
                    return added[i];
                }
            }
            return null;
        }

        public IBackStackEntry GetBackStackEntryAt(int index) => backStack[index];

        public bool ExecutePendingTransactions()
        {
            bool any = false;
            while (true)
            {
                FragmentTransaction next;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        return any;
                    }
                    next = pending[0];
                    pending.RemoveAt(0);
                }
                Execute(next);
                any = true;
            }
        }

        // As on Android, a pop is queued in order with the commits: it runs after those made before it, before those made after it.
        public void PopBackStack()
        {
            List<FragmentTransaction> earlier = PendingNow();
            UiQueue.Post(() => { ExecuteEarlier(earlier); PopLast(); });
        }

        public void PopBackStack(string name, PopBackStackFlags flags)
        {
            List<FragmentTransaction> earlier = PendingNow();
            UiQueue.Post(() => { ExecuteEarlier(earlier); PopNamed(name, flags); });
        }

        private List<FragmentTransaction> PendingNow()
        {
            lock (pending)
            {
                return pending.ToList();
            }
        }

        private void ExecuteEarlier(List<FragmentTransaction> earlier)
        {
            foreach (FragmentTransaction transaction in earlier)
            {
                lock (pending)
                {
                    if (!pending.Remove(transaction))
                    {
                        continue;
                    }
                }
                Execute(transaction);
            }
        }

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopLast();
        }

        private bool PopLast()
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            PopTo(backStack.Count - 1);
            return true;
        }

        public bool PopBackStackImmediate(string name, PopBackStackFlags flags)
        {
            ExecutePendingTransactions();
            return PopNamed(name, flags);
        }

        private bool PopNamed(string name, PopBackStackFlags flags)
        {
            int index;
            if (name == null)
            {
                index = (flags & PopBackStackFlags.Inclusive) != 0 ? 0 : backStack.Count;
            }
            else
            {
                index = backStack.FindLastIndex(r => r.Name == name);
                if (index < 0)
                {
                    return false;
                }
                if ((flags & PopBackStackFlags.Inclusive) == 0)
                {
                    index++;
                }
            }
            if (index >= backStack.Count)
            {
                return false;
            }
            PopTo(index);
            return true;
        }

        internal int Enqueue(FragmentTransaction transaction, bool now)
        {
            int id = transaction.AddToBackStackRequested ? nextCommitId++ : -1;
            if (now)
            {
                ExecutePendingTransactions();
                Execute(transaction);
                return id;
            }
            lock (pending)
            {
                pending.Add(transaction);
            }
            UiQueue.Post(() => ExecutePendingTransactions());
            return id;
        }

        private void Execute(FragmentTransaction transaction)
        {
            BackStackRecord record = transaction.AddToBackStackRequested ? new BackStackRecord(transaction.BackStackName) : null;
            foreach (FragmentTransaction.Op op in transaction.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        record?.Undo.Add(() => RemoveFragment(op.Fragment, false));
                        break;
                    case FragmentTransaction.OpKind.Replace:
                        List<Fragment> replaced = added.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList();
                        foreach (Fragment old in replaced)
                        {
                            RemoveFragment(old, record != null);
                        }
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        if (record != null)
                        {
                            record.Undo.Add(() =>
                            {
                                RemoveFragment(op.Fragment, false);
                                foreach (Fragment old in replaced)
                                {
                                    AddFragment(old, old.Id, old.Tag);
                                }
                            });
                        }
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        int removedId = op.Fragment.Id;
                        RemoveFragment(op.Fragment, record != null);
                        record?.Undo.Add(() => AddFragment(op.Fragment, removedId, op.Fragment.Tag));
                        break;
                    case FragmentTransaction.OpKind.Hide:
                        SetHidden(op.Fragment, true);
                        record?.Undo.Add(() => SetHidden(op.Fragment, false));
                        break;
                    case FragmentTransaction.OpKind.Show:
                        SetHidden(op.Fragment, false);
                        record?.Undo.Add(() => SetHidden(op.Fragment, true));
                        break;
                    case FragmentTransaction.OpKind.Detach:
                        Detach(op.Fragment);
                        record?.Undo.Add(() => Attach(op.Fragment));
                        break;
                    case FragmentTransaction.OpKind.Attach:
                        Attach(op.Fragment);
                        record?.Undo.Add(() => Detach(op.Fragment));
                        break;
                }
                if (record != null && !record.Fragments.Contains(op.Fragment))
                {
                    record.Fragments.Add(op.Fragment);
                }
            }
            if (record != null)
            {
                backStack.Add(record);
                BackStackChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void PopTo(int index)
        {
            while (backStack.Count > index)
            {
                BackStackRecord record = backStack[backStack.Count - 1];
                backStack.RemoveAt(backStack.Count - 1);
                for (int i = record.Undo.Count - 1; i >= 0; i--)
                {
                    record.Undo[i]();
                }
                foreach (Fragment fragment in record.Fragments)
                {
                    if (!fragment.IsAdded && !backStack.Any(r => r.Fragments.Contains(fragment)))
                    {
                        MoveToState(fragment, FragmentState.Initializing);
                    }
                }
                if (record.Fragments.Any(f => f.HasOptionsMenu))
                {
                    // As Android: fragments with a menu came or went, so the options menu is built again.
                    HostActivity?.InvalidateOptionsMenu();
                }
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddFragment(Fragment fragment, int containerId, string tag)
        {
            if (added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            }
            fragment.FragmentManager = this;
            fragment.ParentFragment = parent;
            fragment.Activity = HostActivity;
            fragment.Id = containerId;
            if (tag != null)
            {
                fragment.Tag = tag;
            }
            fragment.IsAdded = true;
            fragment.IsRemoving = false;
            fragment.IsDetached = false;
            added.Add(fragment);
            MoveToState(fragment, state);
        }

        // Takes the fragment out; one kept for the back stack stays created (its view is destroyed).
        private void RemoveFragment(Fragment fragment, bool keepForBackStack)
        {
            if (!added.Remove(fragment))
            {
                return;
            }
            fragment.IsRemoving = true;
            fragment.IsAdded = false;
            FragmentState target = keepForBackStack ? FragmentState.Created : FragmentState.Initializing;
            MoveToState(fragment, state < target ? state : target);
            fragment.IsRemoving = false;
        }

        private void SetHidden(Fragment fragment, bool hidden)
        {
            if (fragment.IsHidden == hidden)
            {
                return;
            }
            fragment.IsHidden = hidden;
            if (fragment.View != null)
            {
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            }
            fragment.OnHiddenChanged(hidden);
        }

        private void Detach(Fragment fragment)
        {
            if (fragment.IsDetached)
            {
                return;
            }
            fragment.IsDetached = true;
            if (added.Remove(fragment))
            {
                fragment.IsAdded = false;
                MoveToState(fragment, state < FragmentState.Created ? state : FragmentState.Created);
            }
        }

        private void Attach(Fragment fragment)
        {
            if (!fragment.IsDetached)
            {
                return;
            }
            fragment.IsDetached = false;
            if (!added.Contains(fragment))
            {
                added.Add(fragment);
                fragment.IsAdded = true;
                MoveToState(fragment, state);
            }
        }

        // Moves every added fragment to the state of the host (activity or parent fragment).
        internal void DispatchState(FragmentState newState)
        {
            state = newState;
            if (newState > FragmentState.Initializing)
            {
                ExecutePendingTransactions();
            }
            foreach (Fragment fragment in added.ToList())
            {
                MoveToState(fragment, newState);
            }
            if (newState == FragmentState.Initializing)
            {
                foreach (Fragment fragment in backStack.SelectMany(r => r.Fragments).Distinct().ToList())
                {
                    MoveToState(fragment, FragmentState.Initializing);
                }
            }
        }

        internal void DispatchLowMemory()
        {
            foreach (Fragment fragment in added.ToList())
            {
                fragment.OnLowMemory();
                fragment.DispatchChildrenLowMemory();
            }
        }

        internal void DispatchSaveInstanceState(Bundle outState)
        {
            foreach (Fragment fragment in added.ToList())
            {
                fragment.OnSaveInstanceState(new Bundle());
                fragment.DispatchChildrenSave(outState);
            }
        }

        private void MoveToState(Fragment fragment, FragmentState target)
        {
            if (fragment.IsDetached && target > FragmentState.Created)
            {
                target = FragmentState.Created;
            }
            while (fragment.State < target)
            {
                switch (fragment.State)
                {
                    case FragmentState.Initializing:
                        fragment.Activity = HostActivity;
                        fragment.OnAttach((Android.Content.Context)HostActivity);
                        fragment.OnAttach(HostActivity);
                        fragment.OnCreate(null);
                        fragment.State = FragmentState.Created;
                        fragment.DispatchChildren(FragmentState.Created);
                        break;
                    case FragmentState.Created:
                        CreateView(fragment);
                        fragment.OnActivityCreated(null);
                        fragment.OnViewStateRestored(null);
                        fragment.State = FragmentState.ActivityCreated;
                        fragment.DispatchChildren(FragmentState.ActivityCreated);
                        break;
                    case FragmentState.ActivityCreated:
                        fragment.OnStart();
                        fragment.State = FragmentState.Started;
                        fragment.DispatchChildren(FragmentState.Started);
                        break;
                    case FragmentState.Started:
                        fragment.OnResume();
                        fragment.State = FragmentState.Resumed;
                        fragment.DispatchChildren(FragmentState.Resumed);
                        break;
                }
            }
            while (fragment.State > target)
            {
                switch (fragment.State)
                {
                    case FragmentState.Resumed:
                        fragment.DispatchChildren(FragmentState.Started);
                        fragment.OnPause();
                        fragment.State = FragmentState.Started;
                        break;
                    case FragmentState.Started:
                        fragment.DispatchChildren(FragmentState.ActivityCreated);
                        fragment.OnStop();
                        fragment.State = FragmentState.ActivityCreated;
                        break;
                    case FragmentState.ActivityCreated:
                        fragment.DispatchChildren(FragmentState.Created);
                        fragment.OnDestroyView();
                        if (fragment.View != null)
                        {
                            (fragment.View.Parent as ViewGroup)?.RemoveView(fragment.View);
                        }
                        fragment.View = null;
                        fragment.Container = null;
                        fragment.State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        fragment.DispatchChildren(FragmentState.Initializing);
                        fragment.OnDestroy();
                        fragment.OnDetach();
                        fragment.State = FragmentState.Initializing;
                        if (!fragment.IsAdded)
                        {
                            fragment.Activity = null;
                            fragment.FragmentManager = null;
                        }
                        break;
                }
            }
        }

        private void CreateView(Fragment fragment)
        {
            ViewGroup container = null;
            if (fragment.Id != 0)
            {
                View root = parent != null ? parent.View : HostActivity?.Window.DecorView;
                container = root?.FindViewById(fragment.Id) as ViewGroup;
                if (container == null)
                {
                    throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + fragment.Id.ToString("x") + " for fragment " + fragment);
                }
            }
            fragment.Container = container;
            View view = fragment.OnCreateView(LayoutInflater.From(HostActivity), container, null);
            fragment.View = view;
            if (view != null)
            {
                if (container != null && view.Parent == null)
                {
                    container.AddView(view);
                }
                if (fragment.IsHidden)
                {
                    view.Visibility = ViewStates.Gone;
                }
                fragment.OnViewCreated(view, null);
            }
        }

        public partial interface IBackStackEntry : Android.Runtime.IJavaObject
        {
            string Name { get; }
        }

        private sealed class BackStackRecord : Java.Lang.Object, IBackStackEntry
        {
            public BackStackRecord(string name) { Name = name; }
            public string Name { get; }
            public List<Action> Undo { get; } = new List<Action>();
            public List<Fragment> Fragments { get; } = new List<Fragment>();
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind { Add, Replace, Remove, Hide, Show, Detach, Attach }

        internal sealed class Op
        {
            public OpKind Kind;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
        }

        private readonly FragmentManager manager;
        private bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        internal List<Op> Ops { get; } = new List<Op>();
        internal bool AddToBackStackRequested { get; private set; }
        internal string BackStackName { get; private set; }

        private FragmentTransaction With(OpKind kind, Fragment fragment, int containerId = 0, string tag = null)
        {
            if (fragment == null)
            {
                throw new Java.Lang.IllegalArgumentException("Fragment is null");
            }
            Ops.Add(new Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => With(OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => With(OpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => With(OpKind.Replace, fragment, containerViewId);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(OpKind.Replace, fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => With(OpKind.Remove, fragment);
        public FragmentTransaction Hide(Fragment fragment) => With(OpKind.Hide, fragment);
        public FragmentTransaction Show(Fragment fragment) => With(OpKind.Show, fragment);
        public FragmentTransaction Detach(Fragment fragment) => With(OpKind.Detach, fragment);
        public FragmentTransaction Attach(Fragment fragment) => With(OpKind.Attach, fragment);

        public FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackRequested = true;
            BackStackName = name;
            return this;
        }

        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition(FragmentTransit transit) => this;

        public int Commit() => Submit(false);
        public int CommitAllowingStateLoss() => Submit(false);
        public void CommitNow() => Submit(true);
        public void CommitNowAllowingStateLoss() => Submit(true);

        private int Submit(bool now)
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            committed = true;
            return manager.Enqueue(this, now);
        }
    }
}
