/*
 * Pairs a fact type id with an override value held as a string; FactTypeId 5 and Value "3" print
 * as "PropertyFactOverrideValueInputModel { FactTypeId: 5, Value: 3 }".
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyFactOverrideValueInputModel
    {
        public int FactTypeId { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return $"PropertyFactOverrideValueInputModel {{ FactTypeId: {FactTypeId}, Value: {Value} }}";
        }
    }
}
