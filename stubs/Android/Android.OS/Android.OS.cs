// Stand-in for Android.OS binders, power manager and transaction errors (Mono.Android).
namespace Android.OS
{
    public partial interface IBinder : Android.Runtime.IJavaObject
    {
    }

    public partial class Binder : Java.Lang.Object, IBinder
    {
        public Binder() { }
    }

    public sealed partial class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public event System.EventHandler CancelEvent;

        public void Cancel()
        {
            if (IsCanceled)
            {
                return;
            }
            IsCanceled = true;
            CancelEvent?.Invoke(this, System.EventArgs.Empty);
        }
    }

    public partial class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// Both can be set here and keep their given values (power save off, interactive on) until
        /// set. On Android both are read-only and report the device's real state.
        /// </summary>
        public bool IsPowerSaveMode { get; set; }
        public bool IsInteractive { get; set; } = true;
    }

    public partial class RemoteException : Android.Util.AndroidException
    {
        public RemoteException() { }
        public RemoteException(string message) : base(message) { }
    }

    public partial class TransactionTooLargeException : RemoteException
    {
        public TransactionTooLargeException() { }
        public TransactionTooLargeException(string message) : base(message) { }
    }
}

namespace Android.Util
{
    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }
}
