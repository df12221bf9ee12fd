namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertySchoolsViewModel
    {
        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SchoolViewModel> ListingSchools { get; set; }

        public System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.SchoolViewModel> LocationSchools { get; set; }

        public override string ToString()
        {
            return $"PropertySchoolsViewModel {{ ListingSchools: {(ListingSchools != null ? $"<list with count {ListingSchools.Count}>" : "null")}, " +
                   $"LocationSchools: {(LocationSchools != null ? $"<list with count {LocationSchools.Count}>" : "null")} }}";
        }
    }
}
