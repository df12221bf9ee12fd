/*
 * Inserts a new device contact through the Android contacts provider as one batch of operations:
 * first a raw contact row, then phone, email and organization data rows, plus a photo row when one
 * is given, each pointing back to that raw contact. The help desk method decodes a bundled
 * drawable to PNG bytes and passes fixed values to the batch builder. It then reports success or
 * failure in a dialog and records an analytics event afterwards.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Provider;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Droid.Activities;


namespace ZENDENIX.Mobile.Droid
{
    public static class ContactsHelper
    {
        /// <summary>
        /// Builds the operation list in a fixed order and applies it as one batch. The raw contact
        /// insert must stay at index 0, because every data row back-references that index to get
        /// the new raw contact ID. A null photo skips only the photo row. Nothing here catches
        /// provider errors, so they reach the caller.
        /// </summary>
        public static void AddToContacts(string companyName, string emailAddress, string phoneNumber, byte[] photoBytes = null)
        {
            var contactList = new List<ContentProviderOperation>();

            ContentProviderOperation.Builder op = ContentProviderOperation.NewInsert(ContactsContract.RawContacts.ContentUri);
            // Null account type and name create a contact that is not tied to any sync account.
            op.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountType, null);
            op.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountName, null);
            contactList.Add(op.Build());

            //Phone Number 
            op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            // Back-reference to operation 0: when the batch runs, the provider substitutes the ID
            // produced by the raw contact insert.
            op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, "vnd.android.cursor.item/phone_v2");
            op.WithValue(ContactsContract.CommonDataKinds.Phone.Number, phoneNumber); //phone number
            // Type 0 is the contacts provider's custom type, so the Label value on the next line
            // is the label shown for this entry.
            op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, 0);
            op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
            contactList.Add(op.Build());

            //Email
            op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, "vnd.android.cursor.item/email_v2");
            op.WithValue(ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data, emailAddress); //email
            op.WithValue(ContactsContract.CommonDataKinds.Email.InterfaceConsts.Type, 0);
            op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
            contactList.Add(op.Build());

            // Company
            op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, "vnd.android.cursor.item/organization");
            // In the organization row, the Data column holds the company name.
            op.WithValue(ContactsContract.CommonDataKinds.Organization.InterfaceConsts.Data, companyName); //company
            op.WithValue(ContactsContract.CommonDataKinds.Organization.InterfaceConsts.Type, 0);
            op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
            contactList.Add(op.Build());

            // Photo
            if (photoBytes != null)
            {
                // The photo row stores the raw image bytes in the Data15 blob column.
                contactList.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri)
                                                        .WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0)
                                                        .WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, "vnd.android.cursor.item/photo")
                                                        .WithValue(ContactsContract.CommonDataKinds.Photo.InterfaceConsts.Data15, photoBytes).Build());
            }


            // Applies all operations under the contacts authority. The provider runs them in list
            // order, which is what lets the back-references to index 0 resolve.
            Android.App.Application.Context.ContentResolver.ApplyBatch("com.android.contacts", contactList);
        }

        /// <summary>
        /// Adds the help desk as a contact, with a bundled image as its photo. Any exception from
        /// decoding, compression, the batch insert or the success dialog goes to the catch, which
        /// shows the localized failure message instead. The analytics event is sent after the
        /// try/catch, so it fires whether or not the insert worked.
        /// </summary>
        public static void AddZENDENIXHelpDeskToContacts()
        {
            var activity = ApplicationContext.Activity;

            try
            {
                var bitmap = BitmapFactory.DecodeResource(ApplicationContext.Activity.Resources, Resource.Drawable.support_picture);
                using (var stream = new System.IO.MemoryStream())
                {
                    // PNG is lossless, so the quality argument of 100 does not change the output;
                    // the stream's bytes become the contact photo.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    var fileBytes = stream.ToArray();

                    AddToContacts("ZENDENIX Help Desk", "support@helpdesk.example", "5550100123", fileBytes);

                    activity.NotificationDialogBuilder().Ok("ZENDENIX Help Desk has been added to your contacts.");
                }
            }
            catch
            {
                activity.NotificationDialogBuilder().Error(activity.Resources.GetString(Resource.String.contacts_add_failed));
            }
            
            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("ZENDENIX Contact Added"));
        }
    }
}
