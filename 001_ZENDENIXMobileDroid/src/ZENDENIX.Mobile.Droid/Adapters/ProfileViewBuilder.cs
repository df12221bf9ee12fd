/*
 * Builds the Android profile screen and switches it between a read-only display and an edit form,
 * both driven by a private working copy of the signed-in user's profile. Create inflates the
 * layout, binds each edit box to one profile field, and wires the buttons. Populate then draws the
 * read-only fields and images from that copy. Edit takes a snapshot that Cancel restores, and Save
 * validates every box before sending the copy to the server and replacing it with the result.
 * Photo and logo picking start in AddPhoto or AddLogo, which set photoFile, and finish in
 * OnActivityResult, which stores the chosen bytes on the copy for the next save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using Sdk = ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters;

public class ProfileViewBuilder : SettingsViewBuilderBase
{
	/// <summary>
	/// Working copy that every display and edit binding reads and writes. Save replaces it with the
	/// profile the server returns.
	/// </summary>
	Sdk.ProfileModel profile;
	/// <summary>
	/// Snapshot taken when Edit is pressed. Cancel puts it back as the working copy, discarding the
	/// edits.
	/// </summary>
	Sdk.ProfileModel oldProfile;
	/// <summary>
	/// Temporary camera file shared by AddPhoto and AddLogo. Only the most recent request's file is
	/// handed to OnActivityResult.
	/// </summary>
	Java.IO.File photoFile;

	public ProfileViewBuilder()
	{
		// Deep clone, so edits stay off AuthContext.Profile until a save returns a new profile.
		profile = AuthContext.Profile.DeepClone();
	}

	public View Create()
	{
		var inflater = (LayoutInflater) ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
		// Inflated with no parent. The result is kept in the base-class view field, which every
		// FindViewById call in this class relies on.
		view = inflater.Inflate(Resource.Layout.view_edit_profile, null);

		// Runs before SetupEvents, and both need view to be assigned first.
		BuildEditTexts();
		SetupEvents();

		return view;
	}

	void SetupEvents()
	{
		view.FindViewById<Button>(Resource.Id.profile_image_upload_button).Click += (sender, e) =>
		{
			AddPhoto();
		};
		view.FindViewById<Button>(Resource.Id.profile_logo_upload_button).Click += (sender, e) =>
		{
			AddLogo();
		};
		view.FindViewById<Button>(Resource.Id.profile_share_button).Click += (sender, e) =>
		{
			Share(view.FindViewById<CachedImageView>(Resource.Id.profile_image));
		};
		view.FindViewById<Button>(Resource.Id.profile_save_button).Click += (sender, e) =>
		{
			// Clears the flag before Save. The layout only switches back to read-only when Save's
			// Refresh runs after the server call.
			editMode = false;
			Save();
		};
		view.FindViewById<Button>(Resource.Id.profile_edit_button).Click += (sender, e) =>
		{
			editMode = true;
			// The snapshot must be taken before Refresh, so Cancel can return to the pre-edit
			// values.
			oldProfile = profile.DeepClone();
			Refresh();
		};
		view.FindViewById<Button>(Resource.Id.profile_cancel_button).Click += (sender, e) =>
		{
			editMode = false;
			// Restores the snapshot. Refresh then redraws the read-only fields from it.
			profile = oldProfile;
			Refresh();
		};
	}

	/// <summary>
	/// Each entry pairs one input with two delegates: PopulateInput copies a profile field into the
	/// box, and PopulateSetting writes the box's text back. The lambdas read the profile field on
	/// every call, not at build time, so they keep targeting the current object after Cancel or
	/// Save replaces it.
	/// </summary>
	public override void BuildEditTexts()
	{
		// Zip must be five digits, optionally followed by a hyphen or space and four more: "12345"
		// and "12345-6789" pass, "1234" fails. The phone pattern accepts "(555) 123-4567" as "(",
		// "555", ")", " ", "123", "-", "4567", and also "555.123.4567 x12" with an extension.
		texts = new List<SettingsEditText>
		{
			new SettingsEditText
			{
				// Entries without IsValid, such as the name, title, company, address and website
				// fields, carry no format check here.
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_first_name_text),
				PopulateInput = editText => editText.Text = profile.FirstName,
				PopulateSetting = value => profile.FirstName = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_last_name_text),
				PopulateInput = editText => editText.Text = profile.LastName,
				PopulateSetting = value => profile.LastName = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_title_text),
				PopulateInput = editText => editText.Text = profile.Title,
				PopulateSetting = value => profile.Title = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_company_name_text),
				PopulateInput = editText => editText.Text = profile.BrandName,
				PopulateSetting = value => profile.BrandName = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_address_text),
				PopulateInput = editText => editText.Text = profile.OfficeAddress.StreetAddress,
				PopulateSetting = value => profile.OfficeAddress.StreetAddress = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_address_line2_text),
				PopulateInput = editText => editText.Text = profile.OfficeAddress.StreetAddressLine2,
				PopulateSetting = value => profile.OfficeAddress.StreetAddressLine2 = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_city_text),
				PopulateInput = editText => editText.Text = profile.OfficeAddress.City,
				PopulateSetting = value => profile.OfficeAddress.City = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_state_text),
				PopulateInput = editText => editText.Text = profile.OfficeAddress.State,
				PopulateSetting = value => profile.OfficeAddress.State = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_zip_text),
				PopulateInput = editText => editText.Text = profile.OfficeAddress.Zip,
				IsValid = value => value.MatchesRegex("^\\d{5}(?:[-\\s]\\d{4})?$"),
				InvalidErrorMessage = "Invalid zip code, please reenter",
				PopulateSetting = value => profile.OfficeAddress.Zip = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_mobile_number_text),
				InputWatcher = new PhoneNumberFormattingTextWatcher(),
				PopulateInput = editText => editText.Text = profile.MobilePhoneNumber,
				IsValid = value => value.MatchesRegex("^\\(?([0-9]{3})\\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})?[ ]?x?(\\d*)$"),
				InvalidErrorMessage = "Invalid mobile phone number, please reenter in the format: (XXX) XXX-XXXX",
				PopulateSetting = value => profile.MobilePhoneNumber = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_office_number_text),
				InputWatcher = new PhoneNumberFormattingTextWatcher(),
				PopulateInput = editText => editText.Text = profile.OfficePhoneNumber,
				IsValid = value => value.MatchesRegex("^\\(?([0-9]{3})\\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})?[ ]?x?(\\d*)$"),
				InvalidErrorMessage = "Invalid office phone number, please reenter in the format: (XXX) XXX-XXXX",
				PopulateSetting = value => profile.OfficePhoneNumber = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_fax_number_text),
				InputWatcher = new PhoneNumberFormattingTextWatcher(),
				PopulateInput = editText => editText.Text = profile.PrimaryFaxNumber,
				IsValid = value => value.MatchesRegex("^\\(?([0-9]{3})\\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})?[ ]?x?(\\d*)$"),
				InvalidErrorMessage = "Invalid fax number, please reenter in the format: (XXX) XXX-XXXX",
				PopulateSetting = value => profile.PrimaryFaxNumber = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_email_text),
				PopulateInput = editText => editText.Text = profile.PrimaryEmailAddress,
				IsValid = value => value.MatchesRegex("\\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\\Z"),
				InvalidErrorMessage = "Invalid email address, please reenter",
				PopulateSetting = value => profile.PrimaryEmailAddress = value
			},
			new SettingsEditText
			{
				Input = view.FindViewById<CustomEditText>(Resource.Id.profile_website_text),
				PopulateInput = editText => editText.Text = profile.PrimaryWebsiteUrl,
				PopulateSetting = value => profile.PrimaryWebsiteUrl = value
			},
		};

		// Called only after the whole list is assigned, so it sees every entry.
		SetupTexts();
	}

	/// <summary>
	/// Draws the read-only display from profile. When updateEditTexts is true it also reloads every
	/// edit box from profile; Refresh passes false, so boxes keep their current text.
	/// </summary>
	public void Populate(View view, bool updateEditTexts)
	{
		// The cleanup is posted through RunOnUi rather than run inline.
		ClearImageCache();

		var profileImage = view.FindViewById<CachedImageView>(Resource.Id.profile_image);
		// Shows the remote photo with a loading placeholder, or a static placeholder when there is
		// no URL.
		if (!string.IsNullOrEmpty(profile.PhotoFullSizeUrl))
		{
			profileImage.SetUrl(profile.PhotoFullSizeUrl,
				loadingResourceId: Resource.Drawable.image_placeholder);
		}
		else
		{
			profileImage.SetImageResource(Resource.Drawable.profile_placeholder);
		}

		var profileLogoImage = view.FindViewById<CachedImageView>(Resource.Id.profile_logo_image);
		if (!string.IsNullOrEmpty(profile.LogoFullSizeUrl))
		{
			profileLogoImage.SetUrl(profile.LogoFullSizeUrl,
				loadingResourceId: Resource.Drawable.image_placeholder);
		}
		else
		{
			profileLogoImage.SetImageResource(Resource.Drawable.profile_placeholder);
		}

		view.FindViewById<TextView>(Resource.Id.profile_realtor_name_text).Text = "{0} {1}".WithFormat(profile.FirstName, profile.LastName);

		view.FindViewById<ViewGroup>(Resource.Id.profile_title_layout).Visibility = string.IsNullOrEmpty(profile.Title) ? ViewStates.Gone : ViewStates.Visible;
		view.FindViewById<TextView>(Resource.Id.profile_title_text).Text = profile.Title;

		// The designations section shows only when the list is non-null and non-empty. The text
		// joins codes with ", ", so ["A","B"] becomes "A, B".
		view.FindViewById<ViewGroup>(Resource.Id.profile_designations_layout).Visibility = profile.NrdsDesignationCodes != null && profile.NrdsDesignationCodes.Any() ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<TextView>(Resource.Id.profile_designations_text).Text = profile.NrdsDesignationCodes != null ? string.Join(", ", profile.NrdsDesignationCodes) : "";

		view.FindViewById<ViewGroup>(Resource.Id.profile_brand_layout).Visibility = string.IsNullOrEmpty(profile.BrandName) ? ViewStates.Gone : ViewStates.Visible;
		view.FindViewById<TextView>(Resource.Id.profile_brand_text).Text = profile.BrandName;

		// Office and address sections appear only for realtor users, and each address line also
		// needs its own part present.
		view.FindViewById<ViewGroup>(Resource.Id.profile_office_layout).Visibility = profile.IsRealtorUser ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<ViewGroup>(Resource.Id.profile_address_layout).Visibility = profile.IsRealtorUser && profile.OfficeAddress.HasAddressLine1() ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<TextView>(Resource.Id.profile_address_text).TextFormatted = FormatAddress(profile.OfficeAddress, 1).ToHtml();
		view.FindViewById<ViewGroup>(Resource.Id.profile_address_line2_layout).Visibility = profile.IsRealtorUser && profile.OfficeAddress.HasAddressLine2() ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<TextView>(Resource.Id.profile_address_line2_text).Text = FormatAddress(profile.OfficeAddress, 2);

		// Empty or null contact values are displayed as "None".
		view.FindViewById<TextView>(Resource.Id.profile_mobile_number_text).Text = !string.IsNullOrEmpty(profile.MobilePhoneNumber) ? profile.MobilePhoneNumber : "None";
		view.FindViewById<TextView>(Resource.Id.profile_office_number_text).Text = !string.IsNullOrEmpty(profile.OfficePhoneNumber) ? profile.OfficePhoneNumber : "None";
		view.FindViewById<TextView>(Resource.Id.profile_fax_number_text).Text = !string.IsNullOrEmpty(profile.PrimaryFaxNumber) ? profile.PrimaryFaxNumber : "None";
		view.FindViewById<TextView>(Resource.Id.profile_email_text).Text = !string.IsNullOrEmpty(profile.PrimaryEmailAddress) ? profile.PrimaryEmailAddress : "None";
		view.FindViewById<TextView>(Resource.Id.profile_website_text).Text = !string.IsNullOrEmpty(profile.PrimaryWebsiteUrl) ? profile.PrimaryWebsiteUrl : "None";

		if (updateEditTexts) texts.ForEach(t => t.PopulateInput(t.Input));

		// Runs last, so the read-only and edit layouts match editMode after every redraw.
		UpdateVisibleFields();
	}

	/// <summary>
	/// editMode decides which of the two field layouts, and whether the two upload buttons, are
	/// visible.
	/// </summary>
	void UpdateVisibleFields()
	{
		view.FindViewById<ViewGroup>(Resource.Id.profile_read_only_fields_layout).Visibility = !editMode ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<ViewGroup>(Resource.Id.profile_edit_fields_layout).Visibility = editMode ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<Button>(Resource.Id.profile_image_upload_button).Visibility = editMode ? ViewStates.Visible : ViewStates.Gone;
		view.FindViewById<Button>(Resource.Id.profile_logo_upload_button).Visibility = editMode ? ViewStates.Visible : ViewStates.Gone;
	}

	/// <summary>
	/// When line is 1, returns the street plus "&lt;br/&gt;" and the second street line if one is
	/// present. Any other line value builds "City, State Zip", skipping empty parts: City "Austin",
	/// empty State and Zip "78701" give "Austin 78701". If all three are empty, it returns "".
	/// </summary>
	string FormatAddress(Sdk.ProfileAddressViewModel address, int line)
	{
		string formattedAddress = "";

		if (line == 1)
		{
			formattedAddress = address.StreetAddress;

			if (!string.IsNullOrEmpty(address.StreetAddressLine2))
			{
				formattedAddress += "<br/>" + address.StreetAddressLine2;
			}
		}
		else
		{
			if (!string.IsNullOrEmpty(address.City))
			{
				formattedAddress += address.City;
			}
			if (!string.IsNullOrEmpty(address.State))
			{
				formattedAddress += (formattedAddress.Length > 0 ? ", " : "") + address.State; ;
			}
			if (!string.IsNullOrEmpty(address.Zip))
			{
				formattedAddress += (formattedAddress.Length > 0 ? " " : "") + address.Zip; ;
			}
		}

		return formattedAddress;
	}

	void Save()
	{
		// Checks entries in list order and stops at the first invalid one without saving.
		foreach (var text in texts)
		{
			if (!text.Validate()) return;
		}

		// The server call runs on a background thread, wrapped with a progress message and an
		// error message. On success the returned profile replaces the working copy, and Refresh
		// moves the redraw back onto the UI thread.
		ApplicationContext.Activity.WaitForTask(
			TaskActionsDroid.LogExceptions(Task.Run(async () =>
			{
				var updatedProfile = await AuthContext.SaveProfileAsync(profile);
				profile = updatedProfile;
				ApplicationContext.Activity.NotificationDialogBuilder().Ok("Your profile has been updated", ToastLength.Short);
				Refresh();
			})),
			"Saving profile...",
			"Error saving profile");

		// Reports whether the profile held non-empty photo or logo bytes at the moment this line
		// runs.
		ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent
		{
			Action = "Profile Updated",
			Attributes = new Dictionary<string, string> {
				{ "Photo Added", (profile.PhotoBytes != null && profile.PhotoBytes.Any()).ToString() },
				{ "Logo Added", (profile.LogoBytes != null && profile.LogoBytes.Any()).ToString() }
			}
		}, upload: true);
	}

	void Refresh()
	{
		// Marshals Populate onto the UI thread, leaving the edit boxes untouched.
		ApplicationContext.Activity.RunOnUi(() => Populate(view, false));
	}

	public void AddPhoto()
	{
		// Returns without acting when camera or storage permission is missing. Request code 520
		// goes to the permission check.
		if (!PermissionHelper.Check(new string[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera }, 520, Resource.String.permission_camera_write, requestPermissions: true)) return;
		this.photoFile = AddPhotoHelper.GenerateTempPhotoFile();
		// Request code 100 is what OnActivityResult treats as a photo.
		AddPhotoHelper.ShowPhotoOrAlbumToast("Add Photo", 100, photoFile);
	}

	public void AddLogo()
	{
		// Same flow as AddPhoto, using codes 521 and 101. Any result code other than 100 is
		// treated as a logo.
		if (!PermissionHelper.Check(new string[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera }, 521, Resource.String.permission_camera_write, requestPermissions: true)) return;
		this.photoFile = AddPhotoHelper.GenerateTempPhotoFile();
		AddPhotoHelper.ShowPhotoOrAlbumToast("Add Logo", 101, photoFile);
	}

	/// <summary>
	/// Decodes the picked image on a background thread and returns early if nothing was chosen. The
	/// Wait blocks that thread until the image view is updated on the UI thread. Only then are the
	/// bytes copied onto profile, so the next Save uploads them.
	/// </summary>
	public void OnActivityResult(int requestCode, Result resultCode, Intent data)
	{
		ApplicationContext.Activity.WaitForTask(
			TaskActionsDroid.LogExceptions(Task.Run(() =>
			{
				using (var result = AddPhotoHelper.ProcessCameraOrGalleryPhotoResult(resultCode, data, photoFile))
				{
					// If the picker returned nothing, profile and the image views stay as they
					// were.
					if (result.IsEmpty) return;

					bool isPhoto = requestCode == 100;

					ApplicationContext.Activity.WaitOnUiThread(() =>
					{
						var profileImage = view.FindViewById<CachedImageView>(isPhoto ? Resource.Id.profile_image : Resource.Id.profile_logo_image);
						profileImage.CleanUp();
						profileImage.SetBytes(result.Bytes);
					}).Wait();

					if (isPhoto)
					{
						// ToList copies the bytes before the using block disposes result.
						profile.PhotoBytes = result.Bytes.ToList();
					}
					else
					{
						profile.LogoBytes = result.Bytes.ToList();
					}
				}
			})),
			"Saving photo...",
			"Error updating image");
	}

	/// <summary>
	/// Only image views that currently show a URL are cleaned up, and the work is posted to the UI
	/// thread.
	/// </summary>
	void ClearImageCache()
	{
		ApplicationContext.Activity.RunOnUi(() =>
	    {
			if (!string.IsNullOrEmpty(profile.PhotoFullSizeUrl))
			{
				view.FindViewById<CachedImageView>(Resource.Id.profile_image).CleanUp();
			}

			if (!string.IsNullOrEmpty(profile.LogoFullSizeUrl))
			{
				view.FindViewById<CachedImageView>(Resource.Id.profile_logo_image).CleanUp();
			}
		});
	}

	/// <summary>
	/// Builds a vCard from profile and the displayed headshot. If that fails it shows an error
	/// toast and stops; otherwise it starts sharing the card.
	/// </summary>
	void Share(CachedImageView headshot)
	{
		if (!ProfileHelper.CreateVcf(profile, headshot))
		{
			ApplicationContext.Activity.NotificationDialogBuilder().Error("Unable to share profile", ToastLength.Short);
			return;
		}

		ProfileHelper.ShareVcf();
	}
}
