/*
 * Bundles one user search for PropertySearchHelper: the layout holding the error container, the
 * typed query, an optional suggested location, and advanced filters.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public class PropertySearchQueryArgs
    {
        public View LayoutView { get; set; }
        public String SearchQuery { get; set; }
        public LocationModel Suggestion { get; set; }

        /* Advanced Search */
        public String ApnsOrTaxIds { get; set; }
        public String OwnerOrCommercialTenantNames { get; set; }
        public List<String> Keywords { get; set; }
    }
}
