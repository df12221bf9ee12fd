/*
 * Series kinds for charts. They cover geographic levels from nation down to property, price and
 * value measures, school zones, range bands and market statistics.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Every member has an explicit value, running from 0 to 45 with no gaps or repeats. Reordering
    /// or inserting members therefore leaves the existing numbers as they are.
    /// </summary>
    public enum ChartSeriesType
    {
        Default = 0,
        Nation = 1,
        State = 2,
        MetropolitanArea = 3,
        County = 4,
        City = 5,
        Zip = 6,
        Neighborhood =7,
        Property = 8,
        Comps = 9,
        EstimatedValue = 10, //Estimated Value
        ListPrice = 11,         //List Price
        SalesPrice = 12,        //Sales Price        
        Volume = 13,
        Unemployment = 14,      //Unemployment
        AssessedValue = 15,      //Assessed Value
        NoticeOfDefault = 16,        //Notice of Default
        RefinedValue = 17,      //Refined Value
        AssessorMarketValue = 18,      //Assessor Market Value
        LoanBalance = 19,      //Loan Balance
        StandAloneMortgage = 20,      //Stand Alone Mortgage
        School = 21,
        MinorCivilDivision = 22,
        CensusTract = 23,
        Subdivision = 24,
        CensusBlockGroup = 25,
        CensusBlock = 26,
        SchoolDistrict = 27,
        HighSchoolAttendanceZone = 28,
        MiddleSchoolAttendanceZone = 29,
        PrimarySchoolAttendanceZone = 30,
        UserDefinedCircle = 31,
        RangeHigh = 32,
        RangeMedian = 33,
        RangeLow = 34,
        Trend = 35,
        PricePerSqFt = 36,
        ListingCount = 37,
        SaleCount = 38,
        DaysInZendenix = 39,
        Inventory = 40,
        AbsorptionRate = 41,
        CompAnalysisValue = 42,
        ValuationWorkbookValue = 43,
        OwnershipPercent = 44,
        /// <summary>
        /// A member added after this one without a value gets 46 by the C# numbering rule, because
        /// it follows 45.
        /// </summary>
        RentalPercent = 45
    }
}
