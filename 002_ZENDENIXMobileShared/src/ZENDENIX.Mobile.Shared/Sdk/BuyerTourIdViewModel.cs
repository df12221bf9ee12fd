/*
 * Wraps one optional tour id; ToString prints it, blank when null.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
  public class BuyerTourIdViewModel
  {
    public int? BuyerTourId { get; set; }

    public override string ToString()
    {
      return $"BuyerTourIdViewModel {{ BuyerTourId: {BuyerTourId} }}";
    }
  }
}
