/*
 * Lists schools for report creation, filling each row's content through SchoolHelper.PopulateRow
 * with both flags set; an empty list shows "No schools found".
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Shared;

using Object = Java.Lang.Object;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ReportCreateSchoolListAdapter : BaseListAdapter<SchoolViewModel>
    {
        public ReportCreateSchoolListAdapter(int rowResourceId, List<SchoolViewModel> results) : base(rowResourceId, results)
        {
            noResultsMessage = "No schools found";
        }
        
        /// <summary>
        /// Only fills the content of the view it is handed; this adapter does no inflation of its
        /// own.
        /// </summary>
        protected override void UpdateView(View view, SchoolViewModel school, int position, ViewGroup parent)
        {
            SchoolHelper.PopulateRow(view, school, true, true);
        }
    }
}
