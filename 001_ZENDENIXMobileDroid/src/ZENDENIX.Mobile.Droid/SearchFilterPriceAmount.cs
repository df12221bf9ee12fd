using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class SearchFilterPriceAmount
    {
        readonly long amount;

        /* 0 is stored as default value for property that's not set, 
         * so an empty string is returned to signal that an empty field is requested 
         */
        const string EMPTY_AMOUNT_RETURN_STRING = "";

        public SearchFilterPriceAmount(int amount) 
        {
            this.amount = amount;
        }

        public SearchFilterPriceAmount(long amount)
        {
            this.amount = amount;
        }

        public static implicit operator SearchFilterPriceAmount(long amount) 
        {
            return new SearchFilterPriceAmount(amount);
        }
        public static implicit operator long(SearchFilterPriceAmount amount) 
        {
            return amount.amount;
        }
        public static implicit operator SearchFilterPriceAmount(int amount) 
        {
            return new SearchFilterPriceAmount(amount);
        }
        public static implicit operator int(SearchFilterPriceAmount amount) 
        {
            // In the default unchecked context, values outside the int range keep only their low
            // 32 bits.
            return (int) amount.amount;
        }

        public override string ToString()
        {
            // Zero, one and negative values count as unset.
            if (this.amount <= 1)
                return EMPTY_AMOUNT_RETURN_STRING;

        
            // Implementation of BLM-771. The value is the actual search filter value. 
            if (amount >= 1000000)
            {
                // For example, 1250000 renders as "$1.25M"; more than two decimals are rounded.
                return "$" + (amount / 1000000.0).ToString("#,##0.##") + "M";
            }
            else if (amount >= 1000)
            {
                // Whole thousands drop the decimal: 250000 renders as "$250K".
                if (amount % 1000 == 0)
                    return "$" + (amount / 1000).ToString("#,##0") + "K";
                // Otherwise the default number format is used, so 1500 renders as "$1.5K".
                return "$" + (amount / 1000.0).ToString() + "K";
            }

            // Below 1000, 750 renders as "$750".
            return "${0:#,###0}".WithFormat(this.amount);

        }

    }
}
