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
        var byPlace = SchoolSearchRequestUtilities.ForSearchByPlace("Kestrel", 5);
        Assert.Equal((5, "Kestrel", SearchType.Schools, 25), (byPlace.PlaceId, byPlace.OriginalQuery, byPlace.UserEnteredCriteria.SearchType, byPlace.UserEnteredCriteria.Paging.CurrentPageSize));
        Assert.Null(byPlace.CustomSearchArea);
        Assert.Null(byPlace.UserEnteredCriteria.SearchArea);

        var sort = new SortingModel { CurrentSortColumnId = 12, CurrentSortDirection = SortDirection.Ascending };
        var resorted = SchoolSearchCriteriaUtilities.ForUpdatedSort(sort, 77);
        Assert.Equal((77L, (SearchType?)null, 12), (resorted.SearchCriteriaId, resorted.SearchType, resorted.Sorting.CurrentSortColumnId));
        Assert.Null(resorted.IncludeHighSchools);

        var next = SchoolSearchCriteriaUtilities.ForNextPageOfResults(77, new PagingInputModel { CurrentPageIndex = 1, CurrentPageSize = 10, LastPageIndex = 1 });
        Assert.Equal((77L, 1, 10), (next.SearchCriteriaId, next.Paging.CurrentPageIndex, next.Paging.CurrentPageSize));
    }

    [Fact]
    public void SchoolLevels_ReadOnlyTheSchoolsOwnLevels()
    {
        Assert.Equal(new[] { "Middle" }, new SchoolViewModel { SchoolLevel = SchoolLevelFlag.Middle }.SchoolLevelDescriptions());
        Assert.Equal(new[] { "Elementary", "High" }, new SchoolViewModel { SchoolLevel = SchoolLevelFlag.Elementary | SchoolLevelFlag.High }.SchoolLevelDescriptions());
        Assert.Empty(new SchoolViewModel { SchoolLevel = SchoolLevelFlag.NotAssigned }.SchoolLevelDescriptions());
    }

    [Fact]
    public void SavedAndRecentItems_TellSavedFromRecent_DatedByUse_NamedByTheUsersName()
    {
        var viewed = new DateTime(2026, 3, 1);
        var recentProperty = new CombinedSearchResultView { Type = CombinedSearchResultType.Property, RecentProperty = new RecentPropertyDetailViewModel { StreetAddress = "1 Main St", ViewDateTime = viewed } };
        var savedProperty = new CombinedSearchResultView { Type = CombinedSearchResultType.Property, SavedProperty = new PropertySearchDetailViewModel { StreetAddress = "2 Main St", CustomName = "Lake house" } };
        var recentSearch = new CombinedSearchResultView { Type = CombinedSearchResultType.SearchCriteria, RecentSearch = new RecentSearchViewModel { Type = "Map", Description = "Harrow Vale, CO", SearchDateTime = viewed.AddDays(1) } };
        var savedSearch = new CombinedSearchResultView { Type = CombinedSearchResultType.SearchCriteria, SavedSearch = new SavedPropertySearchDetailViewModel { Name = "Harrow homes", LastModifiedDateTime = viewed.AddDays(2) } };

        Assert.Equal((false, true, false, true), (recentProperty.IsSaved, savedProperty.IsSaved, recentSearch.IsSaved, savedSearch.IsSaved));
        Assert.Equal((viewed, (DateTime?)null, viewed.AddDays(1), viewed.AddDays(2)), (recentProperty.DateLastUsed, savedProperty.DateLastUsed, recentSearch.DateLastUsed, savedSearch.DateLastUsed));
        Assert.Equal(("1 Main St", "Lake house", "Map: Harrow Vale, CO", "Harrow homes"), (recentProperty.Description, savedProperty.Description, recentSearch.Description, savedSearch.Description));
        recentSearch.RecentSearch.UserDisplayName = "Harrow homes";
        recentSearch.RecentSearch.IsSaved = true;
        Assert.Equal(("Harrow homes", true), (recentSearch.Description, recentSearch.IsSaved));
        Assert.False(savedSearch.IsDefaultSearch);
        Assert.True(CombinedSearchResultView.ForMyListings().IsDefaultSearch);
    }
}
