/*
 * Wraps the property-notes endpoints of a remote API as async calls that list, fetch, save and
 * delete notes for a property. Each method formats its ids into a relative path and adds any query
 * parameters through a parsed query collection. It then looks up a cache policy by class and
 * method name and hands a QueryRequest to the matching inherited helper: GetAsync, GetBytesAsync,
 * PutAsync or DeleteAsync. Afterwards it removes the cache keys that the policy lists as
 * invalidated and casts the untyped result to the declared return type. The CacheService and the
 * request helpers come from BaseDataService and are shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.DependencyInjection;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public class PropertyNotesDataService : BaseDataService, IPropertyNotesDataService
    {
        /// <summary>
        /// Deletes a single note for a property
        /// </summary>
        /// <param name="propertyId">Unique Identifier of the pertinent property</param>
        /// <param name="noteId">Unique Identifier of the publicRecordsProperty note to be deleted</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        public async Task<QueryResponse> DeletePropertyNoteAsync(int propertyId, int noteId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The ids go straight into path segments, so propertyId 12 and noteId 7 give
            // "/properties/12/notes/7". GetPropertyNoteAsync builds the same path, and only the
            // helper chosen below tells a delete from a fetch.
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(string.Format("/properties/{0}/notes/{1}", propertyId, noteId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            // No parameters are added here, so the parsed collection stays empty and an empty
            // query is written back.
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);
            urlBuilder.Query = httpValueCollection.ToString();

            // The policy is found by these two literal strings. Renaming the method without
            // changing the string would look up a different policy, whose ExpirationTimeSpan and
            // InvalidatesKeys are both used below.
            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertyNotesDataService", "DeletePropertyNoteAsync");
            // Only Uri.PathAndQuery goes into the request, so any scheme or host that UriBuilder
            // filled in is dropped.
            object response = await DeleteAsync(new QueryRequest
            {
                Method = "DeletePropertyNoteAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("DeletePropertyNoteAsync", propertyId, noteId),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            // This runs only after the awaited call returns. If DeleteAsync throws or is
            // cancelled, the keys named by the policy stay in the cache.
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            // The helper returns object, so the result is cast here. A value of another type
            // throws InvalidCastException, while null passes through as null.
            return (QueryResponse) response;
        }

        /// <summary>
        /// Gets concatenated publicRecordsProperty note photo.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        public async Task<byte[]> GetPropertyNoteAsync(int propertyId, int noteId, int? maxPhotoWidth = null, int? maxPhotoHeight = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(string.Format("/properties/{0}/notes/{1}", propertyId, noteId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // Each size limit is added only when it has a value. Width 300 with no height gives
            // the query "maxPhotoWidth=300", and with neither limit the query is empty.
            if(maxPhotoWidth != null)
                httpValueCollection["maxPhotoWidth"] = string.Format("{0}", maxPhotoWidth);
            if(maxPhotoHeight != null)
                httpValueCollection["maxPhotoHeight"] = string.Format("{0}", maxPhotoHeight);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertyNotesDataService", "GetPropertyNoteAsync");
            // The photo is fetched as raw bytes with an Accept value of All. Both size limits are
            // part of the cache key, so the same note at different sizes is cached under different
            // keys.
            object response = await GetBytesAsync(new QueryRequest
            {
                Method = "GetPropertyNoteAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetPropertyNoteAsync", propertyId, noteId, maxPhotoWidth, maxPhotoHeight),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            }, CommonEnums.HttpAcceptValue.All);
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (byte[]) response;
        }

        /// <summary>
        /// Gets the notes for a property.
        /// </summary>
        public async Task<List<PropertyNoteViewModel>> GetPropertyNotesAsync(int propertyId, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(string.Format("/properties/{0}/notes", propertyId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            // The enum is cast to int, so its numeric value is sent rather than its name. It is
            // also part of the cache key, so one property's notes under two modes are cached
            // apart.
            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertyNotesDataService", "GetPropertyNotesAsync");
            object response = await GetAsync<List<PropertyNoteViewModel>>(new QueryRequest
            {
                Method = "GetPropertyNotesAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetPropertyNotesAsync", propertyId, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (List<PropertyNoteViewModel>) response;
        }

        /// <summary>
        /// The paging values are passed on unchecked. pageIndex 0 and pageSize 20 produce
        /// "pageIndex=0&amp;pageSize=20&amp;propertyMode=" followed by the mode's integer value,
        /// and the same triple forms the cache key, so each page is cached separately.
        /// </summary>
        public async Task<PropertiesWithNotesViewModel> GetRecentPropertyNotesAsync(int pageIndex, int pageSize, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append("/properties/notes/recent");

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["pageIndex"] = string.Format("{0}", pageIndex);
            httpValueCollection["pageSize"] = string.Format("{0}", pageSize);
            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertyNotesDataService", "GetRecentPropertyNotesAsync");
            object response = await GetAsync<PropertiesWithNotesViewModel>(new QueryRequest
            {
                Method = "GetRecentPropertyNotesAsync",
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("GetRecentPropertyNotesAsync", pageIndex, pageSize, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (PropertiesWithNotesViewModel) response;
        }

        /// <summary>
        /// Saving uses PUT with the input model as the body and propertyMode in the query. The body
        /// object itself is passed to the cache key along with the id and the mode.
        /// </summary>
        public async Task<SavePropertyNoteViewModel> SavePropertyNoteAsync(int propertyId, PropertyNoteInputModel request, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
        {
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(string.Format("/properties/{0}/notes", propertyId));

            var urlBuilder = new UriBuilder(urlBuilder_.ToString());
            var httpValueCollection = HttpUtility.ParseQueryString(urlBuilder.Query);

            httpValueCollection["propertyMode"] = string.Format("{0}", (int)propertyMode);
            urlBuilder.Query = httpValueCollection.ToString();

            ApiMethodCachePolicy cachePolicy = CacheService.GetMethodCachePolicy("PropertyNotesDataService", "SavePropertyNoteAsync");
            object response = await PutAsync<PropertyNoteInputModel, SavePropertyNoteViewModel>(new QueryRequest<PropertyNoteInputModel>
            {
                Method = "SavePropertyNoteAsync",
                Body = request,
                Url = urlBuilder.Uri.PathAndQuery,
                CacheKey = CacheService.GetKey("SavePropertyNoteAsync", propertyId, request, propertyMode),
                CacheExpiration = cachePolicy.ExpirationTimeSpan,
                CancellationToken = cancellationToken,
                UseRealtorAssistantsAccessToken = false
            });
            // For a write, clearing the keys the policy names is what stops later reads of those
            // entries from being served out of cache. This step is skipped if PutAsync throws.
            CacheService.Remove(cachePolicy.InvalidatesKeys);

            return (SavePropertyNoteViewModel) response;
        }
    }
}
