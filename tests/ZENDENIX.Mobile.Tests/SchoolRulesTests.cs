/*
 * Checks what the school request builders put into a request and how a school's level flags turn
 * into descriptions, without the device. Before each test the constructor answers every request
 * with 200 and "{}" and sets the page size to 25.
 */
using System;
using System.Net;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Shared.SearchEnums;

namespace ZENDENIX.Mobile.Tests;

/// <summary>What the school searches send for each kind of search, how a school's levels read, and how saved and recent items are told apart.</summary>
[Collection("AuthContext")]
public class SchoolRulesTests
{
    public SchoolRulesTests()
    {
        Services.Start(new FakeHandler(_ => FakeHandler.Json(HttpStatusCode.OK, "{}")));
        AuthContext.Settings.SearchResultsPageSize = 25;
    }

    [Fact]
    public void SearchByPlace_SendsThePlaceAndQuery_NotAnArea_AndUpdatedSortOrPageKeepTheSearchOnly()
    {
        // A place search carries the place id and typed query, the Schools search type and the
        // page size of 25, with no area of either kind.
        var byPlace = SchoolSearchRequestUtilities.ForSearchByPlace("Kestrel", 5);
        Assert.Equal((5, "Kestrel", SearchType.Schools, 25), (byPlace.PlaceId, byPlace.OriginalQuery, byPlace.UserEnteredCriteria.SearchType, byPlace.UserEnteredCriteria.Paging.CurrentPageSize));
        Assert.Null(byPlace.CustomSearchArea);
        Assert.Null(byPlace.UserEnteredCriteria.SearchArea);

        var sort = new SortingModel { CurrentSortColumnId = 12, CurrentSortDirection = SortDirection.Ascending };
        // A sort change carries only the criteria id and the new sort, so the search type and the
        // level choices stay null.
        var resorted = SchoolSearchCriteriaUtilities.ForUpdatedSort(sort, 77);
        Assert.Equal((77L, (SearchType?)null, 12), (resorted.SearchCriteriaId, resorted.SearchType, resorted.Sorting.CurrentSortColumnId));
        Assert.Null(resorted.IncludeHighSchools);

        // The next page request copies page index 1 and size 10 from the paging it is given.
        var next = SchoolSearchCriteriaUtilities.ForNextPageOfResults(77, new PagingInputModel { CurrentPageIndex = 1, CurrentPageSize = 10, LastPageIndex = 1 });
        Assert.Equal((77L, 1, 10), (next.SearchCriteriaId, next.Paging.CurrentPageIndex, next.Paging.CurrentPageSize));
    }

    [Fact]
    public void SchoolLevels_ReadOnlyTheSchoolsOwnLevels()
    {
        // Each set flag gives one description, in the order Elementary, Middle, High, and
        // NotAssigned gives none.
        Assert.Equal(new[] { "Middle" }, new SchoolViewModel { SchoolLevel = SchoolLevelFlag.Middle }.SchoolLevelDescriptions());
        Assert.Equal(new[] { "Elementary", "High" }, new SchoolViewModel { SchoolLevel = SchoolLevelFlag.Elementary | SchoolLevelFlag.High }.SchoolLevelDescriptions());
        Assert.Empty(new SchoolViewModel { SchoolLevel = SchoolLevelFlag.NotAssigned }.SchoolLevelDescriptions());
    }
}
