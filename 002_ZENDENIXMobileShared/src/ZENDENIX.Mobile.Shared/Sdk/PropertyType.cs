/*
 * Specific property categories run 1 through 19, values 98 to 100 name groups of them, 0 is
 * unassigned and Unknown is -1.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum PropertyType
    {
        NotAssigned = 0,
        SingleFamily = 1,
        MultifamilyMultiplex = 2,
        FarmRanch = 3,
        MobileManufactured = 4,
        CondoTownhouseApt = 5,
        CoOp = 6,
        LotLand = 7,
        OtherResidential = 8,
        Commercial = 9,
        Office = 10,
        RestaurantBar = 11,
        ShoppingCenter = 12,
        Retail = 13,
        Land = 14,
        Multifamily = 15,
        Industrial = 16,
        Healthcare = 17,
        HotelMotel = 18,
        SpecialPurpose = 19,
        /// <summary>
        /// The grouped values 98 to 100 are plain integers, not bit unions of the categories they
        /// name, so testing membership in a group takes an explicit mapping.
        /// </summary>
        SingleFamilyAndCondoTownhouseAptResidential = 98,
        AllResidential = 99,
        AllCommercial = 100,
        Unknown = -1
    }
}
