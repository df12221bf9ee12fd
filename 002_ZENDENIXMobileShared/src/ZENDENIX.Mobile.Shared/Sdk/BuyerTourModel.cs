/*
 * Describes a tour by optional id, name, search criteria id and a list of property models;
 * ToString shows the list only as its count or null.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared.Sdk
{
  public class BuyerTourModel
  {
    public int? BuyerTourId { get; set; }
    public string Name { get; set; }
    public long? SearchCriteriaId { get; set; }
    public List<BuyerTourPropertyModel> Properties { get; set; }

    public override string ToString()
    {
      return $"BuyerTourModel {{ BuyerTourId: {BuyerTourId}, Name: {Name}, SearchCriteriaId: {SearchCriteriaId}, "
        + $"Properties: {(Properties != null ? $"<list with count {Properties.Count}>" : "null")} }}";
    }
  }
}
