/*
 * Input shape for a partial comp: note text and public flag, comparison index, sort order, the
 * comp's property, org, image org and listing ids, and a Key string; it holds no logic beyond
 * ToString.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyAnalysisPartialCompInputModel
    {
        public bool IsNotePublic { get; set; }

        public string Note { get; set; }

        public int ComparisonIndex { get; set; }

        public int SortOrder { get; set; }

        public int CompPropertyId { get; set; }

        public string CompOrgId { get; set; }

        public string CompImageOrgId { get; set; }

        public string CompListingId { get; set; }

        public string Key { get; set; }

        public override string ToString()
        {
            // Values are printed as they are, so a null string shows as nothing after its label,
            // e.g. "Key: }".
            return $"PropertyAnalysisPartialCompInputModel {{ IsNotePublic: {IsNotePublic}, Note: {Note}, ComparisonIndex: {ComparisonIndex}, " +
                   $"SortOrder: {SortOrder}, CompPropertyId: {CompPropertyId}, CompOrgId: {CompOrgId}, CompImageOrgId: {CompImageOrgId}, " +
                   $"CompListingId: {CompListingId}, Key: {Key} }}";
        }
    }
}
