/*
 * Typed HTTP client contract over QueryRequest and QueryResponse: GET as a typed result or raw
 * bytes, POST and PUT in four shapes each, DELETE, and Dispose. The TRequest overloads take a
 * generic QueryRequest<TRequest>, the TResponse overloads return QueryResponse<TResponse>, and the
 * remaining calls return a plain QueryResponse.
 */
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    public interface IWebApiHttpClient
    {
        HttpConfiguration Configuration { get; }

        Task<QueryResponse<TResponse>> GetAsync<TResponse>(QueryRequest request);
        Task<QueryResponse<byte[]>> GetBytesAsync(QueryRequest request);

        Task<QueryResponse> PostAsync(QueryRequest request);
        Task<QueryResponse<TResponse>> PostAsync<TResponse>(QueryRequest request);
        Task<QueryResponse> PostAsync<TRequest>(QueryRequest<TRequest> request);
        Task<QueryResponse<TResponse>> PostAsync<TRequest, TResponse>(QueryRequest<TRequest> request);

        Task<QueryResponse> PutAsync(QueryRequest request);
        Task<QueryResponse<TResponse>> PutAsync<TResponse>(QueryRequest request);
        Task<QueryResponse> PutAsync<TRequest>(QueryRequest<TRequest> request);
        Task<QueryResponse<TResponse>> PutAsync<TRequest, TResponse>(QueryRequest<TRequest> request);

        Task<QueryResponse> DeleteAsync(QueryRequest request);
        void Dispose();
    }
}
