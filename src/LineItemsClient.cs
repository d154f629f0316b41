/*
 * Wraps the authority server's line-items HTTP routes for grid profiles and for the input and
 * output documents nested under one profile. Each method builds a relative route and sends it
 * through the inherited GetAsync, PostAsync or DeleteAsync. It then passes the response to
 * ProcessWebApiResponseAsync, which turns it into an ApiResult of the expected type. The class
 * holds no fields of its own, so calls are independent. Document routes always start with the
 * owning profile's id, and single documents are addressed by their own Meta.Uid.
 */
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.LineItems;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    public class LineItemsClient : HttpClientBase, ILineItemsClient
    {
        public async Task<ApiResult<IEnumerable<GridProfile>>> GetAllGridProfilesAsync()
        {
            // The response is disposed by the using block once ProcessWebApiResponseAsync has read
            // it, so the returned ApiResult must not depend on the live response.
            using (var response = await GetAsync("api/v1/lineitems/GridProfiles").ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<GridProfile>>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<GridProfile>> GetGridProfileAsync(Guid id)
        {
            // The "D" format writes the Guid as 32 hex digits in hyphenated groups without braces,
            // which is the form placed into the route.
            using (var response = await GetAsync($"api/v1/lineitems/GridProfiles/{id:D}").ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<GridProfile>(response)
                     .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<GridProfile>> CreateGridProfileAsync(GridProfile grid_profile)
        {
            using (var response = await PostAsync("api/v1/lineitems/GridProfiles", grid_profile).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<GridProfile>(response)
                     .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// An update is a POST to the profile's own route rather than to the collection route used
        /// by CreateGridProfileAsync; the path id, not anything inside grid_profile, selects the
        /// target.
        /// </summary>
        public async Task<ApiResult<GridProfile>> UpdateGridProfileAsync(Guid id, GridProfile grid_profile)
        {
            using (var response = await PostAsync($"api/v1/lineitems/GridProfiles/{id:D}", grid_profile).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<GridProfile>(response)
                     .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The delete request carries grid_profile as its body as well as the id in the path.
        /// </summary>
        public async Task<ApiResult<GridProfile>> DeleteGridProfileAsync(Guid id, GridProfile grid_profile)
        {
            using (var response = await DeleteAsync($"api/v1/lineitems/GridProfiles/{id:D}", grid_profile).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<GridProfile>(response)
                     .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// id is the grid profile that owns the documents; both filters are optional and are added
        /// to the query only when given.
        /// </summary>
        public async Task<ApiResult<IEnumerable<InputDocument>>> GetInputDocumentsAsync(Guid id, DateTimeOffset? created_after = null, DateTimeOffset? modified_after = null)
        {
            var query = new List<string>();
            if (created_after != null)
            {
                // The "o" round-trip format includes the UTC offset, whose '+' and ':'
                // EscapeDataString turns into %2B and %3A, so a '+' is not read back as a space.
                query.Add($"created_after={Uri.EscapeDataString(created_after.Value.ToString("o"))}");
            }
            if (modified_after != null)
            {
                query.Add($"modified_after={Uri.EscapeDataString(modified_after.Value.ToString("o"))}");
            }
            // With no filters the route has no '?' at all; with both it becomes
            // "?created_after=...&modified_after=...", in that fixed order.
            var query_string = query.Any() ? "?" + string.Join("&", query) : "";

            using (var response = await GetAsync($"api/v1/lineitems/GridProfiles/{id:D}/InputDocuments" + query_string).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<InputDocument>>(response)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Mirrors GetInputDocumentsAsync, with the same optional filters, but reads the
        /// OutputDocuments collection of the profile.
        /// </summary>
        public async Task<ApiResult<IEnumerable<OutputDocument>>> GetOutputDocumentsAsync(Guid id, DateTimeOffset? created_after = null, DateTimeOffset? modified_after = null)
        {
            var query = new List<string>();
            if (created_after != null)
            {
                query.Add($"created_after={Uri.EscapeDataString(created_after.Value.ToString("o"))}");
            }
            if (modified_after != null)
            {
                query.Add($"modified_after={Uri.EscapeDataString(modified_after.Value.ToString("o"))}");
            }
            var query_string = query.Any() ? "?" + string.Join("&", query) : "";

            using (var response = await GetAsync($"api/v1/lineitems/GridProfiles/{id:D}/OutputDocuments" + query_string).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<OutputDocument>>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<InputDocument>> CreateInputDocumentAsync(Guid id, InputDocument input_document)
        {
            using (var response = await PostAsync($"api/v1/lineitems/GridProfiles/{id:D}/InputDocuments", input_document).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<InputDocument>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<InputDocument>> UpdateInputDocumentAsync(Guid id, InputDocument input_document)
        {
            // The document's Meta.Uid is placed into the path unescaped, so Meta must be set
            // before the call or a NullReferenceException is thrown before any request is sent.
            using (var response = await PostAsync($"api/v1/lineitems/GridProfiles/{id:D}/InputDocuments/{input_document.Meta.Uid}", input_document).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<InputDocument>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<InputDocument>> DeleteInputDocumentAsync(Guid id, InputDocument input_document)
        {
            // The delete request sends the whole document as the body, besides addressing it by
            // profile id and Meta.Uid.
            using (var response = await DeleteAsync($"api/v1/lineitems/GridProfiles/{id:D}/InputDocuments/{input_document.Meta.Uid}", input_document).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<InputDocument>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<OutputDocument>> CreateOutputDocumentAsync(Guid id, OutputDocument output_document)
        {
            using (var response = await PostAsync($"api/v1/lineitems/GridProfiles/{id:D}/OutputDocuments", output_document).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<OutputDocument>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<OutputDocument>> UpdateOutputDocumentAsync(Guid id, OutputDocument output_document)
        {
            // Same addressing as UpdateInputDocumentAsync, applied to the OutputDocuments
            // collection of the profile.
            using (var response = await PostAsync($"api/v1/lineitems/GridProfiles/{id:D}/OutputDocuments/{output_document.Meta.Uid}", output_document).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<OutputDocument>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<OutputDocument>> DeleteOutputDocumentAsync(Guid id, OutputDocument output_document)
        {
            using (var response = await DeleteAsync($"api/v1/lineitems/GridProfiles/{id:D}/OutputDocuments/{output_document.Meta.Uid}", output_document).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<OutputDocument>(response)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// All three arguments go straight to HttpClientBase, which owns the HTTP setup these
        /// methods rely on.
        /// </summary>
        public LineItemsClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }
    }
}
