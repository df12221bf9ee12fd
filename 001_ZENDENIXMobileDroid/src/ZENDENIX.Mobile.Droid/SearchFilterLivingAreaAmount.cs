/*
 * Wraps a long living-area amount that converts implicitly to and from int and long; converting to
 * int keeps only the low 32 bits of values outside the int range.
 */
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    public class SearchFilterLivingAreaAmount
    {
        readonly long amount;

        public SearchFilterLivingAreaAmount(int amount) 
        {
            this.amount = amount;
        }

        public SearchFilterLivingAreaAmount(long amount)
        {
            this.amount = amount;
        }

        public static implicit operator SearchFilterLivingAreaAmount(long amount) 
        {
            return new SearchFilterLivingAreaAmount(amount);
        }
        public static implicit operator long(SearchFilterLivingAreaAmount amount) 
        {
            return amount.amount;
        }
        public static implicit operator SearchFilterLivingAreaAmount(int amount) 
        {
            return new SearchFilterLivingAreaAmount(amount);
        }
        public static implicit operator int(SearchFilterLivingAreaAmount amount) 
        {
            return (int) amount.amount;
        }

        public override string ToString()
        {
            // Amounts of 1 or less, including 0, print as an empty string; 1500 prints as 1,500
            // where the group separator is a comma.
            if (this.amount <= 1)
                return "";

            return "{0:#,###0}".WithFormat(this.amount);
        }
    }
}
