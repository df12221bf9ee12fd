/*
 * Traffic levels: 1 through 6 are daily-count bands, 7 through 10 relative ratings, and 11 a
 * separate non-qualifying case.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    public enum TrafficCountLevel
    {
        LevelUpTo6000PerDay = 1,
        Level6001To15000PerDay = 2,
        Level15001To30000PerDay = 3,
        Level30001To50000PerDay = 4,
        Level50001To100000PerDay = 5,
        LevelOver100000PerDay = 6,
        High = 7,
        AboveAverage = 8,
        BelowAverage = 9,
        Low = 10,
        NonQualifyingRoad = 11
    }
}
