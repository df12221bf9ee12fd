/*
 * Wraps a lot size in square feet, converts implicitly to and from int and long, and renders the
 * size as a display string.
 */
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public class SearchFilterLotSizeAmount
    {
        private readonly long amount;

        public SearchFilterLotSizeAmount(int amount)
        {
            this.amount = amount;
        }
        
        public SearchFilterLotSizeAmount(long amount)
        {
            this.amount = amount;
        }

        public static implicit operator SearchFilterLotSizeAmount(long amount)
        {
            return new SearchFilterLotSizeAmount(amount);
        }
        public static implicit operator long(SearchFilterLotSizeAmount amount)
        {
            return amount.amount;
        }
        public static implicit operator SearchFilterLotSizeAmount(int amount)
        {
            return new SearchFilterLotSizeAmount(amount);
        }
        public static implicit operator int(SearchFilterLotSizeAmount amount)
        {
            return (int) amount.amount;
        }

        public override string ToString()
        {
            // A size of 1 or less renders as an empty string.
            if (amount <= 1)
            {
                return "";
            }
            
            if (amount <= 10000)
            {
                // Sizes up to 10,000 show square feet with digit grouping; for example, 5000 gives
                // "5,000 sqft".
                return "{0:#,###0} sqft".WithFormat(amount);
            }

            // Larger sizes convert at 43,560 sqft per acre; for example, 21780 gives "0.5 acres".
            // Only exactly 43560 gives the singular "1 acre".
            double acres = amount / 43560d;
            
            return acres.ToString("0.##") + (acres == 1 ? " acre" : " acres");
        }
    }
}
