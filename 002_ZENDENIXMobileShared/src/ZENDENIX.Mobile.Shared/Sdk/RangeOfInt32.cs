/*
 * Holds a pair of int bounds; nothing here checks that LowerBound is at most UpperBound.
 */
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
	public class RangeOfInt32
    {
        public int LowerBound { get; set; }

        public int UpperBound { get; set; }

        public override string ToString ()
		{
			return $"{nameof (RangeOfInt32)} {{ {nameof (LowerBound)}: {LowerBound}, {nameof (UpperBound)}: {UpperBound} }}";
		}
    }
}
