/*
 * Writes a profile out as vCard 3.0 text: build it with FromProfile, optionally set Image, then
 * call ToString. Each line ends in CRLF, property values are escaped, and properties with empty
 * values are left out. ORG uses the office name and falls back to the brand name. The address is
 * taken whole from either the office or the brand, never mixed from both.
 */
using System;
using System.Linq;
using System.Text;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The user's contact card (vCard 3.0), to share as a .vcf file.
    /// </summary>
    public class VCard
    {
        /// <summary>
        /// This is read only inside ToString, so changes made to the profile after FromProfile
        /// still appear in the card.
        /// </summary>
        private readonly ProfileModel profile;

        private VCard(ProfileModel profile)
        {
            this.profile = profile;
        }

        /// <summary>
        /// The photo as JPEG bytes.
        /// </summary>
        public byte[] Image { get; set; }

        public static VCard FromProfile(ProfileModel profile)
        {
            return new VCard(profile);
        }

        public override string ToString()
        {
            var card = new StringBuilder();
            AppendLine(card, "BEGIN:VCARD");
            AppendLine(card, "VERSION:3.0");
            // N is always written; with both names empty it becomes "N:;;;;".
            AppendLine(card, "N:" + Escape(profile.LastName) + ";" + Escape(profile.FirstName) + ";;;");
            // Only the non-empty names are joined, so a first name "Ann" with no last name gives
            // "FN:Ann" with no trailing space.
            AppendLine(card, "FN:" + Escape(string.Join(" ", new[] { profile.FirstName, profile.LastName }.Where(n => !string.IsNullOrEmpty(n)))));
            AppendProperty(card, "ORG", !string.IsNullOrEmpty(profile.OfficeName) ? profile.OfficeName : profile.BrandName);
            AppendProperty(card, "TITLE", profile.Title);
            AppendProperty(card, "TEL;TYPE=CELL", profile.MobilePhoneNumber);
            AppendProperty(card, "TEL;TYPE=WORK,VOICE", profile.OfficePhoneNumber);
            AppendProperty(card, "TEL;TYPE=WORK,FAX", profile.PrimaryFaxNumber);
            AppendProperty(card, "EMAIL;TYPE=INTERNET", profile.PrimaryEmailAddress);
            AppendProperty(card, "URL", profile.PrimaryWebsiteUrl);

            var address = profile.OfficeAddress ?? profile.BrandAddress;
            if (address != null)
            {
                // For example, "1 Main St" and "Suite 4" become "1 Main St, Suite 4", which is
                // then escaped to "1 Main St\, Suite 4".
                var street = string.Join(", ", new[] { address.StreetAddress, address.StreetAddressLine2 }.Where(s => !string.IsNullOrEmpty(s)));
                AppendLine(card, "ADR;TYPE=WORK:;;" + Escape(street) + ";" + Escape(address.City) + ";" + Escape(address.State) + ";" + Escape(address.Zip) + ";");
            }

            // A null or empty byte array adds no PHOTO line.
            if (Image != null && Image.Length > 0)
            {
                AppendLine(card, "PHOTO;ENCODING=b;TYPE=JPEG:" + Convert.ToBase64String(Image));
            }

            AppendLine(card, "END:VCARD");
            return card.ToString();
        }

        private static void AppendProperty(StringBuilder card, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                AppendLine(card, name + ":" + Escape(value));
            }
        }

        private static void AppendLine(StringBuilder card, string line)
        {
            card.Append(line).Append("\r\n");
        }

        private static string Escape(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Backslashes are escaped first; otherwise the backslashes added for ';' and ',' would
            // be doubled. CRLF is replaced before a lone LF, so it becomes a single "\n" with no
            // stray CR left behind.
            return value.Replace("\\", "\\\\")
                .Replace(";", "\\;")
                .Replace(",", "\\,")
                .Replace("\r\n", "\\n")
                .Replace("\n", "\\n");
        }
    }
}
