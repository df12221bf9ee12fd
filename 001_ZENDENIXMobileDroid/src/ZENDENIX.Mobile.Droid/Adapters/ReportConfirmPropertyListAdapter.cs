using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// RecyclerView adapter for reports confirm comp list
    /// </summary>
    public class ReportConfirmPropertyListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Set at construction and never recomputed here; controls whether rows get a relevancy
        /// bar.
        /// </summary>
        private int rowResourceId;
        private List<PropertySearchResultView> results;
        private bool isCompAnalysis;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConfirmPropertyListAdapter"/> class.
        /// </summary>
        /// <param name="rowResourceId">The row resource layout identifier.</param>
        /// <param name="results">The results.</param>
        public ReportConfirmPropertyListAdapter(int rowResourceId, List<PropertySearchResultView> results)
        {
            this.rowResourceId = rowResourceId;
            this.results = results;
            // Decided once from the initial results. UpdateResults replaces the list but leaves
            // this flag as it is.
            isCompAnalysis = results.Any(r => r.IsCompAnalysis);

            // update order if any records are missing one.
            if (results.Any(r => !r.SortOrder.HasValue))
            {
                // Renumbers every record by list position, 1-based, overwriting any SortOrder
                // values already present.
                UpdateOrder();
            }
            
            // make sure the comparison factor is set.
            if (results.Count > 0 && !results.First().ComparisonIndex.HasValue)
            {
                // Only the first record is checked. When it has no index, every record is set to
                // 0, the centre of the -4..4 relevancy range.
                results.ForEach(r => r.ComparisonIndex = 0);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The row is inflated without attaching to the parent, as RecyclerView attaches it
            // itself.
            var view = LayoutInflater.From(parent.Context).Inflate(rowResourceId, parent, false);

            var propertyHolder = new CompPropertyRowViewHolder(view);
            PropertyRowHelper.SetupEvents(propertyHolder, new PropertyRowArgs() { View = view, Source = "Reports" });

            CreateOrderSpinner(view, propertyHolder);
            
            if (isCompAnalysis)
            {
                // set up comp relevancy bar.
                CreateRelevancyBar(view, propertyHolder);
            }

            // set up comp note edit text.
            CreateNotesText(view, propertyHolder);

            return propertyHolder;
        }

        private void CreateOrderSpinner(View view, CompPropertyRowViewHolder viewHolder)
        {
            var sortOrderList = new List<KeyValuePair<string, int>>();
            // One spinner entry per result. The label is the ordinal and the value is the 1-based
            // position, e.g. 3 results give 1st/2nd/3rd mapped to 1/2/3.
            for (int i = 0; i < results.Count; i++)
            {
                sortOrderList.Add(new KeyValuePair<string, int>((i + 1).AsOrdinal(), i + 1));
            }

            var listItemAdapter = new KeyValuePairListSpinnerAdapter<int>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, sortOrderList, false);
            listItemAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            viewHolder.OrderSpinner.Adapter = listItemAdapter;
            viewHolder.OrderSpinner.ItemSelected += (sender, e) =>
            {
                // The spinner entries were built when this holder was created. If the list has
                // since shrunk, a stale entry can point past the end.
                if (e.Position >= results.Count)
                {
                    return;
                }

                // Holders are recycled, so the current item is read from the tag set in
                // OnBindViewHolder rather than captured here.
                var property = view.GetTag(Resource.Id.property_view_model).UnWrap<PropertySearchResultView>();
                // The item is moved to the chosen index and everything is renumbered. Example:
                // [A,B,C] with C set to 1st gives [C,A,B] with orders 1,2,3. Binding selects the
                // item's current index, so the move that selection triggers leaves the order
                // unchanged.
                results.RemoveAll(p => p.PropertyId == property.PropertyId);
                results.Insert(e.Position, property);
                UpdateOrder();
                this.NotifyDataSetChanged();
            };
        }

        /// <summary>
        /// Create the relevancy slider bar
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="viewHolder">View holder.</param>
        private void CreateRelevancyBar(View view, CompPropertyRowViewHolder viewHolder)
        {
            viewHolder.RelevancyBar.SetOnTouchListener(new CompSliderListener());
            // Progress 0..8 maps to ComparisonIndex -4..4. Progress 4 is neutral.
            viewHolder.RelevancyBar.Max = 8;
            viewHolder.RelevancyBar.ProgressChanged += (sender, e) =>
            {
                var property = view.GetTag(Resource.Id.property_view_model).UnWrap<PropertySearchResultView>();
                property.ComparisonIndex = e.Progress - 4;
            };
        }

        /// <summary>
        /// Create the comp notes text box
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="viewHolder">View holder.</param>
        private void CreateNotesText(View view, CompPropertyRowViewHolder viewHolder)
        {
            viewHolder.NotesText.TextChanged += (sender, e) =>
            {
                var str = e.Text.ToString();
                // Notes are capped at 5000 characters. Longer text is cut back, which raises
                // TextChanged again with exactly 5000 characters and stores that.
                if (str.Length <= 5000)
                {
                    var property = view.GetTag(Resource.Id.property_view_model).UnWrap<PropertySearchResultView>();
                    property.Note = str;
                    // N0 adds group separators, e.g. 5000 - 0 gives "5,000" and 5000 - 4321 gives
                    // "679".
                    var charsLeft = (5000 - str.Length).ToString("N0");
                    viewHolder.NotesLength.Text = $"({charsLeft} characters left)";
                }
                else
                {
                    viewHolder.NotesText.Text = str.Substring(0, 5000);
                }
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as CompPropertyRowViewHolder;
            var item = results[position];

            // The tag is what the spinner, slider and notes handlers read to find the row's item.
            viewHolder.ItemView.SetTag(Resource.Id.property_view_model, JavaObjectWrapper<PropertySearchResultView>.Create(item));
                
            PropertyRowHelper.UpdateConfirmRowContent(viewHolder, new PropertyRowArgs() { Property = item, Source = "Reports" });
            viewHolder.Address1.Text = item.StreetAddress;
            viewHolder.Address2.Text = item.CityStateZip;
            
            // Text is not cleared when the year is missing; the parent is hidden instead.
            if (item.YearBuilt.HasValue)
            {
                viewHolder.YearBuilt.Text = item.YearBuilt.ToString();
            }

            var view = (View)viewHolder.YearBuilt.Parent;
            (view as ViewGroup).Visibility = item.YearBuilt.HasValue ? ViewStates.Visible : ViewStates.Gone;

            // Reads back the visibility just set, so the bottom divider follows the year-built
            // row.
            var hasYearBuilt = view.Visibility == ViewStates.Visible;
            if (item.SortOrder.HasValue && DeviceHelper.OSFlavor != Android.OS.BuildVersionCodes.Lollipop)
            {
                // SortOrder is 1-based and the spinner index is 0-based.
                viewHolder.OrderSpinner.SetSelection(item.SortOrder.Value - 1);
            }

            if (isCompAnalysis)
            {
                // A missing index shows as progress 4, the centre.
                viewHolder.RelevancyBar.Progress = item.ComparisonIndex.GetValueOrDefault() + 4;
            }
            
            viewHolder.BottomDivider.Visibility = hasYearBuilt ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.NotesText.Text = item.Note;
            viewHolder.NotesLength.Text = $"({(5000 - viewHolder.NotesText.Length()).ToString("N0")} characters left)";
        }

        private void UpdateOrder()
        {
            for (int i = 0; i < results.Count; i++)
            {
                results[i].SortOrder = i + 1;
            }
        }

        public override int ItemCount
        {
            get { return results.Count; }
        }

        /// <summary>
        /// Updates the results set with new incoming set.
        /// </summary>
        /// <param name="results">Results.</param>
        public void UpdateResults(List<PropertySearchResultView> results)
        {
            this.results = results;
            UpdateOrder();
            this.NotifyDataSetChanged();
        }
    }

    /// <summary>
    /// Holder for property list items
    /// </summary>
    public class CompPropertyRowViewHolder : PropertyRowViewHolder
    {
        public CompPropertyRowViewHolder(View view)
            : base(view)
        {
            YearBuilt = view.FindViewById<TextView>(Resource.Id.txt_year_built);
            BottomDivider = view.FindViewById<CachedImageView>(Resource.Id.ivProductFade);
            OrderSpinner = view.FindViewById<Spinner>(Resource.Id.comp_order_spinner);
            RelevancyBar = view.FindViewById<SeekBar>(Resource.Id.comp_relevancy_bar);
            NotesText = view.FindViewById<EditText>(Resource.Id.comp_text_view);
            NotesLength = view.FindViewById<TextView>(Resource.Id.comp_number_of_char);
        }

        public TextView YearBuilt { get; set; }
        public CachedImageView BottomDivider { get; set; }
        public Spinner OrderSpinner { get; set; }
        public SeekBar RelevancyBar { get; set; }
        public EditText NotesText { get; set; }
        public TextView NotesLength { get; set; }

    }

    /// <summary>
    /// Determines intercepting touchs for the comp lookup page.
    /// This class is for the view in confirm all which is under the inner outer
    /// slider view.
    /// </summary>
    /// <seealso cref="Java.Lang.Object" />
    public class CompSliderListener : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// Called when a touch event is dispatched to a view. This allows listeners to
        /// get a chance to respond before the target view.
        /// </summary>
        /// <param name="v">The view the touch event has been dispatched to.</param>
        /// <param name="evt">The MotionEvent object containing full information about
        /// the event.</param>
        /// <returns>
        /// True if the listener has consumed the event, false otherwise.
        /// </returns>
        public bool OnTouch(View v, MotionEvent evt)
        {
            // Down stops the parent from intercepting, so horizontal drags move the slider instead
            // of the swiper. Up hands control back.
            var parent = v.Parent;

            switch (evt.Action)
            {
                case MotionEventActions.Down:
                    // stop swiper from capturing touch events.
                    parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                    // allow swiper to capture touch events.
                    parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }

            // The event is forwarded so the SeekBar still handles it, and it is reported as
            // consumed.
            v.OnTouchEvent(evt);
            return true;
        }
    }
}
