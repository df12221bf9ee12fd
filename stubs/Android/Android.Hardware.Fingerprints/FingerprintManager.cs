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
            public Java.Lang.Object Cancel;
            public AuthenticationCallback Callback;
            public Handler Handler;
        }

        private static readonly object Gate = new object();
        private static Pending pending;

        public FingerprintManager() { }

        public bool IsHardwareDetected => true;
        public bool HasEnrolledFingerprints => true;

        public void Authenticate(CryptoObject crypto, Java.Lang.Object cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            if (callback == null)
            {
                throw new IllegalArgumentException("Must supply an authentication callback");
            }
            if (IsCanceled(cancel))
            {
                return;
            }
            lock (Gate)
            {
                pending = new Pending { Crypto = crypto, Cancel = cancel, Callback = callback, Handler = handler };
            }
        }

        // Host: the enrolled finger touches the sensor. The waiting authentication (if any, and not cancelled)
        // succeeds, its callback called on its handler's thread (the UI thread when none was given).
        public static bool TouchSensor()
        {
            Pending current;
            lock (Gate)
            {
                current = pending;
                pending = null;
            }
            if (current == null || IsCanceled(current.Cancel))
            {
                return false;
            }
            var handler = current.Handler ?? new Handler(Looper.MainLooper);
            handler.Post(() => current.Callback.OnAuthenticationSucceeded(new AuthenticationResult(current.Crypto)));
            return true;
        }

        // The cancellation signal (Android.OS.CancellationSignal) says whether the caller gave up waiting.
        private static bool IsCanceled(Java.Lang.Object cancel)
        {
            return cancel?.GetType().GetProperty("IsCanceled")?.GetValue(cancel) is bool canceled && canceled;
        }

        // Host: whether an authentication is waiting for a finger.
        public static bool IsListening
        {
            get
            {
                lock (Gate)
                {
                    return pending != null && !IsCanceled(pending.Cancel);
                }
            }
        }
    }
}
