/*
 * Supplies the promotional video entries shown before sign-in. Each entry has a name, a company, a
 * state and a video address. Get builds a fixed list of three entries for the property mode asked
 * for.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A REALTOR® telling on video how they use ZENDENIX (promotion pages before sign-in)
    /// </summary>
    public class PromoRealtor
    {
        public string Name { get; set; }

        public string Company { get; set; }

        public string State { get; set; }

        public string VideoUrl { get; set; }

        /// <summary>
        /// The three REALTORS® shown for the mode: commercial or residential
        /// </summary>
        public static List<PromoRealtor> Get(PropertyMode propertyMode)
        {
            // Only Commercial gets the commercial set; every other mode value falls through to the
            // residential set below.
            if (propertyMode == PropertyMode.Commercial)
            {
                // A new list is built on each call, so a caller may reorder or change it without
                // affecting later calls or other callers.
                return new List<PromoRealtor>
                {
                    new PromoRealtor { Name = "Dana Whitfield", Company = "Whitfield Commercial Group", State = "Texas", VideoUrl = "https://media.portal.example/promos/realtors/commercial-1.mp4" },
                    new PromoRealtor { Name = "Marcus Ortega", Company = "Ortega Land & Lease", State = "Colorado", VideoUrl = "https://media.portal.example/promos/realtors/commercial-2.mp4" },
                    new PromoRealtor { Name = "Priya Raman", Company = "Raman Retail Partners", State = "Georgia", VideoUrl = "https://media.portal.example/promos/realtors/commercial-3.mp4" }
                };
            }

            return new List<PromoRealtor>
            {
                new PromoRealtor { Name = "Ellen Brooks", Company = "Brooks Home Realty", State = "Ohio", VideoUrl = "https://media.portal.example/promos/realtors/residential-1.mp4" },
                new PromoRealtor { Name = "Tom Nakamura", Company = "Pacific Crest Homes", State = "California", VideoUrl = "https://media.portal.example/promos/realtors/residential-2.mp4" },
                new PromoRealtor { Name = "Grace Okafor", Company = "Okafor & Associates", State = "Florida", VideoUrl = "https://media.portal.example/promos/realtors/residential-3.mp4" }
            };
        }
    }
}
