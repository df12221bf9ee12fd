/*
 * Plain data object for one comp entry of an analysis: property, org and listing ids, a comparison
 * index, a sort order, and a note with its public flag.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyAnalysisCompViewModel
    {
        public int PropertyId { get; set; }

        public string OrgId { get; set; }

        public string ListingId { get; set; }

        public int ComparisonIndex { get; set; }

        public bool IsNotePublic { get; set; }

        public int SortOrder { get; set; }

        public string Note { get; set; }

        public override string ToString()
        {
            // Doubled braces print literal { and }; null OrgId, ListingId or Note print as empty
            // text after their labels.
            return $"PropertyAnalysisCompViewModel {{ PropertyId: {PropertyId}, OrgId: {OrgId}, ListingId: {ListingId}, " +
                   $"ComparisonIndex: {ComparisonIndex}, IsNotePublic: {IsNotePublic}, SortOrder: {SortOrder}, Note: {Note} }}";
        }
    }
}
