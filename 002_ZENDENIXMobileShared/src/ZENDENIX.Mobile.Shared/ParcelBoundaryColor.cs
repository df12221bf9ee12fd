/*
 * Parcel outline colors with explicit numbers from 0, so reordering members keeps their values.
 */
namespace ZENDENIX.Mobile.Shared
{
    public enum ParcelBoundaryColor
    {
        Purple = 0,
        Gray = 1,
        Red = 2,
        White = 3,
        Black = 4,
        BLUE = 5
    }
}
