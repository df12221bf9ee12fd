/*
 * Holds an optional place id, a list of place locations and a timeout flag; ToString logs the list
 * only as its count or null.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared.Sdk
{
  public class AddressStandardizationViewModel
  {
    public int? PlaceId { get; set; }
    public List<PlaceLocationViewModel> Places { get; set; }
    public bool IsTimeoutError { get; set; }

    public override string ToString()
    {
      return $"AddressStandardizationViewModel {{ PlaceId: {PlaceId}, "
        + $"Places: {(Places != null ? $"<list with count {Places.Count}>" : "null")}, "
        + $"IsTimeoutError: {IsTimeoutError} }}";
    }
  }
}
