namespace ZENDENIX.Mobile.Shared
{
    public enum ParcelBoundaryColor
    {
        Purple = 0,
        Gray = 1
    }
}
