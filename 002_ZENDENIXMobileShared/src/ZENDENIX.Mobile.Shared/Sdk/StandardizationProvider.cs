/*
 * Address standardization sources; numbering skips 2, 4 and 5, and both None and Unknown are
 * negative.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum StandardizationProvider
    {
        NotAssigned = 0,
        PitneyBowesGroupOneAddressBrokerGeoStan = 1,
        ZendenixInternal = 3,
        PitneyBowesGroupOneSpectrum = 6,
        GoogleMapsGeocoding = 7,
        None = -2,
        Unknown = -1
    }
}
