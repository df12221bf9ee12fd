/*
 * Drives the final signup step, where the user edits profile details, a photo and a logo, and sees
 * their listing sources and an embedded video before saving. The fields are filled from
 * Data.Step4, falling back to step 2 entries for name and email, both at construction and on each
 * Init. Photo and logo picks go through a permission check, a camera-or-gallery prompt and
 * OnActivityResult, which stores the bytes in Data.Step4. addingPhoto records which of the two was
 * started so HandlePermissionResult can resume it. Submit copies the fields into Data.Step4
 * through Validate, saves the profile built from it, then sends the user home and closes the
 * signup activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.IO;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using static Android.Views.View;
using Result = Android.App.Result;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public sealed class SignupStep4Builder : SignupStepBuilderBase
    {
        private EditText firstName;
        private EditText lastName;
        private EditText mobilePhone;
        private EditText officePhone;
        private EditText fax;
        private EditText email;
        private EditText website;
        private Button cancelButton;
        private Button updateButton;
        /// <summary>
        /// A new temp file is created before each prompt and read back in OnActivityResult, so the
        /// photo and logo flows share this one slot.
        /// </summary>
        private File photoFile;
        private DrawableButton showListingSourcesButton;
        private ListView listingSourcesListView;
        private Android.Webkit.WebView webView;
        /// <summary>
        /// True for a photo and false for a logo. It is set before the permission check so a later
        /// permission callback knows which action to repeat.
        /// </summary>
        private bool addingPhoto;

        public SignupStep4Builder(SignupActivity activity) : base(activity)
        {
            View                   = activity.FindViewById<ViewGroup>(Resource.Id.step4Container);
            firstName              = View.FindViewById<EditText>(Resource.Id.editProfileFirstName);
            lastName               = View.FindViewById<EditText>(Resource.Id.editProfileLastName);
            mobilePhone            = View.FindViewById<EditText>(Resource.Id.editProfileMobile);
            officePhone            = View.FindViewById<EditText>(Resource.Id.editProfileOffice);
            fax                    = View.FindViewById<EditText>(Resource.Id.editProfileFax);
            email                  = View.FindViewById<EditText>(Resource.Id.editProfileEmail);
            website                = View.FindViewById<EditText>(Resource.Id.editProfileWebsite);
            cancelButton           = View.FindViewById<Button>(Resource.Id.profileCancelButton);
            updateButton           = View.FindViewById<Button>(Resource.Id.profileUpdateButton);
            showListingSourcesButton = View.FindViewById<DrawableButton>(Resource.Id.editProfileShowListingSources);
            listingSourcesListView = View.FindViewById<ListView>(Resource.Id.editProfileMyListingSourcesListView);
            webView                = View.FindViewById<Android.Webkit.WebView>(Resource.Id.editProfileWebView);
            // Each phone field gets a formatting watcher that reformats the number as it is typed.
            mobilePhone.AddTextChangedListener(new PhoneNumberFormattingTextWatcher(mobilePhone));
            officePhone.AddTextChangedListener(new PhoneNumberFormattingTextWatcher(officePhone));
            fax.AddTextChangedListener(new PhoneNumberFormattingTextWatcher(fax));
            // The fields are filled here and again on every Init, so values changed in earlier
            // steps reach them.
            PopulateFromProfile();
            var scrollView    = View.FindViewById<ScrollView>(Resource.Id.editProfileScrollContainer);
            SetupEvents(scrollView);
        }
        
        public override void Init(bool isNext = true)
        {
            // Base setup runs before the fields are refreshed from Data.
            base.Init(isNext);
            PopulateFromProfile();
            if (Data.Step3.ListingSources.Any())
            {
                // The adapter is built only when at least one source exists. On phones the list
                // height is capped at 80% of the screen's X dimension; for example, 1080 gives
                // Convert.ToInt32(864.0) = 864. Tablets pass null and get no cap.
                listingSourcesListView.Adapter = new ListingSourceListAdapter(Resource.Layout.my_listing_source_item_layout, Data.Step3.ListingSources);
                listingSourcesListView.SetHeightBasedOnChildren(maxHeight: ScreenHelper.IsTablet ? (int?) null : Convert.ToInt32(ScreenHelper.GetDimensions().X * 0.8));
            }
            // The whole listings section is hidden when there are no sources.
            View.FindViewById<ViewGroup>(Resource.Id.editProfileMyListingsContainer).Visibility = Data.Step3.ListingSources.Any() ? ViewStates.Visible : ViewStates.Gone;
            InitWebView();
        }

        private void PopulateFromProfile()
        {
            // Step4 values win. An empty or null Step4 name or email falls back to the step 2
            // entry; for example, Step4.FirstName "" with Step2.FirstName "Ann" shows Ann. Phones,
            // fax and website have no fallback.
            firstName.Text       = !string.IsNullOrEmpty(Data.Step4.FirstName) ? Data.Step4.FirstName : Data.Step2.FirstName;
            lastName.Text        = !string.IsNullOrEmpty(Data.Step4.LastName) ? Data.Step4.LastName : Data.Step2.LastName;
            mobilePhone.Text     = Data.Step4.MobilePhone;
            officePhone.Text     = Data.Step4.OfficePhone;
            fax.Text             = Data.Step4.Fax;
            email.Text           = !string.IsNullOrEmpty(Data.Step4.EmailAddress) ? Data.Step4.EmailAddress : Data.Step2.EmailAddress;
            website.Text         = Data.Step4.Website;
            // Images are set only when bytes exist, so a missing photo or logo leaves the image
            // view as it is.
            if (Data.Step4.PhotoBytes != null)
            {
                View.FindViewById<CachedImageView>(Resource.Id.editProfilePicture).SetBytes(Data.Step4.PhotoBytes.ToArray());
            }

            if (Data.Step4.LogoBytes != null)
            {
                View.FindViewById<CachedImageView>(Resource.Id.editProfileLogo).SetBytes(Data.Step4.LogoBytes.ToArray());
            }
        }

        private void InitWebView()
        {
            // Setting a WebViewClient keeps navigation inside this view instead of passing links
            // to another app. The page loads with JavaScript, DOM storage and database support
            // enabled, and it reloads on every Init because Init calls this method.
            webView.SetWebViewClient(new Android.Webkit.WebViewClient());
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.DatabaseEnabled   = true;
            webView.LoadUrl("https://player.vimeo.com/video/115312496");
        }

        protected override void SetupEvents(ScrollView scrollView, List<EditText> editTexts = null)
        {
            View.FindViewById<Button>(Resource.Id.editProfileAddPhoto).Click += (sender, e) => AddPhoto();
            View.FindViewById<Button>(Resource.Id.editProfileAddLogo).Click  += (sender, e) => AddLogo();
            
            // Enter in the website field, the last input, submits. Only the key-down action
            // counts, and every other key keeps its normal behavior.
            website.KeyPress += (sender, e) =>
            {
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    Submit();
                    e.Handled = true;
                }
            };
            
            showListingSourcesButton.Click += (sender, e) =>
            {
                // The button's own text holds the state, and Show means collapsed. A tap switches
                // it to Hide, swaps the arrow and reveals the container, and the next tap reverses
                // all three.
                var isShow                                                        = showListingSourcesButton.Text == "Show";
                showListingSourcesButton.Text                                     = isShow ? "Hide" : "Show";
                showListingSourcesButton.DrawableRight                            = isShow ? Resource.Drawable.arrow_up_gray : Resource.Drawable.arrow_down_gray;
                View.FindViewById<ViewGroup>(Resource.Id.editProfileListingSourcesContainer).Visibility = isShow ? ViewStates.Visible : ViewStates.Gone;
            };
            View.FindViewById<ViewGroup>(Resource.Id.editProfileMoreVideosContainer).Click += (sender, e) =>
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://blog.example"));
                Activity.StartActivity(intent);
            };
            // Cancel leaves without saving: it goes home and closes the signup activity.
            cancelButton.Click += (sender, e) =>
            {
                SignupActivity.RedirectToHome(false);
                SignupActivity.Finish();
            };
            updateButton.Click += (sender, e) => Submit();
            // SubmitAction validates without marking fields. Valid input is saved through Submit.
            // Otherwise the user is sent home without saving, and here the activity is not
            // finished, unlike in Cancel and Submit.
            SubmitAction        = () =>
            {
                if (Validate(false))
                {
                    Submit();
                    return;
                }
                SignupActivity.RedirectToHome(false);
            };
        }

        /// <summary>
        /// Provides an option to add an image from the camera or an existing photo.
        /// </summary>
        private void AddPhoto()
        {
            addingPhoto = true;
            // Request code 518 identifies the permission request. When Check fails it asks for the
            // permissions and returns, and HandlePermissionResult later comes back here because
            // addingPhoto is true.
            if (!PermissionHelper.Check(new [] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera }, 518, Resource.String.msg_permission_denied_message_add_image, requestPermissions : true))
            {
                // was re-checked for permission after user touched it, will come back to this method when they respond
                return;
            }
            photoFile = AddPhotoHelper.GenerateTempPhotoFile();
            // Request code 100 marks the result as a photo in OnActivityResult.
            AddPhotoHelper.ShowPhotoOrAlbumToast("Add Photo", 100, photoFile);
        }

        private void AddLogo()
        {
            // Set to false so that a permission callback returns to AddLogo rather than AddPhoto.
            addingPhoto = false;
            if (!PermissionHelper.Check(new [] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera }, 518, Resource.String.msg_permission_denied_message_add_image, requestPermissions : true))
            {
                // was re-checked for permission after user touched it, will come back to this method when they respond
                return;
            }
            photoFile = AddPhotoHelper.GenerateTempPhotoFile();
            // Any request code other than 100, such as this 101, is treated as a logo in
            // OnActivityResult.
            AddPhotoHelper.ShowPhotoOrAlbumToast("Add Logo", 101, photoFile);
        }

        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // The work runs off the UI thread under WaitForTask, which receives the progress and
            // failure messages, and LogExceptions wraps the task to log anything it throws.
            ApplicationContext.Activity.WaitForTask(Task.Run(() =>
            {
                // The processed result is disposed when the block ends, after its bytes have been
                // displayed and copied into a list.
                using (var result = AddPhotoHelper.ProcessCameraOrGalleryPhotoResult(resultCode, data, photoFile))
                {
                    // An empty result changes neither the image views nor Data.Step4.
                    if (result.IsEmpty)
                    {
                        return;
                    }
                    var isPhoto = requestCode == 100;
                    // The worker blocks on Wait until the image view is updated on the UI thread,
                    // so the bytes are stored only after they are displayed and before the result
                    // is disposed.
                    ApplicationContext.Activity.WaitOnUiThread(() =>
                    {
                        View.FindViewById<CachedImageView>(isPhoto
                                                                                  ? Resource.Id.editProfilePicture
                                                                                  : Resource.Id.editProfileLogo).SetBytes(result.Bytes);
                    }).Wait();
                    // requestCode 100 stores into PhotoBytes; any other code stores into
                    // LogoBytes.
                    if (isPhoto)
                    {
                        Data.Step4.PhotoBytes = result.Bytes.ToList();
                    }
                    else
                    {
                        Data.Step4.LogoBytes = result.Bytes.ToList();
                    }
                }
            }).LogExceptions(), "Saving photo...", "Error saving photo");
        }

        /// <summary>
        /// Every field is copied into Data.Step4 before validating, even when showErrors is false,
        /// so the silent check in SubmitAction still records the edits.
        /// </summary>
        protected override bool Validate(bool showErrors = true)
        {
            Data.Step4.FirstName      = firstName.Text;
            Data.Step4.LastName       = lastName.Text;
            Data.Step4.MobilePhone    = mobilePhone.Text;
            Data.Step4.OfficePhone    = officePhone.Text;
            Data.Step4.Fax            = fax.Text;
            Data.Step4.EmailAddress   = email.Text;
            Data.Step4.Website        = website.Text;

            var validationResults = Data.Step4.Validate();
            if (showErrors)
            {
                // Errors are set bottom-up, with website first and first name last.
                website.SetErrorIfFailedValidation("Website", validationResults);
                email.SetErrorIfFailedValidation("EmailAddress", validationResults);
                fax.SetErrorIfFailedValidation("Fax", validationResults);
                officePhone.SetErrorIfFailedValidation("OfficePhone", validationResults);
                mobilePhone.SetErrorIfFailedValidation("MobilePhone", validationResults);
                lastName.SetErrorIfFailedValidation("LastName", validationResults);
                firstName.SetErrorIfFailedValidation("FirstName", validationResults);
            }

            return validationResults.Count == 0;
        }

        /// <summary>
        /// Invalid input only marks the fields, and nothing is saved.
        /// </summary>
        private void Submit()
        {
            if (Validate())
            {
                Blur();
                ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                {
                    // Once the save completes, the redirect home and closing the activity run on
                    // the UI thread, and then the confirmation dialog is shown. A save that throws
                    // skips all three and follows the logged error path under WaitForTask.
                    await AuthContext.SaveProfileAsync(Data.Step4.ToProfile());
                    Activity.RunOnUi(() =>
                    {
                        SignupActivity.RedirectToHome(false);
                        SignupActivity.Finish();
                    });
                    ApplicationContext.Activity.NotificationDialogBuilder().Ok("Your profile has been updated");
                }).LogExceptions(), "Saving profile...", "Error saving profile");
            }
        }

        /// <summary>
        /// Neither permissions nor grantResults are read here. The method re-runs AddPhoto or
        /// AddLogo according to addingPhoto, and that method checks the permissions again before it
        /// opens the prompt.
        /// </summary>
        public void HandlePermissionResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (addingPhoto)
            {
                AddPhoto();
            }
            else
            {
                AddLogo();
            }
        }
    }
}
