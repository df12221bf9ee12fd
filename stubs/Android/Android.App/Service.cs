// Stand-in for Android.App.Service (Mono.Android): started and bound services run in-process;
// the stand-in device creates them by type from the intent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract partial class Service : ContextWrapper
    {
        private static readonly Dictionary<Type, Service> Running = new Dictionary<Type, Service>();
        private static readonly Dictionary<IServiceConnection, (Service Service, ComponentName Name)> Connections = new Dictionary<IServiceConnection, (Service, ComponentName)>();
        private int startId;
        private bool started;

        protected Service() : base(null) { }

        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Application Application => Application.Context as Application;

        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
        public virtual void OnLowMemory() { }

        public void StopSelf()
        {
            started = false;
            StopIfIdle(this);
        }

        public void StopSelf(int id)
        {
            if (id == startId)
            {
                StopSelf();
            }
        }

        private static Service Obtain(Intent intent)
        {
            Type type = intent?.TargetType;
            if (type == null || !typeof(Service).IsAssignableFrom(type))
            {
                return null;
            }
            lock (Running)
            {
                if (!Running.TryGetValue(type, out Service service))
                {
                    service = (Service)Activator.CreateInstance(type, true);
                    Running[type] = service;
                    service.OnCreate();
                }
                return service;
            }
        }

        internal static ComponentName Start(Context from, Intent intent)
        {
            Service service = Obtain(intent);
            if (service == null)
            {
                return null;
            }
            service.started = true;
            int id = ++service.startId;
            service.OnStartCommand(intent, 0, id);
            return intent.Component;
        }

        internal static bool Stop(Intent intent)
        {
            Type type = intent?.TargetType;
            Service service;
            lock (Running)
            {
                if (type == null || !Running.TryGetValue(type, out service))
                {
                    return false;
                }
            }
            service.started = false;
            StopIfIdle(service);
            return true;
        }

        // Binds on the UI queue, as Android calls OnServiceConnected after BindService returns.
        internal static bool BindTo(Context from, Intent intent, IServiceConnection connection)
        {
            Service service = Obtain(intent);
            if (service == null)
            {
                return false;
            }
            // OnBind runs on every bind here; Android calls it once per intent and hands the same
            // binder to later clients.
            IBinder binder = service.OnBind(intent);
            lock (Connections)
            {
                Connections[connection] = (service, intent.Component);
            }
            UiQueue.Post(() => connection.OnServiceConnected(intent.Component, binder));
            return true;
        }

        internal static void Unbind(IServiceConnection connection)
        {
            (Service Service, ComponentName Name) bound;
            lock (Connections)
            {
                if (!Connections.TryGetValue(connection, out bound))
                {
                    return;
                }
                Connections.Remove(connection);
            }
            // OnUnbind is never called here, whereas Android calls it once every client has
            // unbound.
            StopIfIdle(bound.Service);
        }

        private static void StopIfIdle(Service service)
        {
            lock (Connections)
            {
                foreach (var bound in Connections.Values)
                {
                    if (bound.Service == service)
                    {
                        return;
                    }
                }
            }
            if (service.started)
            {
                return;
            }
            lock (Running)
            {
                if (!Running.Remove(service.GetType()))
                {
                    return;
                }
            }
            service.OnDestroy();
        }
    }
}
