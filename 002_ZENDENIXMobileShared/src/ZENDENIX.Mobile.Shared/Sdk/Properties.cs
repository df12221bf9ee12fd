/*
 * Wraps the /properties endpoints as async calls on top of BaseDataService. Each method builds a
 * relative path from its ids and fills query parameters from its arguments. It then looks up a
 * per-method cache policy and sends the request through the inherited GetAsync, PostAsync or
 * PutAsync helper, with a cache key made of the method name and its arguments. Once the awaited
 * call completes, it removes the cache keys that the policy lists. The methods share no state
 * beyond the inherited CacheService and need no particular call order. Read methods return the
 * deserialized model, and save methods return nothing or an id model.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Every method repeats the same build, request and invalidate sequence inline, so a change to
    /// how URLs, cache keys or invalidation work must be made in each method separately. The class
    /// declares no fields of its own.
    /// </summary>
    public class PropertiesDataService : BaseDataService, IPropertiesDataService
    {
        /// <summary>
        /// Returns the string the showingTimeUrl endpoint sends back for one property. orgId and
        /// listingId are optional and reach the URL only when they are non-null.
        /// </summary>
        public async Task<string> BuildShowingTimeUrlAsync(int propertyId, string orgId = null, string listingId = null, CancellationToken cancellationToken = default)
        {
            // The builder is given only a path. Only Uri.PathAndQuery is read later, so any scheme
            // and host that UriBuilder fills in are dropped. For propertyId 42 the path is
            // /properties/42/showingTimeUrl.
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/showingTimeUrl", propertyId));

            // Parsing the builder's empty query gives an empty collection to add parameters to.
            // Its ToString writes the pairs back URL-encoded and joined with '&'.
            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            // A null orgId leaves the parameter out entirely, while an empty string still sends
            // "orgId=" with no value.
            if (orgId != null)
            {
                query["orgId"] = orgId ?? "";
            }
            if (listingId != null)
            {
                query["listingId"] = listingId ?? "";
            }
            // For orgId "A1" and a null listingId the collection writes orgId=A1, so the Url sent
            // becomes /properties/42/showingTimeUrl?orgId=A1.
            urlBuilder_.Query = query.ToString();

            // The policy is found by class and method name. It supplies the expiry for this call's
            // cache entry and the list of keys to remove once the call finishes.
            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(BuildShowingTimeUrlAsync));

            string result = default;
            // The cache key combines the method name with every argument, nulls included, so calls
            // that differ in any argument get different keys.
            result = await GetAsync<string>(new QueryRequest
            {
                Method = nameof(BuildShowingTimeUrlAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(BuildShowingTimeUrlAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            // Invalidation runs only after the awaited request returns. If the request throws or
            // is cancelled, this line is never reached and the listed keys stay cached.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Follows the same steps as BuildShowingTimeUrlAsync, but propertyMode is always sent and
        /// searchCriteriaId is sent only when it has a value.
        /// </summary>
        public async Task<string> BuildValuateUrlAsync(int propertyId, string orgId = null, string listingId = null, PropertyMode propertyMode = PropertyMode.Residential, long? searchCriteriaId = null, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/valuateUrl", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            if (orgId != null)
            {
                query["orgId"] = orgId ?? "";
            }
            if (listingId != null)
            {
                query["listingId"] = listingId ?? "";
            }
            // The enum is cast to int, so the URL carries its numeric value rather than its name.
            // The cache key below holds the enum value itself.
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            if (searchCriteriaId != null)
            {
                // Formatting a long? that has a value gives its digits, so searchCriteriaId 1001
                // becomes searchCriteriaId=1001.
                query["searchCriteriaId"] = string.Format("{0}", searchCriteriaId);
            }
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(BuildValuateUrlAsync));

            string result = default;
            result = await GetAsync<string>(new QueryRequest
            {
                Method = nameof(BuildValuateUrlAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(BuildValuateUrlAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId,
                        propertyMode,
                        searchCriteriaId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Reads one buyer tour by id. No parameters are added, so the query round trip leaves only
        /// the path.
        /// </summary>
        public async Task<BuyerTourModel> GetBuyerTourAsync(int buyerTourId, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/buyerTours/{0}", buyerTourId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            // With nothing added the collection writes an empty string, and the Url becomes
            // /properties/buyerTours/{buyerTourId} with no '?' part.
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetBuyerTourAsync));

            BuyerTourModel result = default;
            result = await GetAsync<BuyerTourModel>(new QueryRequest
            {
                Method = nameof(GetBuyerTourAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetBuyerTourAsync), new object[]
                    {
                        buyerTourId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Lists buyer tours. Because there are no arguments, the only inputs to the cache key are
        /// the method name and an empty argument array.
        /// </summary>
        public async Task<List<BuyerTourModel>> GetBuyerToursAsync(CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/properties/buyerTours");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetBuyerToursAsync));

            List<BuyerTourModel> result = default;
            result = await GetAsync<List<BuyerTourModel>>(new QueryRequest
            {
                Method = nameof(GetBuyerToursAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetBuyerToursAsync), Array.Empty<object>()),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Returns the listing agents for a property. orgId and listingId use the same rule as
        /// above: omitted when null, sent even when empty.
        /// </summary>
        public async Task<List<ListingAgentViewModel>> GetListingAgentsAsync(int propertyId, string orgId = null, string listingId = null, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/listingAgents", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            if (orgId != null)
            {
                query["orgId"] = orgId ?? "";
            }
            if (listingId != null)
            {
                query["listingId"] = listingId ?? "";
            }
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetListingAgentsAsync));

            List<ListingAgentViewModel> result = default;
            result = await GetAsync<List<ListingAgentViewModel>>(new QueryRequest
            {
                Method = nameof(GetListingAgentsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetListingAgentsAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Asks the server for the org id that belongs to a property and listing id.
        /// </summary>
        public async Task<OrgIdViewModel> GetOrgIdFromListingIdAsync(int propertyId, string listingId, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/orgId", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            // Unlike the methods with optional parameters, listingId is always written. A null
            // becomes an empty value, so null and "" produce the same URL, though the cache key
            // still receives the original null.
            query["listingId"] = listingId ?? "";
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetOrgIdFromListingIdAsync));

            OrgIdViewModel result = default;
            result = await GetAsync<OrgIdViewModel>(new QueryRequest
            {
                Method = nameof(GetOrgIdFromListingIdAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetOrgIdFromListingIdAsync), new object[]
                    {
                        propertyId,
                        listingId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
        /// <summary>
        /// Every parameter here is required, and all four query values are always present in the
        /// URL.
        /// </summary>
        public async Task<List<HomeFactViewModel>> GetPropertyFactsAsync(int propertyId, string orgId, string listingId, PropertyMode propertyMode, bool isLotSizeConversionDisabled, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/property-facts", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            // A null orgId or listingId is sent as an empty value rather than omitted.
            query["orgId"] = orgId ?? "";
            query["listingId"] = listingId ?? "";
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            // A bool formats as "True" or "False", so the URL reads
            // isLotSizeConversionDisabled=True, not a lowercase or numeric form.
            query["isLotSizeConversionDisabled"] = string.Format("{0}", isLotSizeConversionDisabled);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetPropertyFactsAsync));

            List<HomeFactViewModel> result = default;
            result = await GetAsync<List<HomeFactViewModel>>(new QueryRequest
            {
                Method = nameof(GetPropertyFactsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertyFactsAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId,
                        propertyMode,
                        isLotSizeConversionDisabled
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
        /// <summary>
        /// Reads the full property details. When propertyMode is not passed it defaults to
        /// Residential and is always sent as its integer value.
        /// </summary>
        public async Task<PropertyFullDetailsViewModel> GetPropertyFullDetailsAsync(int propertyId, string orgId = null, string listingId = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/full-details", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            if (orgId != null)
            {
                query["orgId"] = orgId ?? "";
            }
            if (listingId != null)
            {
                query["listingId"] = listingId ?? "";
            }
            // propertyMode is set unconditionally after the optional pairs, so it always appears,
            // even when orgId and listingId are both absent.
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetPropertyFullDetailsAsync));

            PropertyFullDetailsViewModel result = default;
            result = await GetAsync<PropertyFullDetailsViewModel>(new QueryRequest
            {
                Method = nameof(GetPropertyFullDetailsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertyFullDetailsAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId,
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
        /// <summary>
        /// Takes the same inputs as GetPropertyFullDetailsAsync but uses the header-details path.
        /// The two get distinct cache keys because the method name is part of each key.
        /// </summary>
        public async Task<PropertyHeaderDetailsViewModel> GetPropertyHeaderDetailsAsync(int propertyId, string orgId = null, string listingId = null, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/header-details", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            if (orgId != null)
            {
                query["orgId"] = orgId ?? "";
            }
            if (listingId != null)
            {
                query["listingId"] = listingId ?? "";
            }
            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetPropertyHeaderDetailsAsync));

            PropertyHeaderDetailsViewModel result = default;
            result = await GetAsync<PropertyHeaderDetailsViewModel>(new QueryRequest
            {
                Method = nameof(GetPropertyHeaderDetailsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertyHeaderDetailsAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId,
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Returns the property's photo list as plain strings, using the same optional orgId and
        /// listingId handling.
        /// </summary>
        public async Task<List<string>> GetPropertyPhotosAsync(int propertyId, string orgId = null, string listingId = null, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/photo", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            if (orgId != null)
            {
                query["orgId"] = orgId ?? "";
            }
            if (listingId != null)
            {
                query["listingId"] = listingId ?? "";
            }
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetPropertyPhotosAsync));

            List<string> result = default;
            result = await GetAsync<List<string>>(new QueryRequest
            {
                Method = nameof(GetPropertyPhotosAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertyPhotosAsync), new object[]
                    {
                        propertyId,
                        orgId,
                        listingId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Reads a valuation from the same propertyValuation path that SavePropertyValuationAsync
        /// posts to. The read also sends propertyMode in the query.
        /// </summary>
        public async Task<PropertyAnalysisValuationViewModel> GetPropertyValuationAsync(int propertyId, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/propertyValuation", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetPropertyValuationAsync));

            PropertyAnalysisValuationViewModel result = default;
            result = await GetAsync<PropertyAnalysisValuationViewModel>(new QueryRequest
            {
                Method = nameof(GetPropertyValuationAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetPropertyValuationAsync), new object[]
                    {
                        propertyId,
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Reads the status duration settings for one property mode from the path that
        /// SaveUserPropertyStatusDurationSettingsAsync writes to. The mode is the only parameter
        /// and the only argument in the cache key.
        /// </summary>
        public async Task<PropertyStatusDurationSettingsViewModel> GetUserPropertyStatusDurationSettingsAsync(PropertyMode propertyMode, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/properties/statusDurationSettings");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(GetUserPropertyStatusDurationSettingsAsync));

            PropertyStatusDurationSettingsViewModel result = default;
            result = await GetAsync<PropertyStatusDurationSettingsViewModel>(new QueryRequest
            {
                Method = nameof(GetUserPropertyStatusDurationSettingsAsync),
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(GetUserPropertyStatusDurationSettingsAsync), new object[]
                    {
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
        /// <summary>
        /// Creates a buyer tour by posting the model to the same collection path that
        /// GetBuyerToursAsync reads. It returns the id model from the response.
        /// </summary>
        public async Task<BuyerTourIdViewModel> InsertBuyerTourAsync(BuyerTourModel buyerTour, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/properties/buyerTours");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(InsertBuyerTourAsync));

            BuyerTourIdViewModel result = default;
            // The whole model is the request body, and the model object itself is also the
            // argument passed to GetKey.
            result = await PostAsync<BuyerTourModel, BuyerTourIdViewModel>(new QueryRequest<BuyerTourModel>
            {
                Method = nameof(InsertBuyerTourAsync),
                Body = buyerTour,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(InsertBuyerTourAsync), new object[]
                    {
                        buyerTour
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Posts comparable-sales input for one property. It returns a
        /// PropertyAnalysisValuationViewModel, the same type that GetPropertyValuationAsync reads.
        /// </summary>
        public async Task<PropertyAnalysisValuationViewModel> SavePropertyAnalysisPartialCompsAndCalculateValuationAsync(int propertyId, PropertyAnalysisCompsInputModel request, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/compAnalysis", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(SavePropertyAnalysisPartialCompsAndCalculateValuationAsync));

            PropertyAnalysisValuationViewModel result = default;
            // Both the property id and the input model go into the cache key, while only the model
            // is sent as the body and the id travels in the path.
            result = await PostAsync<PropertyAnalysisCompsInputModel, PropertyAnalysisValuationViewModel>(new QueryRequest<PropertyAnalysisCompsInputModel>
            {
                Method = nameof(SavePropertyAnalysisPartialCompsAndCalculateValuationAsync),
                Body = request,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SavePropertyAnalysisPartialCompsAndCalculateValuationAsync), new object[]
                    {
                        propertyId,
                        request
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }

        /// <summary>
        /// Posts home facts for a property, with propertyMode in the query and the input model as
        /// the body. The caller gets no result, only completion or an exception.
        /// </summary>
        public async Task SavePropertyHomeFactsAsync(int propertyId, HomeFactsInputModel request, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/homeFacts", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(SavePropertyHomeFactsAsync));

            // The response is typed as object and discarded, so only completion matters here
            // before the invalidation step runs.
            await PostAsync<HomeFactsInputModel, object>(new QueryRequest<HomeFactsInputModel>
            {
                Method = nameof(SavePropertyHomeFactsAsync),
                Body = request,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SavePropertyHomeFactsAsync), new object[]
                    {
                        propertyId,
                        request,
                        propertyMode
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// Saves a photo entry for one property and photo type. The optional noteId travels as the
        /// request body.
        /// </summary>
        public async Task SavePropertyPhotoAsync(int propertyId, PropertyPhotoType propertyPhotoType, int? noteId, CancellationToken cancellationToken = default)
        {
            // The enum goes into the path through string.Format, which uses its ToString, so the
            // segment is the member name. A value matching no member gives its number. This
            // differs from propertyMode, which other methods cast to int explicitly.
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/photo/{1}", propertyId, propertyPhotoType));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(SavePropertyPhotoAsync));

            // The nullable noteId is the entire body, and a null is passed to PutAsync unchanged.
            await PutAsync<int?, object>(new QueryRequest<int?>
            {
                Method = nameof(SavePropertyPhotoAsync),
                Body = noteId,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SavePropertyPhotoAsync), new object[]
                    {
                        propertyId,
                        propertyPhotoType,
                        noteId
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// Posts valuation input for a property and returns nothing. It uses the same path as
        /// GetPropertyValuationAsync but adds no query parameters.
        /// </summary>
        public async Task SavePropertyValuationAsync(int propertyId, PropertyValuationRequestInputModel request, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/{0}/propertyValuation", propertyId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(SavePropertyValuationAsync));

            await PostAsync<PropertyValuationRequestInputModel, object>(new QueryRequest<PropertyValuationRequestInputModel>
            {
                Method = nameof(SavePropertyValuationAsync),
                Body = request,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SavePropertyValuationAsync), new object[]
                    {
                        propertyId,
                        request
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// The three day counts default to -1 and are all sent in the query string. The request
        /// body is null.
        /// </summary>
        public async Task SaveUserPropertyStatusDurationSettingsAsync(PropertyMode propertyMode, int? recentlyClosedWithinDays = -1, int? activeNewWithinDurationInDays = -1, int? noLongerOffMarketListingOrSaleAfterDays = -1, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder("/properties/statusDurationSettings");

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            query["propertyMode"] = string.Format("{0}", (int)propertyMode);
            // string.Format of an int? with no value gives an empty string. An explicit null
            // therefore sends "recentlyClosedWithinDays=" with no value, leaving the default sends
            // "-1", and 30 sends "30". The next two parameters follow the same rule.
            query["recentlyClosedWithinDays"] = string.Format("{0}", recentlyClosedWithinDays);
            query["activeNewWithinDurationInDays"] = string.Format("{0}", activeNewWithinDurationInDays);
            query["noLongerOffMarketListingOrSaleAfterDays"] = string.Format("{0}", noLongerOffMarketListingOrSaleAfterDays);
            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(SaveUserPropertyStatusDurationSettingsAsync));

            // Everything the server needs is in the query, so the PUT carries a null body through
            // the object-typed overload.
            await PutAsync<object, object>(new QueryRequest<object>
            {
                Method = nameof(SaveUserPropertyStatusDurationSettingsAsync),
                Body = null,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(SaveUserPropertyStatusDurationSettingsAsync), new object[]
                    {
                        propertyMode,
                        recentlyClosedWithinDays,
                        activeNewWithinDurationInDays,
                        noLongerOffMarketListingOrSaleAfterDays
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            CacheService.Remove(cachePolicy.InvalidatesKeys, true);
        }

        /// <summary>
        /// Updates an existing tour with a PUT to the same path GetBuyerTourAsync reads. It returns
        /// the id model from the response.
        /// </summary>
        public async Task<BuyerTourIdViewModel> UpdateBuyerTourAsync(int buyerTourId, BuyerTourModel buyerTour, CancellationToken cancellationToken = default)
        {
            var urlBuilder_ = new UriBuilder(string.Format("/properties/buyerTours/{0}", buyerTourId));

            var query = HttpUtility.ParseQueryString(urlBuilder_.Query);

            urlBuilder_.Query = query.ToString();

            var cachePolicy = CacheService.GetMethodCachePolicy(nameof(PropertiesDataService), nameof(UpdateBuyerTourAsync));

            BuyerTourIdViewModel result = default;
            // The cache key includes both the id and the model, so updates with different content
            // get different keys.
            result = await PutAsync<BuyerTourModel, BuyerTourIdViewModel>(new QueryRequest<BuyerTourModel>
            {
                Method = nameof(UpdateBuyerTourAsync),
                Body = buyerTour,
                Url = urlBuilder_.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey(nameof(UpdateBuyerTourAsync), new object[]
                    {
                        buyerTourId,
                        buyerTour
                    }),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false

            }, true);

            // As in every method here, the policy's listed keys are removed only after the PUT
            // returns successfully.
            CacheService.Remove(cachePolicy.InvalidatesKeys, true);

            return result;
        }
    }
}
