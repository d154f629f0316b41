/*
 * Declares the line-items client: create, read, update and delete on grid profiles keyed by Guid
 * and on each profile's input and output documents, which are listed with optional created-after
 * and modified-after filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.LineItems;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="LineItemsClient"/>.
    /// </summary>
    public interface ILineItemsClient
    {
        Task<ApiResult<IEnumerable<GridProfile>>> GetAllGridProfilesAsync();
        Task<ApiResult<GridProfile>> GetGridProfileAsync(Guid id);
        Task<ApiResult<GridProfile>> CreateGridProfileAsync(GridProfile grid_profile);
        Task<ApiResult<GridProfile>> UpdateGridProfileAsync(Guid id, GridProfile grid_profile);
        /// <summary>
        /// Unlike deleting a discovery profile set, deleting a grid profile takes the profile as
        /// well as its Guid.
        /// </summary>
        Task<ApiResult<GridProfile>> DeleteGridProfileAsync(Guid id, GridProfile grid_profile);
        /// <summary>
        /// Input and output documents are fetched by separate calls; both time filters default to
        /// null.
        /// </summary>
        Task<ApiResult<IEnumerable<InputDocument>>> GetInputDocumentsAsync(Guid id, DateTimeOffset? created_after = null, DateTimeOffset? modified_after = null);
        Task<ApiResult<IEnumerable<OutputDocument>>> GetOutputDocumentsAsync(Guid id, DateTimeOffset? created_after = null, DateTimeOffset? modified_after = null);
        /// <summary>
        /// Document calls take the grid profile's Guid plus the document, whose only identity is
        /// its Meta.
        /// </summary>
        Task<ApiResult<InputDocument>> CreateInputDocumentAsync(Guid id, InputDocument input_document);
        Task<ApiResult<InputDocument>> UpdateInputDocumentAsync(Guid id, InputDocument input_document);
        Task<ApiResult<InputDocument>> DeleteInputDocumentAsync(Guid id, InputDocument input_document);
        Task<ApiResult<OutputDocument>> CreateOutputDocumentAsync(Guid id, OutputDocument output_document);
        Task<ApiResult<OutputDocument>> UpdateOutputDocumentAsync(Guid id, OutputDocument output_document);
        Task<ApiResult<OutputDocument>> DeleteOutputDocumentAsync(Guid id, OutputDocument output_document);
    }
}
