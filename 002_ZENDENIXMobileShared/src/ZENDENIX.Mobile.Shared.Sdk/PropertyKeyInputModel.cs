/*
 * Key input for a property: an int property id, org and listing id strings, and an optional zip
 * place id; ToString prints all four, with a null ZipPlaceId shown as empty.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyKeyInputModel
    {
        public int PropertyId { get; set; }

        public string OrgId { get; set; }

        public string ListingId { get; set; }

        public System.Nullable<int> ZipPlaceId { get; set; }

        public override string ToString()
        {
            return $"PropertyKeyInputModel {{ PropertyId: {PropertyId}, OrgId: {OrgId}, ListingId: {ListingId}, ZipPlaceId: {ZipPlaceId} }}";
        }
    }
}
