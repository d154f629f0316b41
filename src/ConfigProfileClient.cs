using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Definitions;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Proxy client to scan configurations and profiles in PriraTor server
    /// </summary>
    public class ConfigProfileClient : HttpClientBase, IConfigProfileClient
    {
        /// <summary>
        /// All requests go through the base class, so ApiKey and TenantId headers and the timeout
        /// come from the options passed here.
        /// </summary>
        public ConfigProfileClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }

        /// <summary>
        /// Uses the plain response reader, so the body is read directly as the list and not
        /// unwrapped from an ok/result envelope.
        /// </summary>
        public async Task<ApiResult<IEnumerable<ConfigProfileUpdate>>> GetUpdatesAsync(ConfigProfileUpdateRequest request)
        {
            using (var response = await PostAsync("api/v1/config/updates", request).ConfigureAwait(false))
            {
                return await ProcessResponseAsync<IEnumerable<ConfigProfileUpdate>>(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The source path is appended under "profiles/" relative to the base address, so it must
        /// be a relative path; a leading slash would resolve from the host root instead.
        /// </summary>
        public async Task<ApiResult> DownloadFileAsync(string source_path, string target_path)
        {
            // note that we don't need to hit the API endpoint for this aspect of the profiles
            using (var response = await GetStreamAsync($"profiles/{source_path}").ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        // File.Create truncates an existing file, so a partial copy after a
                        // failure can leave the target shorter than before.
                        using (var file_stream = File.Create(target_path))
                        {
                            await response.Content.CopyToAsync(file_stream).ConfigureAwait(false);

                            return ApiResult.Ok();
                        }
                    }
                    catch (Exception e)
                    {
                        // catch file access errors - if we can't replace the file, maybe it was created hidden
                        if (File.Exists(target_path) // anything file related fails if the target path is a directory
                            && (new FileInfo(target_path).Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            // A hidden target that cannot be written is treated as success, so
                            // callers see Ok even though the file was not updated.
                            _logger.LogInformation($"Ignoring failed update of hidden file '{target_path}' - {e.Message}");

                            return ApiResult.Ok();
                        }
                        else throw;
                    }
                }
                else
                {
                    // Non-success responses are turned into an error result; only file-system
                    // exceptions escape this method.
                    return await ProcessFailureResponseAsync(response).ConfigureAwait(false);
                }
            }
        }
    }
}
