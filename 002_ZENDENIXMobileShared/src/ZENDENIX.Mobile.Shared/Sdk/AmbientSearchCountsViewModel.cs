/*
 * Holds seven optional counts, nullable so an unset count differs from zero; ToString prints each
 * on one line, with an unset count appearing blank after its label, as in "OpenHouseCount: ,".
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
  public class AmbientSearchCountsViewModel
  {
    public int? ForSaleCount { get; set; }
    public int? ForLeaseCount { get; set; }
    public int? NewForSaleCount { get; set; }
    public int? NewForLeaseCount { get; set; }
    public int? OpenHouseCount { get; set; }
    public int? RecentlyClosedCount { get; set; }
    public int? DistressedCount { get; set; }

    public override string ToString()
    {
      return $"AmbientSearchCountsViewModel {{ ForSaleCount: {ForSaleCount}, ForLeaseCount: {ForLeaseCount}, NewForSaleCount: {NewForSaleCount}, NewForLeaseCount: {NewForLeaseCount}, "
        + $"OpenHouseCount: {OpenHouseCount}, RecentlyClosedCount: {RecentlyClosedCount}, DistressedCount: {DistressedCount} }}";
    }
  }
}
