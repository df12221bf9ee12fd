/*
 * Passes the sort options and current sort to SortFragment, plus a caller id that it echoes back.
 */
using System;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SortFragmentBundle : FragmentBundle
    {
        public SearchFilterSortingBundle Bundle { get; set; }
        public Guid CallerId { get; set; }
    }
}
