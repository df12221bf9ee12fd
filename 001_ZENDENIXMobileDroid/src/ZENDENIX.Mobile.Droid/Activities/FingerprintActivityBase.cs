/*
 * Adds optional fingerprint sign-in to an account activity, driven by the shared fingerprintStage
 * field. SetupFingerprint must run after the layout is set, because it looks up the button and
 * checkbox. It picks the Fingerprint stage when an earlier enrollment left stored content;
 * otherwise it shows the enrollment checkbox, which switches between FingerprintEnrollment and
 * Password. Enrollment starts from TryFingerprintEnrollment after a password sign-in: the dialog
 * encrypts the password and hands off to ProcessSuccess. In the Fingerprint stage the dialog
 * decrypts the stored credential and calls Login. Derived activities supply both hooks.
 */
using Android.Views;
using Android.Widget;
using Javax.Crypto;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Activities
{
    public class FingerprintActivityBase : AccountActivityBase
    {
        /// <summary>
        /// Created only when the device supports fingerprints and has one configured; otherwise it
        /// stays null and the enrollment and dialog paths are never entered.
        /// </summary>
        private FingerprintHelper fingerprint;

        /// <summary>
        /// Chooses which cipher mode the dialog uses and which callback runs on success; Password
        /// means no fingerprint flow.
        /// </summary>
        protected LoginFingerprintStage fingerprintStage = LoginFingerprintStage.Password;
        private ImageButton fingerprintButton;
        private CustomCheckBox useFingerprint;

        protected void SetupFingerprint()
        {
            fingerprintButton = FindViewById<ImageButton>(Resource.Id.RequestFingerprintButton);
            useFingerprint = FindViewById<CustomCheckBox>(Resource.Id.UseFingerprint);
            // An early return leaves both views at their layout visibility and the stage at
            // Password, so TryFingerprintEnrollment returns false.
            if (!FingerprintHelper.IsFingerprintSupported || !FingerprintHelper.IsFingerprintConfigured)
                return;

            fingerprint = new FingerprintHelper();
            // Both conditions mean a previous enrollment stored a usable key and encrypted
            // content, so sign-in can go straight to the sensor.
            if (fingerprint.IsFingerprintCipherConfigured && fingerprint.IsFingerprintContentAvailable)
            {
                fingerprintStage = LoginFingerprintStage.Fingerprint;

                // Enable biometric sign-in button/checkbox
                if (fingerprintButton !=  null)
                {
                    fingerprintButton.Visibility = ViewStates.Visible;
                    // No model is passed here because the Fingerprint stage only decrypts and
                    // never reads the model.
                    fingerprintButton.Click += (sender, e) => ShowFingerprintDialog();
                }
            }
            else if (useFingerprint != null)
            {
                // Show biometric enrollment checkbox
                useFingerprint.Visibility = ViewStates.Visible;
            }

            if (useFingerprint != null)
            {
                // Subscribed whenever the checkbox exists, even in the Fingerprint stage.
                // Unchecking sets Password, which also drops a Fingerprint stage.
                useFingerprint.CheckedChange += (sender, e) =>
                {
                    fingerprintStage = e ? LoginFingerprintStage.FingerprintEnrollment : LoginFingerprintStage.Password;
                };
            }
        }

        /// <summary>
        /// Returns true once the enrollment dialog path has been entered, so completion through
        /// ProcessSuccess is left to the dialog's callbacks. Returns false when the user did not
        /// opt in or fingerprints are unavailable.
        /// </summary>
        public bool TryFingerprintEnrollment(SigninModel model , string dialogTitle = null)
        {
            if (fingerprintStage == LoginFingerprintStage.FingerprintEnrollment && fingerprint != null)
            {
                // Create new key to use only for encrypt mode
                fingerprint.CreateEnrollmentKey();

                // Initialize dialog instance
                ShowFingerprintDialog(model, dialogTitle);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The model is read only in the enrollment branch, where its password is encrypted.
        /// </summary>
        private void ShowFingerprintDialog(SigninModel model = null, string dialogTitle = null)
        {
            var content = LayoutInflater.Inflate(Resource.Layout.FingerprintDialog, null);
            var fingerprintDialog = new FingerprintAuthenticationDialog(this, content);

            if (!string.IsNullOrEmpty(dialogTitle))
            {
                content.FindViewById<TextView>(Resource.Id.FingerprintDialogTitle).Text = dialogTitle;
            }

            Cipher fingerprintCipher;
            // The cipher is set up for encryption when enrolling and for decryption when signing
            // in. In the Password stage nothing is shown.
            if (fingerprintStage == LoginFingerprintStage.FingerprintEnrollment)
            {
                if (!fingerprint.TryInitForEncryption(out fingerprintCipher))
                {
                    this.NotificationDialogBuilder().Error("Unable to configure fingerprint signin");
                    return;
                }
            }
            else if (fingerprintStage == LoginFingerprintStage.Fingerprint)
            {
                if (!fingerprint.TryInitForDecryption(out fingerprintCipher))
                {
                    this.NotificationDialogBuilder().Error("Unable to configure fingerprint signin");
                    return;
                }
            }
            else
            {
                return;
            }

            // Initialize dialog instance
            fingerprintDialog.Cipher = fingerprintCipher;

            // The boolean argument is the authentication result. A failed attempt wipes the stored
            // fingerprint values, so the next sign-in falls back to enrollment or password.
            fingerprintDialog.AuthenticationComplete += (sender, e) =>
            {
                if (e) // success
                {
                    if (fingerprintStage == LoginFingerprintStage.FingerprintEnrollment)
                    {
                        // An encryption failure only shows an error. ProcessSuccess still runs
                        // below, so the password sign-in completes without enrollment.
                        if (!fingerprint.TryEncrypt(model.Password))
                        {
                            this.NotificationDialogBuilder().Error("Unable to configure fingerprint signin");
                        }
                
                        ProcessSuccess(null, model);
                    }
                    else if (fingerprintStage == LoginFingerprintStage.Fingerprint)
                    {
                        if (fingerprint.TryDecrypt(out string s))
                        {
                            Login(s);
                        }
                        else
                        {
                            // After a decrypt failure the checkbox is unchecked and the stage
                            // returns to Password, so the user continues with password entry.
                            this.NotificationDialogBuilder().Error("Unable to sign in with fingerprint. Try again with your password.");
                            useFingerprint.Checked = false;
                            fingerprintStage = LoginFingerprintStage.Password;
                        }
                    }
                }
                else
                {
                    fingerprint.ClearFingerprintValues();
                }
            };

            // Cancelling during enrollment still completes the password sign-in. Cancelling in the
            // Fingerprint stage does nothing and leaves the password form.
            fingerprintDialog.CancelEvent += (sender, e) =>
            {
                if (fingerprintStage == LoginFingerprintStage.FingerprintEnrollment)
                {
                    ProcessSuccess(null, model);
                }
            };

            // The positive button is hidden, so the dialog ends through authentication, cancel or
            // a touch outside.
            this.CustomDialogBuilder().Show(new NotificationArgs()
            {
                MessageContentView = content,
                HidePositiveButton = true,
                CancelOnTouchOutside = true,
            }, fingerprintDialog);
        }

        /// <summary>
        /// Receives the decrypted credential in the Fingerprint stage; the base version does
        /// nothing.
        /// </summary>
        protected virtual void Login(string fingerprintCredential = null)
        {
            // To be implemented in derived classes
        }

        /// <summary>
        /// Called with a null response from the dialog callbacks after enrollment or cancel.
        /// </summary>
        protected virtual void ProcessSuccess(SigninDataResponse response, SigninModel model)
        {
            // To be implemented in derived classes
        }

        /// <summary>
        /// Recomputes the stage from the checkbox, wipes stored values, then swaps the sensor
        /// button for the checkbox so the user can enroll again.
        /// </summary>
        public void ClearFingerprint()
        {
            fingerprintStage = useFingerprint != null && useFingerprint.Checked
                ? LoginFingerprintStage.FingerprintEnrollment
                : LoginFingerprintStage.Password;

            fingerprint.ClearFingerprintValues();

            // give user ability to check fingerprint again instead of using fingerprint sensor
            if (useFingerprint != null)
            {
                useFingerprint.Visibility = ViewStates.Visible;
            }
            if (fingerprintButton != null)
            {
                fingerprintButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Values 0 to 2 order the flow: Password, sign-in with stored credential, and enrolling a
        /// new one.
        /// </summary>
        public enum LoginFingerprintStage : int
        {
            Password = 0,
            Fingerprint = 1,
            FingerprintEnrollment = 2,
        }
    }
}
