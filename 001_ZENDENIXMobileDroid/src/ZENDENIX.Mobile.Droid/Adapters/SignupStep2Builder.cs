/*
 * Drives the second signup screen, where the user enters an email, a password with its
 * confirmation, and a name. The constructor finds the fields in the step 2 container and wires
 * their events. It also starts a background settings fetch that may reveal the password fields.
 * UpdateNextButton copies the fields into Data.Step2 and enables the next button only when Step2
 * validation returns nothing. Submit repeats that copy and runs Validate, which adds field errors
 * and a password strength check, and it moves to the next step only on success. Password
 * generation and settings loading run on worker threads and pass their UI changes back through
 * RunOnUi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static Android.Views.View;
using static Android.Widget.TextView;
using Color = Android.Graphics.Color;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public sealed class SignupStep2Builder : SignupStepBuilderBase
    {
        private EditText emailAddressText;
        private EditText passwordText;
        private Button passwordShowButton;
        private PasswordStrength passwordStrength;
        private TextView passwordConfirmLabel;
        private EditText passwordConfirmText;
        private Button passwordConfirmShowButton;
        private EditText firstNameText;
        private EditText lastNameText;

        /// <summary>
        /// The fields are looked up before SetupEvents because it attaches handlers to them. The
        /// editTexts list gives the base class the five inputs together with the scroll view.
        /// </summary>
        public SignupStep2Builder(SignupActivity activity) : base(activity)
        {
            View                  = activity.FindViewById<ViewGroup>(Resource.Id.step2Container);
            emailAddressText      = View.FindViewById<EditText>(Resource.Id.emailAddress);
            passwordText          = View.FindViewById<EditText>(Resource.Id.password);
            passwordShowButton    = View.FindViewById<Button>(Resource.Id.passwordShowButton);
            passwordStrength      = View.FindViewById<PasswordStrength>(Resource.Id.passwordStrength);
            passwordConfirmLabel  = View.FindViewById<TextView>(Resource.Id.passwordConfirmLabel);
            passwordConfirmText   = View.FindViewById<EditText>(Resource.Id.passwordConfirm);
            passwordConfirmShowButton = View.FindViewById<Button>(Resource.Id.passwordConfirmShowButton);
            firstNameText         = View.FindViewById<EditText>(Resource.Id.firstName);
            lastNameText          = View.FindViewById<EditText>(Resource.Id.lastName);
            var scrollView        = View.FindViewById<ScrollView>(Resource.Id.step2ScrollContainer);
            var editTexts         = new List<EditText>
            {
                emailAddressText,
                passwordText,
                passwordConfirmText,
                firstNameText,
                lastNameText
            };
            
            SetupEvents(scrollView, editTexts);
            // The settings call runs in the background, so the constructor returns before any
            // reveal-by-default setting is applied.
            GetApplicationSettings();
        }

        public override void Init(bool isNext = true)
        {
            // updatingTextboxValues stays true only while the fields are filled from Data, so
            // change handlers that check it can tell this fill apart from typing. The password
            // fields are not refilled and keep whatever text they already hold.
            updatingTextboxValues = true;
            emailAddressText.Text = Data.Step2.EmailAddress;
            firstNameText.Text    = Data.Step2.FirstName;
            lastNameText.Text     = Data.Step2.LastName;
            updatingTextboxValues = false;

            // Link underlines are stripped on every Init. Tapping the links works through the
            // movement method set in SetupEvents.
            View.FindViewById<TextView>(Resource.Id.registerInstructions).StripUnderlinesFromLinks();
            base.Init(isNext);
        }

        protected override void SetupEvents(ScrollView scrollView, List<EditText> editTexts = null)
        {
            // The base wiring runs first, and this step's handlers are added on top of it.
            base.SetupEvents(scrollView, editTexts);

            var getStrongPasswordButton        = View.FindViewById<Button>(Resource.Id.getStrongPassword);
            var instructionsText               = View.FindViewById<TextView>(Resource.Id.registerInstructions);
            var submitButton                   = View.FindViewById<Button>(Resource.Id.nextButtonStep2);
            var prevButton                     = View.FindViewById<Button>(Resource.Id.prevButtonStep2);
            passwordShowButton.Click          += (sender, e) => ToggleShowPassword();
            passwordConfirmShowButton.Click   += (sender, e) => ToggleShowPassword();
            // Each password edit updates the strength meter and colors the confirm label by
            // whether the strength check passes. It also forces both show buttons visible.
            passwordText.AfterTextChanged     += (sender, e) =>
            {
                passwordStrength.Password = passwordText.Text;
                passwordConfirmLabel.SetTextColor(passwordStrength.IsValid ? Resource.Color.black : Resource.Color.fail);
                UpdateShowPasswordVisibility(true);
            };
            passwordConfirmText.AfterTextChanged += (sender, e) => UpdateShowPasswordVisibility(true);
            getStrongPasswordButton.Click        += (sender, e) => GetStrongPassword();
            // Enter in the last-name field, the final input, submits. Only the key-down action
            // counts, so the matching key-up does not submit a second time. Handled starts false
            // so every other key keeps its normal behavior.
            lastNameText.KeyPress += (sender, e) =>
            {
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    Submit();
                    e.Handled = true;
                }
            };
            submitButton.Click        += (sender, e) => Submit();
            // SubmitAction points at the same Submit, for callers that hold only the base type.
            SubmitAction               = Submit;
            instructionsText.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            prevButton.Click              += (sender, e) => SignupActivity.NavigateToPreviousStep();
            View.FindViewById<ViewGroup>(Resource.Id.registerCallSupport).Click += (sender, e) =>
            {
                ZENDENIXHelper.CallZENDENIX("Registration");
            };
        }

        /// <summary>
        /// Both fields toggle together, each with its own button, so the password and its
        /// confirmation are revealed or masked as a pair.
        /// </summary>
        private void ToggleShowPassword()
        {
            passwordText.ToggleShowPassword(passwordShowButton);
            passwordConfirmText.ToggleShowPassword(passwordConfirmShowButton);
        }

        /// <summary>
        /// The request runs on a worker thread. A null response shows an error dialog, and any
        /// exception goes to ProcessError and is shown as a toast.
        /// </summary>
        private void GetStrongPassword()
        {
            Task.Run(async () =>
            {
                try
                {
                    var strongPassword = await DataSdk.Users.GenerateSamplePasswordAsync();
                    if (strongPassword == null)
                    {
                        Activity.NotificationDialogBuilder().Error("Error retrieving strong password");
                        return;
                    }
                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        // Double quotes are removed before the value fills both fields; for
                        // example, a response of "\"Ab9x\"" becomes Ab9x. If the button still
                        // reads Show, the fields are masked, so they are toggled to reveal the
                        // generated password.
                        passwordText.Text = passwordConfirmText.Text = strongPassword.Replace("\"", "");
                        if (passwordShowButton.Text == "Show")
                        {
                            ToggleShowPassword();
                        }
                    });
                }
                catch (Exception e)
                {
                    e.ProcessError();
                    "Error retrieving strong password".ToastError();
                }
            });
        }

        /// <summary>
        /// The inputs are copied into Data.Step2 first so validation sees the current text. The
        /// button is enabled only when Validate returns no results, and the same flag is also
        /// passed to the base overload.
        /// </summary>
        protected override void UpdateNextButton()
        {
            PopulateFormData();
            var isValid                      = !Data.Step2.Validate().Any();
            View.FindViewById<Button>(Resource.Id.nextButtonStep2).Enabled = isValid;
            UpdateNextButton(isValid);
        }

        private void PopulateFormData()
        {
            Data.Step2.EmailAddress   = emailAddressText.Text;
            Data.Step2.Password       = passwordText.Text;
            Data.Step2.PasswordConfirm  = passwordConfirmText.Text;
            Data.Step2.FirstName        = firstNameText.Text;
            Data.Step2.LastName         = lastNameText.Text;
        }

        /// <summary>
        /// Field errors are set from last name up to email. When showErrors is false the fields are
        /// not marked, but the strength check below still writes its own error.
        /// </summary>
        protected override bool Validate(bool showErrors = true)
        {
            var validationResults = Data.Step2.Validate();
            if (showErrors)
            {
                lastNameText.SetErrorIfFailedValidation("LastName", validationResults);
                firstNameText.SetErrorIfFailedValidation("FirstName", validationResults);
                passwordConfirmText.SetErrorIfFailedValidation("PasswordConfirm", validationResults);
                passwordText.SetErrorIfFailedValidation("Password", validationResults);
                emailAddressText.SetErrorIfFailedValidation("EmailAddress", validationResults);
            }

            // The strength check runs after field validation and whatever the value of showErrors.
            // A weak password fails the step even when every other rule passes, and it also sets
            // its own error and opens the keyboard.
            if (!passwordStrength.IsValid)
            {
                passwordText.Error = "Your password is too weak.";
                passwordText.ShowKeyboard();
                return false;
            }
            // Returns true only when Step2 validation found nothing and the strength check passed.
            return validationResults.Count == 0;
        }

        private void Submit()
        {
            // Validate reads Data.Step2 rather than the fields, so the copy has to come first.
            PopulateFormData();
            if (Validate())
            {
                Blur();
                SignupActivity.NavigateToNextStep();
            }

            // Runs whether or not the step advanced. Passing no value leaves the visibility choice
            // to the extension method.
            UpdateShowPasswordVisibility();
        }

        private void UpdateShowPasswordVisibility(bool? isVisible = null)
        {
            passwordText.UpdateShowPasswordVisibility(passwordShowButton, isVisible);
            passwordConfirmText.UpdateShowPasswordVisibility(passwordConfirmShowButton, isVisible);
        }

        /// <summary>
        /// Runs on a worker thread. A missing config leaves the fields unchanged, and failures go
        /// only to ProcessError, with no message to the user.
        /// </summary>
        private void GetApplicationSettings()
        {
            Task.Run(async () =>
            {
                try
                {
                    var config = await DataSdk.Settings.GetConfigAsync();
                    if (config == null)
                    {
                        return;
                    }

                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        // Toggles once when the config asks to reveal the password by default. The
                        // result depends on the mask state at that moment, since the toggle flips
                        // whatever state the fields are in.
                        if (config.AuthRevealPasswordByDefaultOnSignUp)
                        {
                            ToggleShowPassword();
                        }
                    });
                }
                catch (Exception e)
                {
                    e.ProcessError();
                }
            });
        }
    }
}
