// Stand-in for Android.Hardware.Fingerprints.FingerprintManager (Mono.Android): a device with a sensor and one
// enrolled finger. Authenticate waits for the host to touch the sensor (FingerprintManager.TouchSensor, `finger` on the Device).
using System;
using Android.OS;
using Java.Lang;

namespace Android.Hardware.Fingerprints
{
    public enum FingerprintState
    {
        AcquiredGood = 0,
        ErrorHwUnavailable = 1,
        ErrorUnableToProcess = 2,
        ErrorTimeout = 3,
        ErrorNoSpace = 4,
        ErrorCanceled = 5,
        ErrorLockout = 7,
    }

    [Flags]
    public enum FingerprintAuthenticationFlags
    {
        None = 0,
    }

    public partial class FingerprintManager : Java.Lang.Object
    {
        public partial class CryptoObject : Java.Lang.Object
        {
            public CryptoObject(Javax.Crypto.Cipher cipher)
            {
                Cipher = cipher;
            }

            public Javax.Crypto.Cipher Cipher { get; }
        }

        public partial class AuthenticationResult : Java.Lang.Object
        {
            public AuthenticationResult(CryptoObject crypto)
            {
                CryptoObject = crypto;
            }

            public CryptoObject CryptoObject { get; }
        }

        public abstract partial class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(FingerprintState errorCode, ICharSequence errString) { }
            public virtual void OnAuthenticationFailed() { }
            public virtual void OnAuthenticationHelp(FingerprintState helpCode, ICharSequence helpString) { }
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
        }

        private sealed class Pending
        {
            public CryptoObject Crypto;
            public CancellationSignal Cancel;
            public AuthenticationCallback Callback;
            public Handler Handler;
        }

        private static readonly object Gate = new object();
        private static Pending pending;

        public FingerprintManager() { }

        /// <summary>
        /// Both are fixed true here, while Android reports whether the device has sensor hardware
        /// and enrolled fingerprints.
        /// </summary>
        public bool IsHardwareDetected => true;
        public bool HasEnrolledFingerprints => true;

        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            if (callback == null)
            {
                throw new IllegalArgumentException("Must supply an authentication callback");
            }
            if (cancel != null && cancel.IsCanceled)
            {
                return;
            }
            var waiting = new Pending { Crypto = crypto, Cancel = cancel, Callback = callback, Handler = handler };
            lock (Gate)
            {
                pending = waiting;
            }
            if (cancel != null)
            {
                cancel.CancelEvent += (sender, e) => Canceled(waiting);
            }
        }

        // As Android: a cancelled authentication ends with ErrorCanceled on its callback.
        private static void Canceled(Pending waiting)
        {
            lock (Gate)
            {
                if (pending != waiting)
                {
                    return;
                }
                pending = null;
            }
            Deliver(waiting, callback => callback.OnAuthenticationError(FingerprintState.ErrorCanceled, new Java.Lang.String("Fingerprint operation canceled.")));
        }

        private static void Deliver(Pending waiting, Action<AuthenticationCallback> call)
        {
            var handler = waiting.Handler ?? new Handler(Looper.MainLooper);
            handler.Post(() => call(waiting.Callback));
        }

        // Host: the enrolled finger touches the sensor. The waiting authentication (if any, and not cancelled)
        // succeeds, its callback called on its handler's thread (the UI thread when none was given).
        // A finger not enrolled (recognized false) is reported as failed and the authentication goes on waiting.
        public static bool TouchSensor(bool recognized = true)
        {
            Pending current;
            lock (Gate)
            {
                current = pending;
                if (recognized)
                {
                    pending = null;
                }
            }
            // Misses are not counted here, so repeated failures never end in ErrorLockout as they
            // do on Android.
            if (!recognized && current != null && (current.Cancel == null || !current.Cancel.IsCanceled))
            {
                Deliver(current, callback => callback.OnAuthenticationFailed());
                return true;
            }
            if (current == null || (current.Cancel != null && current.Cancel.IsCanceled))
            {
                return false;
            }
            Deliver(current, callback => callback.OnAuthenticationSucceeded(new AuthenticationResult(current.Crypto)));
            return true;
        }

        // Host: whether an authentication is waiting for a finger.
        public static bool IsListening
        {
            get
            {
                lock (Gate)
                {
                    return pending != null && (pending.Cancel == null || !pending.Cancel.IsCanceled);
                }
            }
        }
    }
}
