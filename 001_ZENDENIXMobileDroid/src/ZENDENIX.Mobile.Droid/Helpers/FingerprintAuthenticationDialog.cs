using System;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Views;
using Java.Lang;
using Javax.Crypto;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Asks for a fingerprint while it shows. A recognized finger unlocks <see cref="Cipher"/> and closes the dialog;
    /// an unrecognized one is told to try again; a sensor error ends it. <see cref="AuthenticationComplete"/> tells which.
    /// </summary>
    public class FingerprintAuthenticationDialog : DialogBase
    {
        private CancellationSignal cancellationSignal;
        private bool stoppedListening;

        /// <param name="content">The dialog's message view, shown by the dialog builder that shows this dialog.</param>
        public FingerprintAuthenticationDialog(Context context, View content) : base(context, new DialogLifetimeListener())
        {
        }

        public Cipher Cipher { get; set; }

        /// <summary>
        /// Raised with true when a finger was recognized, with false when the sensor could not be used.
        /// </summary>
        public event EventHandler<bool> AuthenticationComplete;

        public override void Show()
        {
            base.Show();
            StartListening();
        }

        public override void Dismiss()
        {
            StopListening();
            base.Dismiss();
        }

        public override void Cancel()
        {
            StopListening();
            base.Cancel();
        }

        private void StartListening()
        {
            var manager = (FingerprintManager)Context.GetSystemService(Context.FingerprintService);
            stoppedListening = false;
            cancellationSignal = new CancellationSignal();
            manager.Authenticate(new FingerprintManager.CryptoObject(Cipher), cancellationSignal, FingerprintAuthenticationFlags.None, new AuthenticationCallback(this), null);
        }

        private void StopListening()
        {
            if (cancellationSignal != null && !stoppedListening)
            {
                stoppedListening = true;
                cancellationSignal.Cancel();
            }
        }

        private void OnSucceeded()
        {
            StopListening();
            Dismiss();
            AuthenticationComplete?.Invoke(this, true);
        }

        private void OnFailed()
        {
            ApplicationContext.Activity?.NotificationDialogBuilder().Warning("Fingerprint not recognized. Try again.");
        }

        private void OnError(string message)
        {
            if (stoppedListening)
            {
                return;
            }

            StopListening();
            ApplicationContext.Activity?.NotificationDialogBuilder().Error(message);
            AuthenticationComplete?.Invoke(this, false);
            Cancel();
        }

        private class AuthenticationCallback : FingerprintManager.AuthenticationCallback
        {
            private readonly FingerprintAuthenticationDialog dialog;

            public AuthenticationCallback(FingerprintAuthenticationDialog dialog)
            {
                this.dialog = dialog;
            }

            public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
            {
                dialog.OnSucceeded();
            }

            public override void OnAuthenticationFailed()
            {
                dialog.OnFailed();
            }

            public override void OnAuthenticationError(FingerprintState errorCode, ICharSequence errString)
            {
                dialog.OnError(errString?.ToString() ?? "Fingerprint sign-in is not available.");
            }
        }
    }
}
